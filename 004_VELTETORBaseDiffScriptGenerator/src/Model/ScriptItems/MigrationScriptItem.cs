/*
 * Script entry that also records an UpdateScriptType, set to MigrateData by both constructors.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

public class MigrationScriptItem : BaseScriptItem
{
	#region Public properties

	public UpdateScriptType UpdateScriptType
	{
		get => _mUpdateScriptType;
		set => _mUpdateScriptType = value;
	}

	#endregion

	#region Public constructors

	/// <summary>
	/// New entries default to MigrateData; the property is settable, so deserialised data can
	/// override it.
	/// </summary>
	public MigrationScriptItem() =>
		UpdateScriptType = UpdateScriptType.MigrateData;

	/// <summary>
	/// The base constructor runs first and sets the key and activity. Assigning
	/// UpdateScriptGenerated afterwards goes through its notifying setter, which also marks the
	/// item as found.
	/// </summary>
	public MigrationScriptItem(IMetadata metadataObject, string updateScriptGenerated) : base(metadataObject)
	{
		UpdateScriptType = UpdateScriptType.MigrateData;
		UpdateScriptGenerated = updateScriptGenerated;
	}

	#endregion

	#region Private fields

	private UpdateScriptType _mUpdateScriptType;

	#endregion
}
