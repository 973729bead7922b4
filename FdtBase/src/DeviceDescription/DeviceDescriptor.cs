/*
 * Holds the display and file properties of one device type, read from attributes of a device XML
 * element or passed in directly. Non-empty picture, icon, default-values, range-values and help
 * file names are combined with the data path into full paths, while absent or empty ones stay
 * empty strings. Properties are set only in constructors.
 */
using System.IO;
using System.Xml;
using FdtBase.General;
using GenericBase.Tracer;
using System.Runtime.InteropServices;
using GenericBase.BaseClasses;

namespace FdtBase.DeviceDescription
{
    [ComVisible(false)]
    public class DeviceDescriptor : BaseClass
    {
        // Device Properties

        public string DeviceName { get; } = "";
        public string DevicePartnumber { get; } = "";
        public string DevicePicture { get; } = "";
        public string DeviceIcon { get; } = "";
        public enumFDTClassificationId ClassificationId { get; }
        public string DefFilename { get; } = "";
        public string RangeFilename { get; } = "";
        public string HelpFilename { get; } = "";

        /// <summary>
        /// Every attribute is optional; a missing one leaves its property as an empty string, and
        /// ClassificationId at the enum default. Example: DevicePicture="pic.bmp" with datapath
        /// "data" gives "data\pic.bmp" on Windows.
        /// </summary>
        public DeviceDescriptor(CWTracer tracer, XmlElement deviceelement, string datapath)
            : base(tracer)
        {
            if (deviceelement.HasAttribute("Name"))
            {
                this.DeviceName = deviceelement.GetAttribute("Name");
            }
            if (deviceelement.HasAttribute("DevicePartnumber"))
            {
                this.DevicePartnumber = deviceelement.GetAttribute("DevicePartnumber");
            }
            if (deviceelement.HasAttribute("DevicePicture"))
            {
                this.DevicePicture = deviceelement.GetAttribute("DevicePicture");
                if (this.DevicePicture != "")
                {
                    this.DevicePicture = System.IO.Path.Combine(datapath, this.DevicePicture);
                }
            }
            if (deviceelement.HasAttribute("DeviceIcon"))
            {
                this.DeviceIcon = deviceelement.GetAttribute("DeviceIcon");
                if (this.DeviceIcon != "")
                {
                    this.DeviceIcon = System.IO.Path.Combine(datapath, this.DeviceIcon);
                }
            }
            if (deviceelement.HasAttribute("DefValues"))
            {
                this.DefFilename = deviceelement.GetAttribute("DefValues");
                if (this.DefFilename != "")
                {
                    this.DefFilename = Path.Combine(datapath, this.DefFilename);
                }
            }
            if (deviceelement.HasAttribute("RangeValues"))
            {
                this.RangeFilename = deviceelement.GetAttribute("RangeValues");
                if (this.RangeFilename != "")
                {
                    this.RangeFilename = Path.Combine(datapath, this.RangeFilename);
                }
            }
            if (deviceelement.HasAttribute("ClassificationId"))
            {
                // Parsing is left to ToolFunctions.ParseEnum, so the attribute text must be
                // something that method accepts.
                this.ClassificationId = ToolFunctions.ParseEnum<enumFDTClassificationId>(deviceelement.GetAttribute("ClassificationId"));
            }
            if (deviceelement.HasAttribute("HelpFile"))
            {
                this.HelpFilename = deviceelement.GetAttribute("HelpFile");
                if (this.HelpFilename != "")
                {
                    this.HelpFilename = System.IO.Path.Combine(datapath, this.HelpFilename);
                }
            }
        }
        // internal constructor for grouping purposes
        internal DeviceDescriptor(CWTracer tracer, string devicename)
            : base(tracer)
        {
            // Only the name is set; every other property keeps its empty or default value.
            this.DeviceName = devicename;
        }
        /// <summary>
        /// Unlike the XML constructor, this leaves HelpFilename and ClassificationId at their
        /// defaults. Empty file names stay empty, and the others are combined with datapath.
        /// </summary>
        public DeviceDescriptor(CWTracer tracer,
                                string datapath,
                                string devicename, 
                                string devicepicturefile,
                                string deviceiconfile,
                                string rangefile,
                                string defvaluesfile)
            : base(tracer)
        {
            this.DeviceName = devicename;
            this.DevicePicture = devicepicturefile;
            if (this.DevicePicture != "")
            {
                this.DevicePicture = System.IO.Path.Combine(datapath, this.DevicePicture);
            }
            this.DeviceIcon = deviceiconfile;
            if (this.DeviceIcon != "")
            {
                this.DeviceIcon = System.IO.Path.Combine(datapath, this.DeviceIcon);
            }
            this.DefFilename = defvaluesfile;
            if (this.DefFilename != "")
            {
                this.DefFilename = System.IO.Path.Combine(datapath, this.DefFilename);
            }
            this.RangeFilename = rangefile;
            if (this.RangeFilename != "")
            {
                this.RangeFilename = System.IO.Path.Combine(datapath, this.RangeFilename);
            }
        }
        /// <summary>
        /// Holds no resources of its own, so disposal just reports success.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            return true;
        }
    }
}
