using System.Text;
using VELTETOR.BaseDiff.MetadataExplorer.Extensions;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator
{
    /// <summary>
    /// Compares the source (the wanted state) with the destination (the database to change) and
    /// builds the update script. Every script part is written by the destination explorer, which
    /// raises UpdateScriptPartCreated for it; while a comparison runs, those parts are collected
    /// into the project's cache.
    /// </summary>
    public class UpdateScriptGenerator
    {
        #region Fields

        private readonly IMetadataExplorer _destinationExplorer;
        private readonly ICompareProject _project;

        #endregion

        #region Constructors

        public UpdateScriptGenerator(IMetadataExplorer destinationExplorer, ICompareProject project)
        {
            _destinationExplorer = destinationExplorer ?? throw new ArgumentNullException(nameof(destinationExplorer));
            _project = project ?? throw new ArgumentNullException(nameof(project));

            _destinationExplorer.UpdateScriptPartCreated += OnUpdateScriptPartCreated;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The project whose cache this generator fills.
        /// </summary>
        public ICompareProject CompareProject => _project;

        private IMetadataOptions MetadataOptions => _project.MetadataOptions;

        #endregion

        #region Events

        /// <summary>
        /// Parts are collected only while a comparison runs, so scripts the explorer writes for
        /// display do not enter the update script.
        /// </summary>
        private void OnUpdateScriptPartCreated(object sender, UpdateScriptType updateScriptType, IMetadata metadataObject, string updateScript)
        {
            if (BaseMetadataExplorer.IsGeneratingFinallyUpdateScripts)
            {
                _project.Cache.AddOrUpdateGeneratedPart(updateScriptType, metadataObject, updateScript);
            }
        }

        /// <summary>
        /// Stops listening to the destination explorer.
        /// </summary>
        public void Detach()
        {
            _destinationExplorer.UpdateScriptPartCreated -= OnUpdateScriptPartCreated;
        }

        #endregion

        #region Compare

        /// <summary>
        /// Matches the tables, functions, stored procedures and views of both sides by schema and
        /// name, gives each a status and lets the destination explorer write the parts that make
        /// the destination equal to the source. Parts of an earlier comparison that are not found
        /// again become inactive; found ones keep their custom script and Active flag.
        /// </summary>
        public IEnumerable<ObjectScript> LoadObjectScriptList(IEnumerable<IMetadata> sourceDatabaseStructure, IEnumerable<IMetadata> destinationDatabaseStructure)
        {
            var source = sourceDatabaseStructure?.ToList() ?? new List<IMetadata>();
            var destination = destinationDatabaseStructure?.ToList() ?? new List<IMetadata>();
            var previousObjectScripts = _project.ObjectScripts?.ToList() ?? new List<ObjectScript>();
            var result = new List<ObjectScript>();

            _project.Cache.MarkGeneratedPartsNotFound();
            BaseMetadataExplorer.IsGeneratingFinallyUpdateScripts = true;

            try
            {
                if (!MetadataOptions.SkipTables)
                {
                    CompareObjects<TableMetadata>(source, destination, ObjectScriptType.TABLE, result);
                }
                if (!MetadataOptions.SkipFunctions)
                {
                    CompareObjects<FunctionMetadata>(source, destination, ObjectScriptType.FUNCTION, result);
                }
                if (!MetadataOptions.SkipStoredProcedures)
                {
                    CompareObjects<StoredProcedureMetadata>(source, destination, ObjectScriptType.STORED_PROCEDURE, result);
                }
                if (!MetadataOptions.SkipViews)
                {
                    CompareObjects<ViewMetadata>(source, destination, ObjectScriptType.VIEW, result);
                }
            }
            finally
            {
                BaseMetadataExplorer.IsGeneratingFinallyUpdateScripts = false;
            }

            // A remark belongs to the object, so it survives a new comparison.
            foreach (var objectScript in result)
            {
                objectScript.Remark = previousObjectScripts.FirstOrDefault(previous => previous.ObjectScriptType == objectScript.ObjectScriptType && previous.ObjectFullname == objectScript.ObjectFullname)?.Remark;
            }

            return result.AsReadOnly();
        }

        private void CompareObjects<T>(List<IMetadata> source, List<IMetadata> destination, ObjectScriptType objectScriptType, List<ObjectScript> result) where T : BaseMetadata
        {
            var destinationObjects = destination.OfType<T>().ToList();

            foreach (var sourceObject in source.OfType<T>())
            {
                string sourceKey = GetMatchKey(sourceObject, sourceObject.TableName);
                var destinationObject = destinationObjects.FirstOrDefault(d => GetMatchKey(d, d.TableName) == sourceKey);
                ObjectScriptStatus status;

                if (destinationObject == null)
                {
                    status = ObjectScriptStatus.ExistsOnlyInSource;
                    _destinationExplorer.GenerateCreateScript(sourceObject);
                }
                else
                {
                    destinationObjects.Remove(destinationObject);

                    if (sourceObject.Equals(destinationObject))
                    {
                        status = ObjectScriptStatus.ExistsInBothAndEqual;
                    }
                    else
                    {
                        status = ObjectScriptStatus.ExistsInBothAndDifferent;
                        GenerateAlterScripts(sourceObject, destinationObject);
                    }
                }

                result.Add(CreateObjectScript(objectScriptType, status, sourceObject, destinationObject));
            }

            foreach (var destinationObject in destinationObjects)
            {
                _destinationExplorer.GenerateDropScript(destinationObject);
                result.Add(CreateObjectScript(objectScriptType, ObjectScriptStatus.ExistsOnlyInDestination, null, destinationObject));
            }
        }

        /// <summary>
        /// A table is changed part by part; any other object is dropped and created again.
        /// </summary>
        private void GenerateAlterScripts(IMetadata sourceObject, IMetadata destinationObject)
        {
            if (sourceObject is TableMetadata sourceTable && destinationObject is TableMetadata destinationTable)
            {
                CompareTableParts(sourceTable.Columns, destinationTable.Columns, column => column.ColumnName, alterable: true);

                if (!MetadataOptions.SkipTableConstraints)
                {
                    CompareTableParts(sourceTable.Constraints, destinationTable.Constraints, constraint => constraint.ConstraintName);
                }
                if (!MetadataOptions.SkipTableIndexes)
                {
                    CompareTableParts(sourceTable.Indexes, destinationTable.Indexes, index => index.IndexName);
                }
                if (!MetadataOptions.SkipTableTriggers)
                {
                    CompareTableParts(sourceTable.Triggers, destinationTable.Triggers, trigger => trigger.TriggerName);
                }
            }
            else
            {
                _destinationExplorer.GenerateDropScript(destinationObject);
                _destinationExplorer.GenerateCreateScript(sourceObject);
            }
        }

        /// <summary>
        /// Compares the columns, constraints, indexes or triggers of one table by name. Columns are
        /// altered in place; the other parts are dropped and created again.
        /// </summary>
        private void CompareTableParts<T>(IReadOnlyList<T> sourceParts, IReadOnlyList<T> destinationParts, Func<T, string> getName, bool alterable = false) where T : BaseMetadata
        {
            var remaining = (destinationParts ?? []).ToList();

            foreach (var sourcePart in sourceParts ?? [])
            {
                string sourceKey = GetMatchKey(sourcePart, getName(sourcePart));
                var destinationPart = remaining.FirstOrDefault(d => GetMatchKey(d, getName(d)) == sourceKey);

                if (destinationPart == null)
                {
                    _destinationExplorer.GenerateCreateScript(sourcePart);
                    continue;
                }

                remaining.Remove(destinationPart);

                if (sourcePart.Equals(destinationPart))
                {
                    continue;
                }

                if (alterable)
                {
                    _destinationExplorer.GenerateAlterScript(sourcePart);
                }
                else
                {
                    _destinationExplorer.GenerateDropScript(destinationPart);
                    _destinationExplorer.GenerateCreateScript(sourcePart);
                }
            }

            foreach (var destinationPart in remaining)
            {
                _destinationExplorer.GenerateDropScript(destinationPart);
            }
        }

        /// <summary>
        /// Schema (unless SkipSchemaName), table and object name, folded when IgnoreCaseSensitivity.
        /// </summary>
        private string GetMatchKey(IMetadata metadataObject, string name)
        {
            string key = $"{(MetadataOptions.SkipSchemaName ? null : metadataObject.SchemaName)}\u0001{metadataObject.TableName}\u0001{name}";

            return MetadataOptions.IgnoreCaseSensitivity ? key.ToUpperInvariant() : key;
        }

        private ObjectScript CreateObjectScript(ObjectScriptType objectScriptType, ObjectScriptStatus status, IMetadata sourceObject, IMetadata destinationObject)
        {
            var anyObject = sourceObject ?? destinationObject;

            return new ObjectScript
            {
                SchemaName = anyObject.SchemaName,
                ObjectFullname = _destinationExplorer.GetTableFullname(anyObject, true),
                ObjectScriptType = objectScriptType,
                ObjectScriptStatus = status,
                SourceMetadata = sourceObject,
                DestinationMetadata = destinationObject,
            };
        }

        #endregion

        #region Generate

        /// <summary>
        /// The parts of one group that the comparison found (active or not).
        /// </summary>
        public IEnumerable<IUpdateScriptItem> GetListFromCache(UpdateScriptType updateScriptType)
        {
            return _project.Cache.GetItems(updateScriptType).Where(item => item.IsActiveOrFoundInDatabase).ToList();
        }

        /// <summary>
        /// Joins the active parts into one script: the begin part, then the groups in the numeric
        /// order of UpdateScriptType (the dependency order), each part with its comment and the
        /// part after each query, the group separator between groups, then the end part. When
        /// given, only parts of the checked objects and schemas are taken (an empty schema list
        /// takes none); migration scripts are filtered by schema only.
        /// </summary>
        public string Generate(string[]? checkedObjectNames = null, string[]? schemaNames = null)
        {
            StringBuilder script = new StringBuilder();
            bool isFirstGroup = true;

            script.Append(_destinationExplorer.GetBeginPartOfUpdateScript());

            foreach (var (updateScriptType, items) in GetActiveGroups(checkedObjectNames, schemaNames))
            {
                if (!isFirstGroup)
                {
                    script.AppendLine(_destinationExplorer.GetScriptGroupSeparator());
                }
                isFirstGroup = false;

                foreach (var item in items)
                {
                    script.Append(GetItemScript(updateScriptType, item));
                }
            }

            script.Append(_destinationExplorer.GetEndPartOfUpdateScript());

            return script.ToString();
        }

        /// <summary>
        /// Writes each active part into a file of its own, numbered in the order of the script;
        /// each file is one runnable script with the begin and end parts.
        /// </summary>
        public async Task GenerateToSeparatelyFilesAsync(string folder, string[]? checkedObjectNames = null, string[]? schemaNames = null)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                throw new ArgumentNullException(nameof(folder));
            }

            Directory.CreateDirectory(folder);
            int number = 0;

            foreach (var (updateScriptType, items) in GetActiveGroups(checkedObjectNames, schemaNames))
            {
                foreach (var item in items)
                {
                    string title = string.Concat(item.Title.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                    string fileName = $"{++number:0000}_{updateScriptType}_{title}.sql";

                    await File.WriteAllTextAsync(Path.Combine(folder, fileName), _destinationExplorer.GetBeginPartOfUpdateScript() + GetItemScript(updateScriptType, item) + _destinationExplorer.GetEndPartOfUpdateScript(), ScriptGenerator.CompareProject.ENCODING).ConfigureAwait(false);
                }
            }
        }

        private IEnumerable<(UpdateScriptType UpdateScriptType, List<IUpdateScriptItem> Items)> GetActiveGroups(string[]? checkedObjectNames, string[]? schemaNames)
        {
            foreach (var updateScriptType in Enum.GetValues<UpdateScriptType>().OrderBy(type => (int)type))
            {
                var items = _project.Cache.GetItems(updateScriptType)
                    .Where(item => item.IsActive)
                    .Where(item => schemaNames == null || schemaNames.Contains(item.SchemaName))
                    .Where(item => item is MigrationScriptItem || checkedObjectNames == null || checkedObjectNames.Length == 0 || checkedObjectNames.Contains(item.ObjectFullname))
                    .ToList();

                if (items.Count > 0)
                {
                    yield return (updateScriptType, items);
                }
            }
        }

        private string GetItemScript(UpdateScriptType updateScriptType, IUpdateScriptItem item)
        {
            StringBuilder script = new StringBuilder();

            if (!MetadataOptions.SkipComments)
            {
                script.Append(_destinationExplorer.GetCommentScript(updateScriptType, item.ObjectFullname));
            }

            script.AppendLine(item.UpdateScript?.TrimEnd());
            script.Append(_destinationExplorer.GetPartAfterEachQueryOfUpdateScript());

            return script.ToString();
        }

        #endregion
    }
}
