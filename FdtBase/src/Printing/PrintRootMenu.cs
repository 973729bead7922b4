/*
 * Builds the top of a DTM documentation XML string. It writes the FDT root element titled with the
 * device name, a version information element, and a DocumentVariables element named by the
 * resource label of the root's variable id. Each sub node's own XML is appended inside that
 * element in list order, and then both elements are closed.
 */
using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;

namespace FdtBase.Printing
{
    /// <summary>
    /// The Root Node is a special subnode in the PrintNodeTree
    /// It contains also the xml header and DocumentVariables portion of the resulting xml string
    /// a Document Variable can have subnodes
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]

    public class PrintRootMenu : PrintMenu
    {
        public PrintRootMenu(CWTracer tracer, string variableid) : base(tracer, enumPrintNodeType.RootMenu, variableid)
        {
        }

        protected override bool Dispose(bool disposing)
        {
            // Holds no resources of its own, so there is nothing to release.
            return true;
        }

        public override string GetPrintXml(CWBaseDTM dtm)
        {
            // Every value inserted into an attribute is XML-escaped first.
            string retval =
                @"<?xml version=""1.0""?><FDT xmlns=""x-schema:DTMDocumentationSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"" xmlns:dtmi=""x-schema:DTMInformationSchema.xml"" title=""" +
                BaseFunctions.XmlEscapeString(dtm.DtmDeviceName) + @""">";
            retval = retval + @"<fdt:VersionInformation name=""" + BaseFunctions.XmlEscapeString(dtm.DtmDeviceName) +
                     @""" ";
            // Without parameters, only the name attribute is written. The date uses the yyyy-MM-dd
            // form.
            if (dtm.Parameter != null)
            {
                retval = retval + @"vendor=""" + BaseFunctions.XmlEscapeString(dtm.Parameter.Vendor) + @""" ";
                retval = retval + @"version=""" + BaseFunctions.XmlEscapeString(dtm.Parameter.Version) + @""" ";
                retval = retval + @"date=""" + BaseFunctions.XmlEscapeString(dtm.Parameter.Date.ToString("yyyy-MM-dd")) +
                         @""" ";
                retval = retval + @"descriptor=""" + BaseFunctions.XmlEscapeString(dtm.Parameter.Description) + @""" ";
            }
            retval = retval + "/>";

            retval = retval + @"<DocumentVariables fdt:name=""" +
                     BaseFunctions.XmlEscapeString(dtm.Resource.GetResourceLabel(VariableId)) + @""">";
            // Each sub node returns its own fragment. A PrintVariable with an unknown or invalid
            // variable returns an empty string, so it adds nothing to the output.
            for (int i = 0; i < SubNodes.Count; i++)
            {
                PrintBase node = SubNodes[i] as PrintBase;
                retval = retval + node.GetPrintXml(dtm);
            }
            retval = retval + "</DocumentVariables>";
            retval = retval + "</FDT>";

            return retval;
        }
    }
}
