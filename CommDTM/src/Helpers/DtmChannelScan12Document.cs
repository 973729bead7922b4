using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using CommDTM.TransactionManager.HART;
using CommDTM.TransactionManager.Infrastructure;

namespace CommDTM.Helpers
{
    /// <summary>
    /// Utility class that builds DtmChannelScan documents.
    /// </summary>
    public static class DtmChannelScan12Document
    {
        private static readonly string XML_VERSION = "<?xml version=\"1.0\"?>";
        private static readonly string XML_FDT_START = "<TopologyScan xmlns=\"x-schema:DTMTopologyScanSchema.xml\" xmlns:fdthartdevice=\"x-schema:DTMHARTDeviceSchema.xml\" xmlns:fdthart=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" >";
        private static readonly string XML_FDT_END = "</TopologyScan>";

        /// <summary>
        /// Gets a DtmChannelScan document with Topology Scan identification details as <see cref="HARTScanResponseItem"/>.
        /// </summary>
        /// <param name="scanResponse">The list of HART Short Device Frame found during scan.</param>
        /// <returns>A DtmChannelScan document as string.</returns>
        public static string GetScanResponse(List<HARTScanResponseItem> scanResponse)
        {
            var sb = new StringBuilder();

            sb.AppendLine(XML_VERSION);
            // Items are written straight under the TopologyScan root, with no wrapper element. An
            // empty list gives an empty root, and a null list throws.
            sb.AppendLine(XML_FDT_START);

            foreach (var item in scanResponse)
            {
                string topologyScan = TopologyScan(item);
                sb.Append(topologyScan);
            }

			sb.AppendLine(XML_FDT_END);

			return sb.ToString();
        }

        /// <summary>
        /// Gets the Topology Scan document for given HART Short Device Frame.
        /// </summary>
        /// <param name="item">The HART Short Device Frame.</param>
        /// <returns>The Topology Scan document for given HART Short Device Frame.</returns>
        private static string TopologyScan(HARTScanResponseItem item)
        {
			var sb = new StringBuilder();

			sb.Append(" <fdthartdevice:HARTDevice");
			// The manufacturer id is written unmasked here, unlike the long address byte in the
			// extended scan document.
			sb.Append($" fdthart:manufacturerId = \"{item.CMD0response.ManufacturerId}\"");
			sb.Append($" fdthart:shortAddress=\"{item.Address}\"");
            sb.Append($" fdthart:deviceTypeId = \"{item.CMD0response.DeviceTypeId}\"");
			// Only the tag is escaped, because the other attributes are numbers.
			sb.AppendLine(" fdt:tag = \"" + SecurityElement.Escape(item.CMD13response.Tag) + "\" />");

			return sb.ToString();
        }
    }
}
