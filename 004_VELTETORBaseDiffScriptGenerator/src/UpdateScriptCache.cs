using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.Extensions;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.BaseDiff.ScriptGenerator
{
    /// <summary>
    /// The parts of the update script, grouped by UpdateScriptType, saved with the project. Parts
    /// written by the explorers are UpdateScriptItems; migration scripts added by the user are
    /// MigrationScriptItems, each in the group its own UpdateScriptType names.
    /// </summary>
    public class UpdateScriptCache
    {
        #region Events

        /// <summary>
        /// Occurs when a part was added or its generated script replaced.
        /// </summary>
        public event EventHandler<UpdateScriptCacheArgs> UpdateScriptCacheChanged;

        #endregion

        #region Properties

        public Dictionary<UpdateScriptType, List<UpdateScriptItem>> UpdateScriptItems { get; set; } = new();

        public List<MigrationScriptItem> MigrationScriptItems { get; set; } = new();

        #endregion

        #region Constructors

        public UpdateScriptCache()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a generated part, or replaces the generated script of the part already held for
        /// the same object, keeping its custom script and its Active flag. A MigrationMetadata
        /// object becomes a migration script.
        /// </summary>
        public void AddOrUpdateGeneratedPart(UpdateScriptType updateScriptType, IMetadata metadataObject, string updateScript)
        {
            IUpdateScriptItem item;

            if (metadataObject is MigrationMetadata)
            {
                var migrationScriptItem = new MigrationScriptItem(metadataObject, updateScript) { UpdateScriptType = updateScriptType };
                MigrationScriptItems.AddOrUpdateGeneratedPart(migrationScriptItem);
                item = migrationScriptItem;
            }
            else
            {
                if (!UpdateScriptItems.TryGetValue(updateScriptType, out var list))
                {
                    list = new List<UpdateScriptItem>();
                    UpdateScriptItems[updateScriptType] = list;
                }

                var updateScriptItem = new UpdateScriptItem(metadataObject, updateScript);
                list.AddOrUpdateGeneratedPart(updateScriptItem);
                item = updateScriptItem;
            }

            UpdateScriptCacheChanged?.Invoke(this, new UpdateScriptCacheArgs(updateScriptType, item.ObjectFullname));
        }

        /// <summary>
        /// Every part of one group, the generated parts first, then the migration scripts.
        /// </summary>
        public IEnumerable<IUpdateScriptItem> GetItems(UpdateScriptType updateScriptType)
        {
            IEnumerable<IUpdateScriptItem> generated = UpdateScriptItems.TryGetValue(updateScriptType, out var list) ? list : Enumerable.Empty<UpdateScriptItem>();

            return generated.Concat(MigrationScriptItems.Where(migrationScriptItem => migrationScriptItem.UpdateScriptType == updateScriptType));
        }

        /// <summary>
        /// Marks every generated part as not found, before a new comparison finds them again.
        /// </summary>
        public void MarkGeneratedPartsNotFound()
        {
            foreach (var item in UpdateScriptItems.Values.SelectMany(list => list))
            {
                item.IsActiveOrFoundInDatabase = false;
            }
        }

        #endregion
    }
}
