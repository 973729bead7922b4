using System.Xml;
using FdtBase.DeviceDescription;
using GenericBase.Tracer;

namespace CommDTM.DeviceDescription
{
    /// <summary>
    /// Implementation of a DeviceDescription for a CommDTM
    /// </summary>
    public class CommDTMDeviceDescriptor : DeviceDescriptor
    {
        /// <summary>
        /// Creates a DeviceDescription with the given tracer, xml element and data path
        /// Parses the data from the xml element
        /// </summary>
        /// <param name="tracer">The tracer</param>
        /// <param name="deviceelement">The xml element</param>
        /// <param name="datapath">The data path</param>
        public CommDTMDeviceDescriptor(CWTracer tracer, XmlElement deviceelement, string datapath) : base(tracer, deviceelement, datapath) { }
    }

    /// <summary>
    /// Definition of a DeviceDescriptorList
    /// </summary>
    public class CommDTMDeviceDescriptorList : DeviceDescriptorList
    {
        /// <summary>
        /// Creates a DeviceDescriptorList with the given tracer, datapath and optionally a filename for the xml document
        /// </summary>
        /// <param name="tracer">The tracer</param>
        /// <param name="devicelistdir">The datapath: Directory path to DeviceList.xml</param>
        /// <param name="filename">The filename of the xml document to save the serialized data into, default is 'DeviceList.xml'</param>
        public CommDTMDeviceDescriptorList(CWTracer tracer, string devicelistdir, string filename = null) : base(tracer, devicelistdir, filename) { }

        /// <summary>
        /// Creates a new generic DeviceDescriptor 
        /// </summary>
        /// <param name="element">The xml element containing the description of a device</param>
        /// <param name="devicelistdir">The directory path to the xml file with the device list (which holds the path to this file)</param>
        /// <returns>A DeviceDescriptor object</returns>
        protected override DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir)
        {
            // Factory override so that the base list builds CommDTMDeviceDescriptor entries. Each
            // element is parsed by the base constructor, using the list directory as the data
            // path.
            return new CommDTMDeviceDescriptor(Tracer, element, devicelistdir);
        }
    }
}
