namespace App.AiChatClients
{
    /// <summary>Version and release metadata information.</summary>
    internal class AssemblyBuildInfo
    {
        /// <summary>Product and version information.</summary>
        public static class ProductInfo
        {
            /// <summary>Gets the company name.</summary>
            public const string Company = "Example Software s.r.o.";

            /// <summary>Gets the build configuration name.</summary>
            public const string Configuration = "Release";

            /// <summary>Gets the copyright notice.</summary>
            public const string Copyright = "Copyright © Example Software 2026";

            /// <summary>Gets the file version string.</summary>
            public const string FileVersion = "2.0.8.78";

            /// <summary>Gets the product version string.</summary>
            public const string ProductVersion = "2.0.8.78";

            /// <summary>Gets the informational version string.</summary>
            public const string InformationalVersion = "2.0.8.78+master 80637c0";

            /// <summary>Gets the product name.</summary>
            public const string ProductName = "BaseDiff";

            /// <summary>Gets the current project name.</summary>
            public const string ProgramIdentifier = "VELTETOR.BaseDiff.ScriptGenerator";
        }

        /// <summary>Source control metadata information.</summary>
        public static class SourceControl
        {
            /// <summary>Indicates if the working copy is dirty, as text.</summary>
            public const string IsDirtyText = "false";

            /// <summary>Indicates if the working copy is dirty.</summary>
            public const bool IsDirty = false;

            /// <summary>Origin url.</summary>
            public const string RepositoryUrl = "https://git.example/Products/basediff/basediff.git";

            /// <summary>Git branch name.</summary>
            public const string Branch = "master";

            /// <summary>Git commit hash.</summary>
            public const string ShortCommitHash = "80637c0";

            /// <summary>Full git commit hash.</summary>
            public const string CommitHash = "80637c017cd29be9d9a14b303da5f21fa547d07e";

            /// <summary>Git commit date.</summary>
            public const string CommitDate = "2026-08-21T12:00:32+02:00";

            /// <summary>Git commits count.</summary>
            public const string CommitCount = "78";

            /// <summary>Version.</summary>
            public const string Description = "v2.0.8-78-g80637c0";

            /// <summary>Short Version.</summary>
            public const string LatestTag = "v2.0.8";

            /// <summary>Version numbers of the latest tag.</summary>
            public static class TagVersion
            {
                /// <summary>Major release version.</summary>
                public const string Major = "2";

                /// <summary>Minor release version.</summary>
                public const string Minor = "0";

                /// <summary>Patch release version.</summary>
                public const string Patch = "8";
            }

            /// <summary>Details of the git describe output.</summary>
            public static class DescribeDetails
            {
                /// <summary>Major release version.</summary>
                public const string Major = "2";

                /// <summary>Minor release version.</summary>
                public const string Minor = "0";

                /// <summary>Commits since the tag.</summary>
                public const string CommitsSinceTag = "86";

                /// <summary>Pre-release marker.</summary>
                public const string Prerelease = "";

                /// <summary>Build metadata.</summary>
                public const string BuildMetadata = "";

                /// <summary>Kind of the described reference.</summary>
                public const string RefKind = "Tag";
            }
        }
    }
}
