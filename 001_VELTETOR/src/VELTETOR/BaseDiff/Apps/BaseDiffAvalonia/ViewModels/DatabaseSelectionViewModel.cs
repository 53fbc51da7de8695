using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;

/// <summary>
/// One side of a new comparison: the connection to a database (for SQLite the file is the server
/// name), or a JSON schema snapshot that is compared instead of the database.
/// </summary>
public partial class DatabaseSelectionViewModel : ViewModelBase
{
    private static readonly ILogger logger = LoggerManager.GetLogger(typeof(DatabaseSelectionViewModel));

    // The server whose database list the focus last asked for.
    private string? _databaseNamesFocusServerName;

    #region Properties

    public string Caption { get; set; } = Resources.Conn_Caption_Default;

    /// <summary>
    /// The options shared with the other side; they pick what the explorer reads.
    /// </summary>
    public IMetadataOptions? MetadataOptions { get; set; }

    public IReadOnlyList<DatabaseType> DatabaseTypes { get; } = Enum.GetValues<DatabaseType>();

    public IReadOnlyList<AuthenticationType> AuthenticationTypes { get; } = Enum.GetValues<AuthenticationType>();

    [ObservableProperty]
    public partial DatabaseType DatabaseType { get; set; }

    [ObservableProperty]
    public partial string? ServerName { get; set; }

    [ObservableProperty]
    public partial uint Port { get; set; }

    [ObservableProperty]
    public partial bool UseSid { get; set; }

    [ObservableProperty]
    public partial AuthenticationType Authentication { get; set; }

    [ObservableProperty]
    public partial string? Login { get; set; }

    [ObservableProperty]
    public partial string? Password { get; set; }

    [ObservableProperty]
    public partial string? DatabaseName { get; set; }

    /// <summary>
    /// A JSON schema snapshot (SchemaMetadata[]) compared instead of the database; null or blank
    /// compares the database itself.
    /// </summary>
    [ObservableProperty]
    public partial string? DatabaseJsonFilePath { get; set; }

    /// <summary>
    /// The databases on the server, read from the explorer when asked for.
    /// </summary>
    public ObservableCollection<string> DatabaseNames { get; } = new();

    #endregion

    #region Connection

    public IDatabaseConnection ToConnection()
    {
        return new DatabaseConnection
        {
            DatabaseType = DatabaseType,
            ServerName = ServerName?.Trim(),
            Port = Port,
            UseSid = UseSid,
            Authentication = Authentication,
            Login = Login,
            Password = Password,
            DatabaseName = DatabaseName?.Trim(),
        };
    }

    /// <summary>
    /// Shows a project's connection and snapshot file; a null connection leaves the connection
    /// fields as they are.
    /// </summary>
    public void ApplyFrom(IDatabaseConnection? connection, string? databaseJsonFilePath)
    {
        if (connection != null)
        {
            DatabaseType = connection.DatabaseType;
            ServerName = connection.ServerName;
            Port = connection.Port;
            UseSid = connection.UseSid;
            Authentication = connection.Authentication;
            Login = connection.Login;
            Password = connection.Password;
            DatabaseName = connection.DatabaseName;
        }

        DatabaseJsonFilePath = databaseJsonFilePath;
    }

    /// <summary>
    /// Copies the connection and the snapshot file of the other side; its database list is not
    /// copied (RefreshDatabaseNamesAfterSwapAsync reads it again).
    /// </summary>
    public void CopyConnectionDataFrom(DatabaseSelectionViewModel other)
    {
        ApplyFrom(other.ToConnection(), other.DatabaseJsonFilePath);
    }

    /// <summary>
    /// Refuses a side that has neither a server (for SQLite the file) nor a snapshot file.
    /// </summary>
    public void CheckModel()
    {
        if (string.IsNullOrWhiteSpace(DatabaseJsonFilePath) && !ToConnection().CheckModel())
        {
            throw new InvalidOperationException(string.Format(Resources.Conn_ServerNameMissing, Caption));
        }
    }

    #endregion

    #region Database names

    /// <summary>
    /// The list is read the first time the database name box gets the focus. Its error is
    /// reported once a server: the error dialog gives the focus back to the box.
    /// </summary>
    public void OnDatabaseNamesFocus()
    {
        if (DatabaseNames.Count == 0 && !string.IsNullOrWhiteSpace(ServerName))
        {
            _ = LoadDatabaseNamesAsync(reportErrors: ServerName != _databaseNamesFocusServerName);
            _databaseNamesFocusServerName = ServerName;
        }
    }

    /// <summary>
    /// A SQLite file was picked as the server: its database is listed and taken when no name is
    /// given yet.
    /// </summary>
    public async void OnServerNameValidated()
    {
        await LoadDatabaseNamesAsync(reportErrors: true).ConfigureAwait(true);
        if (string.IsNullOrWhiteSpace(DatabaseName) && DatabaseNames.Count > 0)
        {
            DatabaseName = DatabaseNames[0];
        }
    }

    [RelayCommand]
    private Task RefreshDatabaseNames()
    {
        return LoadDatabaseNamesAsync(reportErrors: true);
    }

    /// <summary>
    /// Reads the list again after the sides were swapped and keeps the given name; a side that
    /// cannot be reached keeps the name without a list.
    /// </summary>
    public async Task RefreshDatabaseNamesAfterSwapAsync(string databaseName)
    {
        DatabaseNames.Clear();
        if (!string.IsNullOrWhiteSpace(ServerName))
        {
            await LoadDatabaseNamesAsync(reportErrors: false).ConfigureAwait(true);
        }

        DatabaseName = databaseName;
    }

    /// <summary>
    /// Makes DatabaseName the list's own entry when the list holds it under another case.
    /// </summary>
    public void CoerceDatabaseNameToListItemReference()
    {
        var match = DatabaseNames.FirstOrDefault(n => string.Equals(n, DatabaseName?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (match != null)
        {
            DatabaseName = match;
        }
    }

    /// <summary>
    /// Takes a name the list does not hold.
    /// </summary>
    public void ForceDatabaseNameText(string databaseName)
    {
        DatabaseName = databaseName;
    }

    private async Task LoadDatabaseNamesAsync(bool reportErrors)
    {
        var connection = ToConnection();
        var options = MetadataOptions ?? new MetadataOptions();
        try
        {
            var names = await Task.Run(() => MetadataExplorerFactory.GetMetadataExplorer(connection, options).GetDatabaseNames().ToList()).ConfigureAwait(true);
            // The current name is kept: an editable combo box would clear it with its list.
            var name = DatabaseName;
            DatabaseNames.Clear();
            foreach (var databaseName in names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                DatabaseNames.Add(databaseName);
            }
            DatabaseName = name;
        }
        catch (Exception ex) when (!reportErrors)
        {
            logger.LogInformation(ex, AppDiagnostics.MsgForCurrentMethod());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, AppDiagnostics.MsgForCurrentMethod());
        }
    }

    #endregion

    #region Schema snapshot

    /// <summary>
    /// Reads the database's schemas and writes them as a JSON snapshot (SchemaMetadata[]), the file
    /// a comparison can read instead of the database.
    /// </summary>
    public void ExportSchemaToFile(string path)
    {
        try
        {
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(ToConnection(), MetadataOptions ?? new MetadataOptions());
            var schemas = explorer.GetDatabaseStructure().ToArray();
            File.WriteAllText(path, schemas.ToJson(), CompareProject.ENCODING);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Resources.Dialog_ExportSchema_Title);
        }
    }

    #endregion
}
