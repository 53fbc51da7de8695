/*
 * Holds build and source-control facts as compile-time constants in nested static classes: one for
 * assembly attributes, and one for repository state with its own version breakdowns. Nothing here
 * is computed at run time.
 */
using System.Reflection;

namespace BaseDiffLauncher
{
    internal class BuildMetadata
    {
        public BuildMetadata()
        {
        }
        /// <summary>
        /// These are const, so other assemblies copy the values into their own code when they are
        /// compiled. Changing a value here means those callers must be rebuilt to see it.
        /// </summary>
        public static class AssemblyMetadata
        {
            public const string Company = "Contoso Ltd.";
            public const string Configuration = "Release";
            public const string Copyright = "Copyright © Contoso 2026";
            public const string AssemblyVersion = "2.0.8.78";
            public const string FileVersion = "2.0.8.78";
            public const string InformationalVersion = "2.0.8.78+master 80637c0";
            public const string ProductName = "BaseDiff";
            public const string ConsoleProductName = "BaseDiffConsole";
        }
        public static class GitMetadata
        {
            /// <summary>
            /// The dirty flag appears both as text and as a bool, so keep the two in step when
            /// editing.
            /// </summary>
            public const string IsDirtyText = "false";
            public const bool IsDirty = false;
            public const string RepositoryUrl = "https://git.contoso.example/Products/basediff/basediff.git";
            public const string Branch = "master";
            public const string ShortCommitHash = "80637c0";
            public const string CommitHash = "80637c017cd29be9d9a14b303da5f21fa547d07e";
            public const string CommitDate = "2026-08-21T12:00:32+02:00";
            public const string CommitCount = "78";
            public const string DescribeOutput = "v2.0.8-78-g80637c0";
            public const string LatestTag = "v2.0.8";

            /// <summary>
            /// Version parts are strings, so callers must parse them before comparing them as
            /// numbers.
            /// </summary>
            public static class SemanticVersion
            {
                public const string Major = "2";
                public const string Minor = "0";
                public const string Patch = "8";
            }

            public static class ReleaseTagInfo
            {
                public const string Major = "2";
                public const string Minor = "0";
                public const string BuildNumber = "86";
                public const string PreRelease = "";
                public const string BuildMetadata = "";
                public const string Kind = "Tag";
            }
        }
    }
}
