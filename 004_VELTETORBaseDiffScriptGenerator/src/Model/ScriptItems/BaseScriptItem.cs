/*
 * Base model for one script entry tied to a database object: it keeps a generated script and an
 * optional hand-edited one side by side and raises PropertyChanged as they change. SchemaName,
 * ObjectFullname and Title form the key that AddOrUpdateGeneratedPart matches on. Effective
 * activity combines a stored flag with IsActiveOrFoundInDatabase, which each script setter turns
 * on.
 */
using System.ComponentModel;

using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

public abstract class BaseScriptItem : IUpdateScriptItem, INotifyPropertyChanged
{
	#region Public events

	public event PropertyChangedEventHandler? PropertyChanged;

	#endregion

	#region Public properties

	/// <summary>
	/// True only when both the stored flag and IsActiveOrFoundInDatabase are set. The setter's
	/// equality check uses the stored flag, not this combined value.
	/// </summary>
	public bool IsActive
	{
		get =>
			_mIsActive && IsActiveOrFoundInDatabase;
		set
		{
			if (_mIsActive == value) return;

			_mIsActive = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ChatStrings.L()));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ChatStrings.Bh()));
		}
	}

	/// <summary>
	/// For example, an active item with generated "x" and custom "y" gives 2, and a custom text
	/// equal to "x" gives 0. An inactive item with a non-blank custom script gives 1. The
	/// comparison is exact, so trailing spaces count as a difference.
	/// </summary>
	public int RowState
	{
		get
		{
			if (!IsActive && !string.IsNullOrWhiteSpace(UpdateScriptCustom))
				return 1;

			if (IsActive && !string.IsNullOrWhiteSpace(UpdateScriptGenerated) &&
				!string.IsNullOrWhiteSpace(UpdateScriptCustom) && UpdateScriptCustom != UpdateScriptGenerated)
				return 2;

			return 0;
		}
	}

	public bool IsActiveOrFoundInDatabase { get; set; }

	public string Title { get; set; } = null!;

	public string SchemaName { get; set; } = null!;

	public string ObjectFullname { get; set; } = null!;

	/// <summary>
	/// AddOrUpdateGeneratedPart refreshes matched items through this setter, so a refreshed item is
	/// marked as found again even when the new value is null.
	/// </summary>
	public string? UpdateScriptGenerated
	{
		get => _mUpdateScriptGenerated;
		set
		{
			_mUpdateScriptGenerated = value;
			IsActiveOrFoundInDatabase = true;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ChatStrings.Bh()));
		}
	}

	public string? UpdateScriptCustom
	{
		get => _mUpdateScriptCustom;
		set
		{
			_mUpdateScriptCustom = value;
			IsActiveOrFoundInDatabase = true;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ChatStrings.Bh()));
		}
	}

	/// <summary>
	/// A blank or whitespace-only custom script falls back to the generated one, which may itself
	/// be null.
	/// </summary>
	public virtual string UpdateScript =>
		!string.IsNullOrWhiteSpace(UpdateScriptCustom) ? UpdateScriptCustom : UpdateScriptGenerated;

	#endregion

	#region Public constructors

	public BaseScriptItem()
	{
	}

	/// <summary>
	/// Sets the three key properties; the notifications raised by IsActive here reach no handler,
	/// since none can be subscribed yet.
	/// </summary>
	public BaseScriptItem(IMetadata metadataObject) : this()
	{
		if (metadataObject == null)
			throw new ArgumentNullException(ChatStrings.l());

		IsActive = true;
		IsActiveOrFoundInDatabase = true;
		SchemaName = metadataObject.SchemaName;
		ObjectFullname = metadataObject.Explorer.GetTableFullname(metadataObject, true);
		Title = metadataObject.ToString();
	}

	#endregion

	#region Public methods

	public override string ToString() =>
		Title;

	#endregion

	#region Private fields

	private bool _mIsActive;

	private string? _mUpdateScriptGenerated;

	private string? _mUpdateScriptCustom;

	#endregion
}
