/*
 * Compares two databases, optionally writes migration, update and per-item script files, then
 * lists every pending change by script type and returns the number listed as the exit code. The
 * base command supplies the compare project, the silent switch and the three file-writing helpers.
 * The option paths bound in the constructor feed those helpers. Listing walks the update script
 * types in enum order and shares one list of constraint titles across iterations, so the enum's
 * member order decides which items are hidden.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands
{
    /// <summary>Run BaseDiff compare command via command line</summary>
    public class FullCompareCommand : BaseDefinedAbstractCommand
    {
        /// <summary>Write command description</summary>
        public override string Description => "REQUIRES VALID USER WITH Read RIGHTS FOR OBJECTS.";

        /// <see cref="ICompareProject.MigrationUpdateScriptPath"/>
        public string? MigrationUpdateScriptPath { get; set; }
        /// <see cref="ICompareProject.OutputUpdateScriptPath"/>
        public string? OutputUpdateScriptPath { get; set; }
        /// <see cref="ICompareProject.OutputSeparatelyUpdateScriptsFolderPath"/>
        public string? OutputSeparatelyUpdateScriptsFolderPath { get; set; }

        /// <summary>Constructor</summary>
        public FullCompareCommand()
        {
            // Each option binds by property name through nameof, so renaming a property keeps the
            // binding; an option left off leaves its property null.
            AddOption<string>("mpath", "Output folder path for **MIGRATION FILE** of *all* changes based on compared mode.", nameof(MigrationUpdateScriptPath));
            AddOption<string>("opath", "Output file path for **UPDATE FILE** of *all* changes based on compared mode.", nameof(OutputUpdateScriptPath));
            AddOption<string>("fpath", "Output folder path for **SEPARATE FILES** of *all* changes based on compared mode.", nameof(OutputSeparatelyUpdateScriptsFolderPath));
        }

        /// <summary>Append custom help examples to examples section</summary>
        /// <param name="examplesSb">StringBuilder</param>
        protected override void AppendCompareOutputExample(System.Text.StringBuilder examplesSb)
        {
            // The example sets both sides to MSSQL and writes only the single update file through
            // --opath.
            AppendHelpExampleSubsection(examplesSb, "Update script with compare output result", prependGap: true,
                $"{HelpSyntax("fc --sct MSSQL --stg \"Data Source=localhost,1433;Initial Catalog=original_db;user id=uname;password=12345\" --dct MSSQL --dtg \"Data Source=localhost,1433;Initial Catalog=result_db;user id=uname;password=12345\" --opath CompareOutput\\Json_update_script.sql")}");
        }

        /// <summary>Execute the command desired</summary>
        protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Counts every listed item across all script types and becomes the exit code, so zero
            // means no differences were found.
            var counter = 0;
            // Filled by constraint types and read by all later types, so its contents depend on
            // enum order.
            List<string> autoConstraintNames = new();

            #region Start Messages
            var updateString = "UPDATE";
            var updateColor = ConsoleColor.Gray;

            if (!Silent) Application.WriteLine("Getting database metadata and comparing...", ConsoleColor.Yellow);

            #endregion Start Messages

            #region Get Compare Items
            // The project is built once and shared by the three awaited writers and the listing
            // below; each writer finishes before the next starts, and all of them before anything
            // is printed.
            var compareProject = GetCompareProject();

            // Migration script
            await TryAddingMigrationScriptAsync(compareProject, MigrationUpdateScriptPath);

            // Update script
            await TrySaveUpdateScriptToFileAsync(compareProject, OutputUpdateScriptPath);

            // Update scripts separately
            await TrySaveSeparatelyUpdateScriptsToFolderAsync(compareProject, OutputSeparatelyUpdateScriptsFolderPath);
            #endregion Get Compare Items

            #region Output Values
            // WriteLine display model and update scripts
            foreach (var eItem in Enum.GetValues<UpdateScriptType>())
            {
                // Migration data items are neither printed nor counted in the exit code.
                if (eItem == UpdateScriptType.MigrateData)
                    continue;

                var updateScriptItems = compareProject.UpdateScriptGenerator.GetListFromCache(eItem);
                // Dispatch relies on the enum member name: any type whose name ends in
                // "Constraint" feeds the skip list instead of being filtered by it; later types
                // skip parts of the same title (the index of a UNIQUE constraint).
                if (eItem.ToString().EndsWith("Constraint"))
                {
                    // Constraint items are still printed and counted; only later items with the
                    // same title are hidden.
                    autoConstraintNames.AddRange(updateScriptItems.Select(i => i.Title));
                }
                else
                {
                    // The filter runs lazily, but Any and the foreach below both run in this same
                    // iteration, so titles added later do not affect it; matching is exact,
                    // case-sensitive string equality.
                    updateScriptItems = updateScriptItems.Where(i => !autoConstraintNames.Contains(i.Title));
                }

                // A type with no remaining items prints no header at all.
                if (!updateScriptItems.Any())
                    continue;

                if (!Silent)
                {
                    Application.WriteLine(null, ConsoleColor.Gray);
                    Application.WriteLine(eItem.ToString(), ConsoleColor.White);
                    // Underlines the header with one dash per character, so "CreateTable" gets 11
                    // dashes.
                    Application.WriteLine(CONSTANTS.STR_EMPTY.PadLeft(eItem.ToString().Length, '-'), ConsoleColor.White);
                }

                // The label and color come from the enum name's prefix; both are set in every
                // branch, so nothing carries over from the previous type.
                if (eItem.ToString().StartsWith("Create"))
                {
                    updateString = "CREATE";
                    updateColor = ConsoleColor.Green;
                }
                else if (eItem.ToString().StartsWith("Drop"))
                {
                    updateString = "DROP";
                    updateColor = ConsoleColor.Red;
                }
                else if (eItem.ToString().StartsWith("Alter"))
                {
                    updateString = "UPDATE";
                    updateColor = ConsoleColor.Cyan;
                }
                else
                {
                    updateString = "UPDATE";
                    updateColor = ConsoleColor.Gray;
                }

                foreach (var item in updateScriptItems)
                {
                    // Counting happens even when Silent hides the line, so the exit code stays the
                    // same in both modes.
                    counter++;
                    if (!Silent)
                        Application.WriteLine($"{updateString}: {item.Title}", updateColor);
                }
            }

            if (!Silent)
            {
                Application.WriteLine(null, ConsoleColor.Gray);
                Application.WriteLine($"Full: Comparing has found {counter} conflict items.", ConsoleColor.Yellow);
            }
            // For example, two created tables plus one UNIQUE constraint whose same-titled index
            // is hidden give an exit code of 3.
            ExitCode = counter;
            #endregion Write Table
        }
    }
}
