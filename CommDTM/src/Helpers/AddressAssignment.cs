using System;

namespace CommDTM.Helpers
{
    /// <summary>
    /// Address Assignment details.
    /// </summary>
    public class AddressAssignment
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the vendor ID.
        /// </summary>
        public ushort Vendor { get; set; }

        /// <summary>
        /// Gets or sets the device tag.
        /// </summary>
        public string DeviceTag { get; set; }

        /// <summary>
        /// Gets or sets the device address.
        /// </summary>
        public byte DeviceAddress { get; set; }

        /// <summary>
        /// Gets or sets the device long address.
        /// </summary>
        public byte[] DeviceLongAddress { get; set; }

        /// <summary>
        /// Gets or sets the device new address.
        /// </summary>
        public byte? DeviceNewAddress { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressAssignment"/> class.
        /// </summary>
        public AddressAssignment()
        {
            // Each new instance gets a fresh random Id. DeviceAddress keeps its default of 0 and
            // DeviceTag is empty, not null.
            this.Id = Guid.NewGuid().ToString();
            this.Vendor = 0;
            this.DeviceTag = string.Empty;
            this.DeviceLongAddress = null;
            this.DeviceNewAddress = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressAssignment"/> class.
        /// </summary>
        /// <param name="assign">The address assignment.</param>
        public AddressAssignment(AddressAssignment assign)
        {
            this.Id = assign.Id;
            this.Vendor = assign.Vendor;
            this.DeviceTag = assign.DeviceTag;
            this.DeviceAddress = assign.DeviceAddress;
            this.DeviceNewAddress = assign.DeviceNewAddress;
            // The long address array is shared rather than copied, so changing its bytes through
            // one instance shows in the other.
            this.DeviceLongAddress = assign.DeviceLongAddress;
        }

        /// <summary>
        /// Deserializes an address assignment object from string.
        /// </summary>
        /// <param name="value">The value to de-serialize.</param>
        /// <returns>The address assignment or null if it could not be read.</returns>
        public static AddressAssignment Deserialize(object value)
        {
            try
            {
                // A value that is not a string is passed on as null. Any exception while
                // deserializing is swallowed, and null is returned.
                return DtmSerialization.Deserialize<AddressAssignment>(value as string);
            }
            catch
            {
                return null;
            }
        }
    }
}
