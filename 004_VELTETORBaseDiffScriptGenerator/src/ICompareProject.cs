/*
 * Contract for a comparison project that pairs a source and a destination database and exposes
 * their schemas, metadata structures, object scripts and update script cache. Members marked
 * JsonIgnore (the metadata explorers, the script generator and the loaded structures) are flagged
 * for System.Text.Json to skip. Connections, JSON file paths, schemas, object scripts, cache and
 * options carry no such mark. Reload takes an offline flag that defaults to false.
 */
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.ScriptGenerator.Model;

namespace VELTETOR.BaseDiff.ScriptGenerator;

public interface ICompareProject
{
    [JsonIgnore]
    string CompareProjectFilePath { get; }

    [JsonIgnore]
    IMetadataExplorer SourceMetadataExplorer { get; }

    [JsonIgnore]
    IMetadataExplorer DestinationMetadataExplorer { get; }
    [JsonIgnore] 
    UpdateScriptGenerator UpdateScriptGenerator { get; }
    
    UpdateScriptCache Cache { get; }

    IEnumerable<SchemaMetadata> SourceSchemas { get; }
    IEnumerable<SchemaMetadata> DestinationSchemas { get; }
    [JsonIgnore]
    IEnumerable<IMetadata> SourceDatabaseStructure { get; }
    [JsonIgnore]
    IEnumerable<IMetadata> DestinationDatabaseStructure { get; }
    IDatabaseConnection SourceDatabaseConnection { get; }
    IDatabaseConnection DestinationDatabaseConnection { get; }
    string? SourceDatabaseJsonFilePath { get; set; }
    string? DestinationDatabaseJsonFilePath { get; set; }
    IEnumerable<ObjectScript> ObjectScripts { get; }
    IMetadataOptions MetadataOptions { get; }

    IEnumerable<string> GetAllSchemas();

    void Save();
    void SaveAs(string configurationFilePath);
    void Reload(bool offlineMode = false);
    /// <summary>
    /// Each side can be loaded from a database connection or, through the string overloads, from a
    /// JSON file path, which matches the settable JSON path properties.
    /// </summary>
    void LoadSourceDatabase(IDatabaseConnection databaseConnection);
    void LoadDestinationDatabase(IDatabaseConnection databaseConnection);
    void LoadSourceDatabase(string databaseJsonFilePath);
    void LoadDestinationDatabase(string databaseJsonFilePath);
    void LoadObjectScripts();
}
