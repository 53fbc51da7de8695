/*
 * Compares a source and a destination database, prints every difference grouped by update script
 * type and returns their number as the exit code. GetCompareProject either loads a saved compare
 * project from a file or builds one from the source and destination option properties, then
 * reloads it. ExecuteAsync walks every UpdateScriptType value in enum order and reads each type's
 * cached difference list. Schema-level items are recorded first, so object items that belong to
 * those schemas are hidden under later types. The Silent flag only suppresses console output,
 * never the counting.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands
{
    public class FullCompareDatabasesCommand : ConsoleCommand
    {
        public override string Description => "Compare database with saved [*.bdfjson] file or any [source , destination] databases setting";

        /// <summary>
        /// Checked before each console write; when true, the command prints nothing but still sets
        /// the exit code.
        /// </summary>
        public bool Silent
        {
            get => field;
            set;
        }

        /// <summary>
        /// When this holds any non-blank text, the saved project is loaded and all source and
        /// destination options are ignored.
        /// </summary>
        public string BaseDiffProjectFilePath
        {
            get => field;
            set;
        } = null!;

        /// <summary>
        /// Source connection settings are used only when BaseDiffProjectFilePath is blank.
        /// </summary>
        public DatabaseType SourceDatabaseType
        {
            get => field;
            set;
        }
        public string SourceServerName
        {
            get => field;
            set;
        } = null!;
        public uint SourcePort
        {
            get => field;
            set;
        }
        public bool SourceUseSid
        {
            get => field;
            set;
        }
        public AuthenticationType SourceAuthentication
        {
            get => field;
            set;
        }
        public string SourceLogin
        {
            get => field;
            set;
        } = null!;
        public string SourcePassword
        {
            get => field;
            set;
        } = null!;
        public string SourceDatabaseName
        {
            get => field;
            set;
        } = null!;

        //==================================================

        public DatabaseType DestinationDatabaseType
        {
            get => field;
            set;
        }
        public string DestinationServerName
        {
            get => field;
            set;
        } = null!;
        public uint DestinationPort
        {
            get => field;
            set;
        }
        public bool DestinationUseSid
        {
            get => field;
            set;
        }
        public AuthenticationType DestinationAuthentication
        {
            get => field;
            set;
        }
        public string DestinationLogin
        {
            get => field;
            set;
        } = null!;
        public string DestinationPassword
        {
            get => field;
            set;
        } = null!;
        public string DestinationDatabaseName
        {
            get => field;
            set;
        } = null!;


        /// <summary>
        /// Each registration's first argument matches a property name here; Silent is registered as
        /// a flag that takes no argument, and the rest as options marked optional in their switch
        /// text.
        /// </summary>
        public FullCompareDatabasesCommand()
        {
            // Flags [without argument]
            AddFlag("Silent", "Disable all output to the console", $"--silent -s");
            // Options
            AddOption<string>("BaseDiffProjectFilePath", "Optional path to [*.bdfjson] file", "--baseDiffProjectFilePath -bdfp [optional]");
            // Source options
            AddOption<DatabaseType>("SourceDatabaseType", "Database type.", $"--sourceDatabaseType -sdt [optional]");
            AddOption<string>("SourceServerName", "Server name", $"--sourceServerName -ssn [optional]");
            AddOption<uint>("SourcePort", "Port number [1521 by default]", $"--sourcePort -spt [optional]");
            AddOption<bool>("SourceUseSid", "Use SID filed instead of Database", $"--sourceUseSid -sus [optional]");
            AddOption<AuthenticationType>("SourceAuthentication", "Authentication method [SqlServer], [Windows]", $"--sourceAuthentication -sa [optional]");
            AddOption<string>("SourceLogin", "Database login", $"--sourceLogin -sl [optional]");
            AddOption<string>("SourcePassword", "Database password", $"--sourcePassword -sp [optional]");
            AddOption<string>("SourceDatabaseName", "Database name", $"--sourceDatabaseName -sdn [optional]");
            // Destination options
            AddOption<DatabaseType>("DestinationDatabaseType", "Database type.", $"--destinationDatabaseType -ddt [optional]");
            AddOption<string>("DestinationServerName", "Server name", $"--destinationServerName -dsn [optional]");
            AddOption<uint>("DestinationPort", "Port number [1521 by default]", $"--destinationPort -dpt [optional]");
            AddOption<bool>("DestinationUseSid", "Use SID filed instead of Database", $"--destinationUseSid -dus [optional]");
            AddOption<AuthenticationType>("DestinationAuthentication", "Authentication method [SqlServer], [Windows]", $"--destinationAuthentication -da [optional]");
            AddOption<string>("DestinationLogin", "Database login", $"--destinationLogin -dl [optional]");
            AddOption<string>("DestinationPassword", "Database password", $"--destinationPassword -dp [optional]");
            AddOption<string>("DestinationDatabaseName", "Database name", $"--destinationDatabaseName -ddn [optional]");
        }

        protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Running total over all script types; it becomes the exit code, so 0 means the
            // databases matched.
            var differenceCount = 0;
            // Titles of schema-level difference items collected so far, compared against the full
            // object names of items of later types.
            List<string> difSchemaFingerprints = [];
            var priority = "High";
            var priorityColor = ConsoleColor.Gray;
            if(!Silent) Application.WriteLine($"Executing command [{nameof(FullCompareDatabasesCommand)}]...", ConsoleColor.Yellow);
            //-------------------
            var baseDiffProject = GetCompareProject();
            //-------------------
            foreach (var updateScriptType in Enum.GetValues<UpdateScriptType>())
            {
                // JIC - Better safe then sorry
                if (updateScriptType == UpdateScriptType.Unknown) continue;
                // GET the difference list
                var difScriptItemList = baseDiffProject.UpdateScriptGenerator.GetListFromCache(updateScriptType);
                // Schema types are recognised only by the suffix of the enum name, so renaming a
                // member changes this branch. A schema type must come before the object types in
                // enum order for its items to filter them.
                if (updateScriptType.ToString().EndsWith("Schemas"))
                {
                    // We've decided to zoom out a little when the type is schema so that it's easier to observe the changes.
                    difSchemaFingerprints.AddRange(difScriptItemList.Select(scriptItem => scriptItem.Title));
                }
                else
                {
                    // Excluding schemas which have been zoomed out earlier
                    difScriptItemList = difScriptItemList.Where(scriptItem => !difSchemaFingerprints.Contains(scriptItem.ObjectFullname));
                }
                // NEXT item to iterate if nothing found.
                if (!difScriptItemList.Any()) continue;
                // Prints a blank line, the type name and a dashed underline of the same length;
                // for example, a 12-character name gets 12 dashes.
                if(!Silent)
                {
                    Application.WriteLine();
                    Application.WriteLine($"{updateScriptType}", ConsoleColor.White);
                    Application.WriteLine($"{"".PadLeft(updateScriptType.ToString().Length, '-')}", ConsoleColor.White);
                }
                // Changing colors and prioties by CONDITION(s)
                if (updateScriptType.ToString().StartsWith("CREATE"))
                {
                    // Every branch of this chain sets both the tag and the color, so each type's
                    // lines use values chosen for that type alone; creations get [HIGH] in green.
                    priority = "[HIGH]";
                    priorityColor = ConsoleColor.Green;
                }
                else if (updateScriptType.ToString().StartsWith("DROP"))
                {
                    // Drops get [LOW] in red.
                    priority = "[LOW]";
                    priorityColor = ConsoleColor.Red;
                }
                else if (updateScriptType.ToString().StartsWith("ALTER"))
                {
                    // Alter types and all other types share the untagged text High and differ only
                    // in color, cyan versus gray.
                    priority = "High";
                    priorityColor = ConsoleColor.Cyan;
                }
                else
                {
                    priority = "High";
                    priorityColor = ConsoleColor.Gray;
                }
                // The Where filter from the non-schema branch is deferred, so it is evaluated
                // again during this loop after Any() has already run it once. Each remaining item
                // adds one to the count whether or not it is printed.
                foreach (var scriptItem in difScriptItemList)
                {
                    differenceCount++;
                    if (!Silent) Application.WriteLine($"{priority} {scriptItem.Title}", priorityColor);
                }
            }
            //-------------------
            if (!Silent)
            {
                Application.WriteLine();
                Application.WriteLine("differences found...", ConsoleColor.Yellow);
            }
            // For example, two items under one type and three under another give exit code 5;
            // items hidden by the schema filter are not counted.
            ExitCode = differenceCount;
        }

        /// <summary>
        /// Returns a project whose difference cache ExecuteAsync reads. It loads the project from
        /// the file when a path is given and otherwise creates it from both connections with
        /// default metadata options.
        /// </summary>
        protected ICompareProject GetCompareProject()
        {
            if (!Silent) Application.WriteLine("Load or create new comparision...", ConsoleColor.Yellow);
            ICompareProject baseDiffProject;
            // Null, empty or whitespace-only paths all count as absent and fall through to
            // building from the options.
            if (!string.IsNullOrWhiteSpace(BaseDiffProjectFilePath))
            {
                baseDiffProject = CompareProject.Load(BaseDiffProjectFilePath);
            }
            else
            {
                baseDiffProject = CompareProject.Create(
                    new DatabaseConnection
                    {
                        DatabaseType = SourceDatabaseType,
                        Authentication = SourceAuthentication,
                        DatabaseName = SourceDatabaseName,
                        Login = SourceLogin,
                        Password = SourcePassword,
                        Port = SourcePort,
                        ServerName = SourceServerName,
                        UseSid = SourceUseSid
                    },
                    new DatabaseConnection
                    {
                        DatabaseType = DestinationDatabaseType,
                        Authentication = DestinationAuthentication,
                        DatabaseName = DestinationDatabaseName,
                        Login = DestinationLogin,
                        Password = DestinationPassword,
                        Port = DestinationPort,
                        ServerName = DestinationServerName,
                        UseSid = DestinationUseSid
                    },
                    new MetadataOptions()
                );
            }
            if (!Silent) Application.WriteLine("Compare...", ConsoleColor.Yellow);
            // Runs for both the loaded and the created project, before any GetListFromCache call
            // in ExecuteAsync.
            baseDiffProject.Reload(false);
            return baseDiffProject;
        }

    }
}
