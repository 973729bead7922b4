using System;

namespace CommDTM.Helpers
{
    /// <summary>
    /// HART bus categories.
    /// </summary>
    public static class BusCategories
    {
        /// <summary>
        /// The relative subfolder where schemas are stored in installation media.
        /// </summary>
        public const string SchemaPathSubFolder = "Schemas";

        /// <summary>
        /// The HART bus protocol category unique identifier as string (upper case).
        /// </summary>
        public const string HartId = "036D1498-387B-11D4-86E1-00E0987270B9";

        /// <summary>
        /// The HART bus protocol category name.
        /// </summary>
        public const string HartName = "HART";

        /// <summary>
        /// The HART bus protocol category display name.
        /// </summary>
        public const string HartDisplayName = "HART";

        /// <summary>
        /// The HART FSK bus protocol category unique identifier as string (upper case).
        /// </summary>
        public const string HartFskId = "98503B8F-0FFB-4EB7-BB67-F4D6BD16DB8D";

        /// <summary>
        /// The HART FSK bus protocol category name.
        /// </summary>
        public const string HartFskName = "HART_FSK";

        /// <summary>
        /// The HART FSK bus protocol category display name.
        /// </summary>
        public const string HartFskDisplayName = "HART FSK";

        /// <summary>
        /// Initializes static members of the <see cref="BusCategories"/> class.
        /// </summary>
        static BusCategories()
        {
            // Both entries are built once, on first use of the class. DtmChannelScan121Document
            // looks up its bus category here by Id, so every category it is given must be in this
            // list.
            Hart = new HashList<string, BusCategory>("Name");
            // BusCategory validates its arguments. A throw during static construction would
            // surface as TypeInitializationException on every later use of BusCategories.
            Hart.Add(new BusCategory(new Guid(HartId), HartName, HartDisplayName));
            Hart.Add(new BusCategory(new Guid(HartFskId), HartFskName, HartFskDisplayName));
        }

        /// <summary>
        /// Gets the HART bus protocol categories.
        /// </summary>
        public static HashList<string, BusCategory> Hart { get; }
    }

    /// <summary>
    /// Represents an IEC610131-2 bus protocol category.
    /// </summary>
    public class BusCategory
    {
        /// <summary>
        /// Gets the business category unique identifier.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets the business category name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the business display name.
        /// </summary>
        public string DispayName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusCategory"/> class.
        /// </summary>
        /// <param name="id">The unique bus identifier.</param>
        /// <param name="name">The business category name.</param>
        /// <param name="displayName">The business category display name.</param>
        /// <exception cref="ArgumentException"><paramref name="id"/> cannot be Guid.Empty - or - <paramref name="name"/> cannot be null, empty, or whitespace - or - <paramref name="displayName"/> cannot be null, empty, or whitespace.</exception>
        public BusCategory(Guid id, string name, string displayName)
        {
            // Guid.Empty is rejected, so every category has a real identifier to match against.
            if (id == Guid.Empty)
            {
                throw new ArgumentException("Id cannot be Guid.Empty", nameof(id));
            }

            // Whitespace-only text counts as empty. For example, "  " fails just like "".
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                throw new ArgumentException("Name cannot be null, empty, or whitespace", nameof(name));
            }

            if (string.IsNullOrEmpty(displayName) || displayName.Trim().Length == 0)
            {
                throw new ArgumentException("DisplayName cannot be null, empty, or whitespace", nameof(displayName));
            }

            // All three values are fixed after construction because the properties have no
            // setters.
            this.Id = id;
            this.Name = name;
            this.DispayName = displayName;
        }
    }
}
