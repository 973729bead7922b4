namespace CommDTM.Helpers
{
    /// <summary>
    /// Represents the information kept about a child device.
    /// </summary>
    public sealed class ChildDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChildDeviceInfo"/> class.
        /// </summary>
        public ChildDeviceInfo()
            : this(string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChildDeviceInfo"/> class as a copy of another one.
        /// </summary>
        /// <param name="info">The child device information to copy.</param>
        public ChildDeviceInfo(ChildDeviceInfo info)
            : this(info.SystemTag, info.Name, info.Address, info.Tag)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChildDeviceInfo"/> class.
        /// </summary>
        /// <param name="systenTag">The device system tag.</param>
        /// <param name="name">The device type name.</param>
        /// <param name="address">The device address.</param>
        /// <param name="tag">The device tag.</param>
        public ChildDeviceInfo(string systenTag, string name, string address, string tag)
        {
            // Values are stored as given, including null. The parameterless constructor fills all
            // four with empty strings. The copy constructor reads the source's four properties, so
            // the source must not be null.
            this.SystemTag = systenTag;
            this.Name = name;
            this.Address = address;
            this.Tag = tag;
        }

        /// <summary>
        /// Gets or sets the device system tag.
        /// </summary>
        public string SystemTag { get; set; }

        /// <summary>
        /// Gets or sets the device type name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the device address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the device tag.
        /// </summary>
        public string Tag { get; set; }
    }
}
