using System;

namespace CommDTM.Helpers
{
    /// <summary>
    /// Helper class to process device objects with version control.
    /// </summary>
    public sealed class VersionContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionContainer"/> class.
        /// </summary>
        public VersionContainer()
        {
            // A new container starts at version 1 with an empty object string rather than null.
            this.Version = 1;
            this.Obj = string.Empty;
        }

        /// <summary>
        /// Gets or sets the version tag managed by this container.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the object managed by this container.
        /// </summary>
        public string Obj { get; set; }
    }
}
