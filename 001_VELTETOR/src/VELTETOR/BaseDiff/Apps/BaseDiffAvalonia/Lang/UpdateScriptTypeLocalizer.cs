/*
 * Builds localized names, tooltips and button captions for update script types by joining a key
 * prefix with the enum value and looking the key up in the app resources.
 */
using System.Globalization;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

public static class UpdateScriptTypeLocalizer
{
	/// <summary>
	/// Falls back to the enum member name when no resource matches the key.
	/// </summary>
	public static string GetDisplayName(UpdateScriptType type) =>
		GetResourceString($"{(global::App.Text.StringTable.Ib())}{type}") ?? type.ToString();

	/// <summary>
	/// Has no fallback, so a missing key yields null.
	/// </summary>
	public static string GetTooltip(UpdateScriptType type) =>
		GetResourceString($"{(global::App.Text.StringTable.Ib())}{type}{(global::App.Text.StringTable.IC())}");

	public static string GetButtonText(UpdateScriptType type, int count) =>
		string.Format(Resources.UpdateScriptType_ButtonFormat, GetDisplayName(type), count);

	/// <summary>
	/// An explicitly set resource culture wins over the current UI culture.
	/// </summary>
	private static string GetResourceString(string key) =>
		Resources.ResourceManager.GetString(key, Resources.Culture ?? CultureInfo.CurrentUICulture);
}
