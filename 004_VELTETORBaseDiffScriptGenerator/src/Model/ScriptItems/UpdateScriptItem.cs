/*
 * Script entry with no extra state; its metadata constructor sets the key in the base class, then
 * stores the generated script.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

public class UpdateScriptItem : BaseScriptItem
{
	#region Public constructors

	public UpdateScriptItem()
	{
	}

	public UpdateScriptItem(IMetadata metadataObject, string updateScriptGenerated) : base(metadataObject) =>
		UpdateScriptGenerated = updateScriptGenerated;

	#endregion
}
