/*
 * Holds one comparison between a source and a destination database: the connection settings,
 * metadata options, loaded schema trees, per-object scripts and script cache, and saves and loads
 * them as JSON. Metadata explorers and the update script generator are created lazily from
 * whatever connections and options are current at first access. Reload links the two explorers,
 * then either loads each side live or from a JSON snapshot and builds object scripts, or, offline,
 * reattaches explorers to schemas and scripts already deserialized with the project.
 * UpdateConnections drops the cached explorers and generator so the next access rebuilds them from
 * the new settings.
 */
using App.AiChatClients;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using DatabaseConnection = VELTETOR.BaseDiff.MetadataExplorer.Model.DatabaseConnection;

namespace VELTETOR.BaseDiff.ScriptGenerator
{
    public class CompareProject : ICompareProject
    {
        /// <summary>
        /// Every read and write of project and snapshot files here uses this one encoding, so files
        /// must be read back with the same encoding they were written with.
        /// </summary>
        public static readonly Encoding ENCODING = Encoding.Default;

        /// <summary>
        /// Lazily filled by the properties below; null means the next access rebuilds from the
        /// current connection and options.
        /// </summary>
        private IMetadataExplorer sourceMetadataExplorer;
        private IMetadataExplorer destinationMetadataExplorer;
        private UpdateScriptGenerator updateScriptGenerator;

        private string compareProjectFilePath;
        private IEnumerable<SchemaMetadata> sourceSchemas;
        private IEnumerable<SchemaMetadata> destinationSchemas;
        /// <summary>
        /// Flattened object lists built with SelectMany, so they are deferred queries over the
        /// schema lists rather than stored copies; not serialized and rebuilt by Reload or the load
        /// methods.
        /// </summary>
        private IEnumerable<IMetadata> sourceDatabaseStructure;
        private IEnumerable<IMetadata> destinationDatabaseStructure;
        private UpdateScriptCache cache;
        private IDatabaseConnection sourceDatabaseConnection;
        private IDatabaseConnection destinationDatabaseConnection;
        private string sourceDatabaseJsonFilePath;
        private string destinationDatabaseJsonFilePath;
        private IMetadataOptions metadataOptions;
        private IEnumerable<ObjectScript> objectScripts;

        [JsonIgnore]
        public IMetadataExplorer SourceMetadataExplorer
        {
            get
            {
                // The explorer is built once from the connection and options at first access;
                // changing SourceDatabaseConnection afterwards has no effect until
                // DetachMetadataExplorersCaches clears this field.
                if (sourceMetadataExplorer == null)
                {
                    sourceMetadataExplorer = MetadataExplorerFactory.GetMetadataExplorer(SourceDatabaseConnection, MetadataOptions);
                }

                return sourceMetadataExplorer;
            }
        }

        [JsonIgnore]
        public IMetadataExplorer DestinationMetadataExplorer
        {
            get
            {
                if (destinationMetadataExplorer == null)
                {
                    destinationMetadataExplorer = MetadataExplorerFactory.GetMetadataExplorer(DestinationDatabaseConnection, MetadataOptions);
                }

                return destinationMetadataExplorer;
            }
        }

        [JsonIgnore]
        public UpdateScriptGenerator UpdateScriptGenerator
        {
            get
            {
                if (updateScriptGenerator == null)
                {
                    // Building the generator forces the destination explorer to be created, and
                    // the generator receives this project as well.
                    updateScriptGenerator = new UpdateScriptGenerator(DestinationMetadataExplorer, this);
                }

                return updateScriptGenerator;
            }
        }

        /// <summary>
        /// Ignored by JSON, so the project file does not record its own path; Load and SaveAs set
        /// it.
        /// </summary>
        [JsonIgnore]
        public string CompareProjectFilePath
        {
            get { return compareProjectFilePath; }
            private set { compareProjectFilePath = value; }
        }

        /// <summary>
        /// Serialized with the project, which is what lets Reload in offline mode work without a
        /// database or snapshot file.
        /// </summary>
        public IEnumerable<SchemaMetadata> SourceSchemas
        {
            get { return sourceSchemas; }
            set { sourceSchemas = value; }
        }

        public IEnumerable<SchemaMetadata> DestinationSchemas
        {
            get { return destinationSchemas; }
            set { destinationSchemas = value; }
        }

        [JsonIgnore]
        public IEnumerable<IMetadata> SourceDatabaseStructure
        {
            get { return sourceDatabaseStructure; }
            private set { sourceDatabaseStructure = value; }
        }

        [JsonIgnore]
        public IEnumerable<IMetadata> DestinationDatabaseStructure
        {
            get { return destinationDatabaseStructure; }
            private set { destinationDatabaseStructure = value; }
        }

        public UpdateScriptCache Cache
        {
            get { return cache; }
            set { cache = value; }
        }

        /// <summary>
        /// The declared type is an interface, so the value goes through GenericJsonConverter for
        /// serialization.
        /// </summary>
        [JsonConverter(typeof(GenericJsonConverter<IDatabaseConnection>))]
        public IDatabaseConnection SourceDatabaseConnection
        {
            get { return sourceDatabaseConnection; }
            set { sourceDatabaseConnection = value; }
        }

        [JsonConverter(typeof(GenericJsonConverter<IDatabaseConnection>))]
        public IDatabaseConnection DestinationDatabaseConnection
        {
            get { return destinationDatabaseConnection; }
            set { destinationDatabaseConnection = value; }
        }

        public string SourceDatabaseJsonFilePath
        {
            get { return sourceDatabaseJsonFilePath; }
            set { sourceDatabaseJsonFilePath = value; }
        }

        public string DestinationDatabaseJsonFilePath
        {
            get { return destinationDatabaseJsonFilePath; }
            set { destinationDatabaseJsonFilePath = value; }
        }

        public IMetadataOptions MetadataOptions
        {
            get { return metadataOptions; }
            set { metadataOptions = value; }
        }

        public IEnumerable<ObjectScript> ObjectScripts
        {
            get { return objectScripts; }
            set { objectScripts = value; }
        }

        /// <summary>
        /// A new project starts with an empty cache, default options and no object scripts; the
        /// schema lists stay null until something loads them.
        /// </summary>
        public CompareProject()
        {
            Cache = new UpdateScriptCache();
            MetadataOptions = new MetadataExplorer.Model.MetadataOptions();
            ObjectScripts = Array.Empty<ObjectScript>();
        }

        public void Reload(bool offlineMode = false)
        {
            // Each explorer is given the other one, with the flag false for source and true for
            // destination; reading these properties also creates the explorers if needed.
            SourceMetadataExplorer.SetInfo(false, DestinationMetadataExplorer);
            DestinationMetadataExplorer.SetInfo(true, SourceMetadataExplorer);

            if (!offlineMode)
            {
                // Each side picks its own input: a non-blank snapshot path wins over the live
                // connection. With a source path of a.json and a blank destination path, source
                // comes from the file and destination from the server.
                if (string.IsNullOrWhiteSpace(SourceDatabaseJsonFilePath))
                {
                    LoadSourceDatabase(SourceDatabaseConnection);
                }
                else
                {
                    LoadSourceDatabase(SourceDatabaseJsonFilePath);
                }

                if (string.IsNullOrWhiteSpace(DestinationDatabaseJsonFilePath))
                {
                    LoadDestinationDatabase(DestinationDatabaseConnection);
                }
                else
                {
                    LoadDestinationDatabase(DestinationDatabaseJsonFilePath);
                }

                // Object scripts are regenerated only on the online path; offline mode keeps the
                // scripts saved in the project.
                LoadObjectScripts();
            }
            else
            {
                // Null lists are replaced with empty arrays so the loops and SelectMany below run
                // on a project that never loaded one side.
                if (SourceSchemas == null)
                {
                    SourceSchemas = Array.Empty<SchemaMetadata>();
                }

                if (DestinationSchemas == null)
                {
                    DestinationSchemas = Array.Empty<SchemaMetadata>();
                }

                // Deserialized schemas carry no explorer, so each side's schemas are bound to that
                // side's explorer before their objects are read.
                foreach (var schema in SourceSchemas)
                {
                    schema.SetExplorer(SourceMetadataExplorer);
                }

                foreach (var schema in DestinationSchemas)
                {
                    schema.SetExplorer(DestinationMetadataExplorer);
                }

                SourceDatabaseStructure = SourceSchemas.SelectMany(d => d.GetMetadataObjects());
                DestinationDatabaseStructure = DestinationSchemas.SelectMany(d => d.GetMetadataObjects());

                // The explorers' caches are refilled from the flattened structures so lookups
                // match the reloaded schemas.
                SourceMetadataExplorer.ReloadCache(SourceDatabaseStructure);
                DestinationMetadataExplorer.ReloadCache(DestinationDatabaseStructure);

                // The object scripts' saved metadata has no explorer attached either.
                foreach (var objectScript in ObjectScripts ?? Array.Empty<ObjectScript>())
                {
                    objectScript.SourceMetadata?.SetExplorer(SourceMetadataExplorer);
                    objectScript.DestinationMetadata?.SetExplorer(DestinationMetadataExplorer);
                }
            }
        }

        /// <summary>
        /// Live load: the schemas come from the source explorer, which was built from
        /// SourceDatabaseConnection. Unlike the file overload, this one does not call SetExplorer
        /// or ReloadCache afterwards.
        /// </summary>
        public void LoadSourceDatabase(IDatabaseConnection databaseConnection)
        {
            SourceSchemas = SourceMetadataExplorer.GetDatabaseStructure();
            SourceDatabaseStructure = SourceSchemas.SelectMany(d => d.GetMetadataObjects());
        }

        /// <summary>
        /// Same as the source variant, using the destination explorer.
        /// </summary>
        public void LoadDestinationDatabase(IDatabaseConnection databaseConnection)
        {
            DestinationSchemas = DestinationMetadataExplorer.GetDatabaseStructure();
            DestinationDatabaseStructure = DestinationSchemas.SelectMany(d => d.GetMetadataObjects());
        }

        /// <summary>
        /// File load: reads a JSON array of schemas, binds each to the source explorer and
        /// refreshes the explorer cache. Errors from reading or parsing the file pass to the
        /// caller.
        /// </summary>
        public void LoadSourceDatabase(string databaseJsonFilePath)
        {
            var databaseContent = File.ReadAllText(databaseJsonFilePath, ENCODING);
            SourceSchemas = JsonUtils.FromJson<SchemaMetadata[]>(databaseContent);

            foreach (var schema in SourceSchemas)
            {
                schema.SetExplorer(SourceMetadataExplorer);
            }

            SourceDatabaseStructure = SourceSchemas.SelectMany(d => d.GetMetadataObjects());
            SourceMetadataExplorer.ReloadCache(SourceDatabaseStructure);
        }

        /// <summary>
        /// Same as the source variant, using the destination explorer.
        /// </summary>
        public void LoadDestinationDatabase(string databaseJsonFilePath)
        {
            var databaseContent = File.ReadAllText(databaseJsonFilePath, ENCODING);
            DestinationSchemas = JsonUtils.FromJson<SchemaMetadata[]>(databaseContent);

            foreach (var schema in DestinationSchemas)
            {
                schema.SetExplorer(DestinationMetadataExplorer);
            }

            DestinationDatabaseStructure = DestinationSchemas.SelectMany(d => d.GetMetadataObjects());
            DestinationMetadataExplorer.ReloadCache(DestinationDatabaseStructure);
        }

        public void LoadObjectScripts()
        {
            // Needs both structures loaded first; Reload calls it only after both sides are
            // loaded.
            ObjectScripts = UpdateScriptGenerator.LoadObjectScriptList(SourceDatabaseStructure, DestinationDatabaseStructure);
        }

        public IEnumerable<string> GetAllSchemas()
        {
            // Merges both sides' schema names into one sorted list with no repeats: source {dbo,
            // sales} and destination {dbo, hr} give dbo, hr, sales. Both schema lists must be
            // non-null.
            return SourceSchemas.Union(DestinationSchemas).Select(d => d.SchemaName).Distinct().OrderBy(d => d);
        }

        public void Save()
        {
            // A project that was never loaded or saved has no path, so this throws
            // ArgumentNullException from SaveAs.
            SaveAs(CompareProjectFilePath);
        }

        public void SaveAs(string configurationFilePath)
        {
            if (string.IsNullOrWhiteSpace(configurationFilePath))
            {
                throw new ArgumentNullException(nameof(configurationFilePath));
            }

            // The path is recorded only after the write succeeds, so a failed write leaves the
            // previous path in place.
            var json = JsonUtils.ToJson(this);
            File.WriteAllText(configurationFilePath, json, ENCODING);
            CompareProjectFilePath = configurationFilePath;
        }

        public void CopyProjectFilePathFrom(ICompareProject other)
        {
            // The path is copied only from another CompareProject with a non-blank path; otherwise
            // this project keeps its own.
            var compareProj = other as CompareProject;
            if (compareProj != null && !string.IsNullOrWhiteSpace(compareProj.CompareProjectFilePath))
            {
                this.CompareProjectFilePath = compareProj.CompareProjectFilePath;
            }
        }

        public static ICompareProject CreateOrUpdateConnections(ICompareProject existingProject, IDatabaseConnection source, IDatabaseConnection destination,
            string sourceDatabaseJsonFilePath, string destinationDatabaseJsonFilePath, IMetadataOptions metadataOptions)
        {
            // An existing CompareProject is updated in place and the same instance returned; any
            // other value, including null, leads to a new project.
            var existing = existingProject as CompareProject;
            if (existing != null)
            {
                existing.UpdateConnections(source, destination, sourceDatabaseJsonFilePath, destinationDatabaseJsonFilePath, metadataOptions);
                return existing;
            }

            var newProject = (CompareProject)Create(source, destination, metadataOptions);
            newProject.SourceDatabaseJsonFilePath = sourceDatabaseJsonFilePath;
            newProject.DestinationDatabaseJsonFilePath = destinationDatabaseJsonFilePath;
            return newProject;
        }

        public void UpdateConnections(IDatabaseConnection source, IDatabaseConnection destination, string sourceDatabaseJsonFilePath, string destinationDatabaseJsonFilePath, IMetadataOptions metadataOptions)
        {
            // Must come before the connections change, because the explorers and generator cached
            // so far were built from the old connections.
            DetachMetadataExplorersCaches();
            // The stored connections are new DatabaseConnection objects built from the arguments,
            // not the argument objects themselves.
            this.SourceDatabaseConnection = new MetadataExplorer.Model.DatabaseConnection(source);
            this.DestinationDatabaseConnection = new MetadataExplorer.Model.DatabaseConnection(destination);
            this.SourceDatabaseJsonFilePath = sourceDatabaseJsonFilePath;
            this.DestinationDatabaseJsonFilePath = destinationDatabaseJsonFilePath;
            this.MetadataOptions = metadataOptions;
            // May adjust the options object just stored, which is the one the caller passed in.
            ValidateForCrossDatabase(this.SourceDatabaseConnection, this.DestinationDatabaseConnection, MetadataOptions);
        }

        /// <summary>
        /// Drops the cached metadata explorers and script generator so that updated connections are used.
        /// Warning: if not called -> OLD CONNECTION INFO MAY BE USED
        /// </summary>
        private void DetachMetadataExplorersCaches()
        {
            // The generator is detached before being dropped; the explorers are simply released.
            if (updateScriptGenerator != null)
            {
                updateScriptGenerator.Detach();
                updateScriptGenerator = null;
            }

            sourceMetadataExplorer = null;
            destinationMetadataExplorer = null;
        }

        private static void ValidateForCrossDatabase(IDatabaseConnection source, IDatabaseConnection destination, IMetadataOptions metadataOptions)
        {
            // Matching database types leave the options untouched; only two different DatabaseType
            // values trigger the cross-database defaults.
            if (source.DatabaseType == destination.DatabaseType)
            {
                return;
            }

            metadataOptions.ApplyDefaultSettingsForCrossDatabaseTypes();
        }

        public static ICompareProject Load(string compareProjectFilePath)
        {
            if (string.IsNullOrWhiteSpace(compareProjectFilePath))
            {
                throw new ArgumentNullException(nameof(compareProjectFilePath));
            }

            // Checked up front so a missing file raises FileNotFoundException naming the path.
            if (!File.Exists(compareProjectFilePath))
            {
                throw new FileNotFoundException("File does not exist: " + compareProjectFilePath, compareProjectFilePath);
            }

            var json = File.ReadAllText(compareProjectFilePath, ENCODING);
            // The schemas and scripts read here have no explorer attached until Reload runs.
            var project = JsonUtils.FromJson<CompareProject>(json);
            // Set after deserializing because the path is not stored in the file.
            project.CompareProjectFilePath = compareProjectFilePath;
            return project;
        }

        public static ICompareProject Create(
            IDatabaseConnection sourceDatabaseConnection,
            IDatabaseConnection destinationDatabaseConnection,
            IMetadataOptions metadataOptions)
        {
            // The constructor supplies the cache and empty script list; connections and options
            // are filled in here, and nothing is loaded until Reload.
            var project = new CompareProject();
            project.SourceDatabaseConnection = new DatabaseConnection(sourceDatabaseConnection);
            project.DestinationDatabaseConnection = new DatabaseConnection(destinationDatabaseConnection);
            project.MetadataOptions = metadataOptions;
            ValidateForCrossDatabase(project.SourceDatabaseConnection, project.DestinationDatabaseConnection, project.MetadataOptions);
            return project;
        }

        public static ICompareProject Create(string sourceDatabaseJsonFilePath, string destinationDatabaseJsonFilePath,
            DatabaseType sourceDatabaseType, DatabaseType destinationDatabaseType, IMetadataOptions metadataOptions)
        {
            var project = new CompareProject();
            // These connections carry only a database type and fixed names. The type drives
            // explorer creation and the cross-database check, while the non-blank snapshot paths
            // make Reload read the files rather than use the connections.
            project.SourceDatabaseConnection = new DatabaseConnection()
            {
                DatabaseType = sourceDatabaseType,
                ServerName = "source_database",
                DatabaseName = "source_database"
            };
            project.DestinationDatabaseConnection = new DatabaseConnection()
            {
                DatabaseType = destinationDatabaseType,
                ServerName = "destination_database",
                DatabaseName = "destination_database"
            };
            project.MetadataOptions = metadataOptions;
            project.SourceDatabaseJsonFilePath = sourceDatabaseJsonFilePath;
            project.DestinationDatabaseJsonFilePath = destinationDatabaseJsonFilePath;
            ValidateForCrossDatabase(project.SourceDatabaseConnection, project.DestinationDatabaseConnection, project.MetadataOptions);
            return project;
        }
    }
}
