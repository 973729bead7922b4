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
    public static class DtmChannelScan121Document
    {
        private static readonly string XML_VERSION = "<?xml version=\"1.0\"?>";
        private static readonly string XML_FDT_START = "<FDT xmlns=\"x-schema:FDTHARTScanIdentSchema.xml\" xmlns:hartident=\"x-schema:FDTHARTIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
        private static readonly string XML_FDT_START_EXTENDED = "<FDT xmlns=\"x-schema:FDTHART_ExtendedScanIdentSchema.xml\" xmlns:hartident=\"x-schema:FDTHART_ExtendedIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
        private static readonly string XML_FDT_END = "</FDT>";
        private static readonly string XML_SCANIDENTIFICATIONS_END = "</ScanIdentifications>";

        /// <summary>
        /// Gets a DtmChannelScan document with scan identification details as <see cref="HARTScanResponseItem"/>.
        /// </summary>
        /// <param name="scanResponse">The list of HART Short Device Frame found during scan.</param>
        /// <param name="busCategory">The bus category (HART uses a variant of IEC 61131-2 schema).</param>
        /// <param name="isFinal">true, if this is a final scan, false otherwise.</param>
        /// <returns>
        /// A DtmChannelScan document as string.
        /// </returns>
        public static string GetScanResponse(List<HARTScanResponseItem> scanResponse, string busCategory, bool isFinal)
        {
            // A null or empty category falls back to plain HART, and any spelling of the HART GUID
            // is written in the form of HartId.
            if (string.IsNullOrEmpty(busCategory) || new System.Guid(busCategory) == new System.Guid(BusCategories.HartId))
            {
                busCategory = BusCategories.HartId;
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(XML_VERSION);
            // The category was brought to the form of HartId above, so the exact comparison holds.
            sb.AppendLine(busCategory == BusCategories.HartId ? XML_FDT_START : XML_FDT_START_EXTENDED);

            string isFinalState = isFinal ? "final" : "provisional";
            sb.AppendLine("<ScanIdentifications fdt:busCategory=\"" + busCategory + "\" resultState=\"" + isFinalState + "\">");

            // An empty list yields a ScanIdentifications element with no children. A null list
            // throws.
            foreach (HARTScanResponseItem item in scanResponse)
            {
                string scanIdentification = ScanIdentification(item, busCategory);
                sb.Append(scanIdentification);
            }

            sb.AppendLine(XML_SCANIDENTIFICATIONS_END);
            sb.AppendLine(XML_FDT_END);

            return sb.ToString();
        }

        /// <summary>
        /// Gets the ScanIdentification document for given HART Short Device Frame.
        /// </summary>
        /// <param name="item">The HART Short Device Frame.</param>
        /// <param name="busCategory">The bus category (HART uses a variant of IEC 61131-2 schema).</param>
        /// <returns>The ScanIdentification document for given HART Short Device Frame.</returns>
        private static string ScanIdentification(HARTScanResponseItem item, string busCategory)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<ScanIdentification>");

            // IdAddress
            if (busCategory == BusCategories.HartId)
            {   // HART 5/6
                // The HART 5/6 layout carries only the short address.
                sb.AppendLine($"  <IdAddress hartident:shortAddress=\"{item.Address}\"/>");
            }
            else
            {   // HART 7
                // hartident:Tag is obsolete in HART 7
                sb.Append("  <IdAddress");
                sb.Append($" hartident:shortAddress=\"{item.Address}\"");
                // Tags are escaped because characters such as & or a quote would otherwise break
                // the attribute value.
                sb.Append(" hartident:shortTag=\"" + SecurityElement.Escape(item.CMD13response.Tag) + "\"");
                // Devices with major revision 6 or higher report the CMD20 long tag. Revision 5
                // and below fall back to the CMD12 message.
                sb.Append(" hartident:longTag=\"" + SecurityElement.Escape(item.CMD0response.HartProtocolMajorRevisionNumber > 5 ? item.CMD20response.LongTag : item.CMD12response.Message) + "\"");
                // Only the low six bits of the manufacturer id are kept. For example, 0xE6 (230)
                // becomes 0x26 (38).
                sb.Append($" hartident:longAddressByte1=\"{item.CMD0response.ManufacturerId & 0x3F}\"");
                sb.Append($" hartident:longAddressByte2=\"{item.CMD0response.DeviceTypeId}\"");
                // DeviceIdBytes must hold at least three entries, or indexing throws.
                sb.Append($" hartident:longAddressByte3=\"{item.CMD0response.DeviceIdBytes[0]}\"");
                sb.Append($" hartident:longAddressByte4=\"{item.CMD0response.DeviceIdBytes[1]}\"");
                sb.Append($" hartident:longAddressByte5=\"{item.CMD0response.DeviceIdBytes[2]}\"");
                sb.Append(" hartident:addressingMode=\"shortAddress\"");
                sb.AppendLine(" />");
            }

            // IdBusProtocol
            sb.AppendLine("  <IdBusProtocol hartident:busProtocol=\"" + BusCategories.Hart.First(cat => cat.Id == new System.Guid(busCategory)).Name + "\"/>");

            // IdBusProtocolVersion
            sb.AppendLine($"  <IdBusProtocolVersion hartident:universalCommandRevisionLevel = \"{item.CMD0response.HartProtocolMajorRevisionNumber}\" />");

            // HART 7
            if ((busCategory != BusCategories.HartId) && (item.CMD0response.HartProtocolMajorRevisionNumber >= 7))
            {
                // IdManufacturer
                sb.AppendLine($"  <IdManufacturer hartident:manufacturerIdentificationCode = \"{item.CMD0response.ManufacturerIdentificationCode}\" />");

                // IdTypeId
                sb.AppendLine($"  <IdTypeID hartident:deviceTypeID = \"{item.CMD0response.ExpandedDeviceType}\" />");
            }
            else
            {   // HART 5 and 6
                // IdManufacturer
                sb.AppendLine($"  <IdManufacturer hartident:manufacturerIdentificationCode = \"{item.CMD0response.ManufacturerId}\" />");

                // IdTypeId
                sb.AppendLine($"  <IdTypeID hartident:deviceTypeID = \"{item.CMD0response.DeviceTypeId}\" />");
            }

            // IdSoftwareRevision
            sb.AppendLine($"  <IdSoftwareRevision hartident:softwareRevision = \"{item.CMD0response.SoftwareRevisionLevel}\" />");

            // IdHardwareRevision
            sb.AppendLine($"  <IdHardwareRevision hartident:hardwareRevision = \"{item.CMD0response.HardwareRevisionLevel}\" />");

            // IdTag
            sb.AppendLine("  <IdTag hartident:tag = \"" + SecurityElement.Escape(item.CMD13response.Tag) + "\" />");

            // IdSerialNumber
            sb.AppendLine($"  <IdSerialNumber hartident:deviceID = \"{item.CMD0response.DeviceId}\" />");

            // DeviceCommandRevision
            sb.AppendLine($"  <DeviceCommandRevisionLevel hartident:deviceCommandRevisionLevel = \"{item.CMD0response.DeviceRevisionLevel}\" />");

            // DeviceFlag
            sb.AppendLine($"  <DeviceFlag hartident:deviceFlag = \"{item.CMD0response.Flags}\" />");

            sb.AppendLine("</ScanIdentification>");

            return sb.ToString();
        }
    }
}
