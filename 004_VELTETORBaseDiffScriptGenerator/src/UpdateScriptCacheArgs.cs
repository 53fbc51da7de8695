using System;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator
{
    /// <summary>
    /// Event arguments for update script cache.
    /// </summary>
    public class UpdateScriptCacheArgs : EventArgs
    {
        /// <summary>
        /// Both fields are readonly and set only in the constructor, so one instance carries the
        /// same script type and object name to every listener of the change notice.
        /// </summary>
        private readonly UpdateScriptType _updateScriptType;
        private readonly string _objectFullName;

        /// <summary>
        /// Gets the update script type.
        /// </summary>
        public UpdateScriptType UpdateScriptType => _updateScriptType;

        /// <summary>
        /// Gets the object full name.
        /// </summary>
        public string ObjectFullName => _objectFullName;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateScriptCacheArgs"/> class.
        /// </summary>
        /// <param name="updateScriptType">The update script type.</param>
        /// <param name="objectFullName">The object full name.</param>
        public UpdateScriptCacheArgs(UpdateScriptType updateScriptType, string objectFullName)
        {
            _updateScriptType = updateScriptType;
            // The name is stored as given; an empty or null name is not rejected here.
            _objectFullName = objectFullName;
        }
    }
}
