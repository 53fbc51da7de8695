/// <summary>
/// Compile-time build metadata: the source-control state of the build (branch, commit, commit
/// count, describe tag), its version split into base and semantic parts, and assembly info strings,
/// grouped in nested static classes such as Git.SemVer and Info. Being const, each value is copied
/// into any code that reads it, so such code must be rebuilt to see a change.
/// </summary>
internal class ThisAssembly {
    public static class Git {
        public const string IsDirtyString = "false";
        public const bool IsDirty = false;
        public const string RepositoryUrl = "https://git.vendor.example/Products/app/app.git";
        public const string Branch = "master";
        public const string Commit = "80637c0";
        public const string Sha = "80637c017cd29be9d9a14b303da5f21fa547d07e";
        public const string CommitDate = "2026-08-21T12:00:32+02:00";
        public const string Commits = "78";
        /// <summary>
        /// Follows the git describe layout of BaseTag, Commits and Commit: v2.0.8 plus 78 commits
        /// plus g80637c0.
        /// </summary>
        public const string Tag = "v2.0.8-78-g80637c0";
        public const string BaseTag = "v2.0.8";

        public static class BaseVersion {
            public const string Major = "2";
            public const string Minor = "0";
            public const string Patch = "8";
        }

        public static class SemVer {
            public const string Major = "2";
            public const string Minor = "0";
            public const string Patch = "86";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }

    public static class Info {
        public const string Company = "VELTETOR SOLUTIONS s.r.o.";
        public const string Configuration = "Release";
        public const string Copyright = "Copyright © VELTETOR SOLUTIONS 2026";
        /// <summary>
        /// The three BaseVersion parts with Commits appended as the fourth part: 2.0.8 and 78 give
        /// 2.0.8.78.
        /// </summary>
        public const string FileVersion = "2.0.8.78";
        public const string Version = "2.0.8.78";
        public const string InformationalVersion = "2.0.8.78+master 80637c0";
        public const string Product = "BaseDiff";
        public const string Title = "BaseDiffConsole";
    }
}
