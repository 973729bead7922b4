/*
 * Renders one variable as a DocumentVariable XML element from the DTM's business object and
 * resources. The variable id is resolved to a numeric id in the node's dataset and its value
 * object is read. Only a valid value is printed, with its label, display text, description and
 * optional unit.
 */
using GenericBase.BaseClasses;
using GenericBase.DataBase;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;

namespace FdtBase.Printing
{
    /// <summary>
    /// printing of variables
    /// </summary>
    /// 
    [System.Runtime.InteropServices.ComVisible(false)]

    public class PrintVariable : PrintBase
    {
        public PrintVariable(CWTracer tracer, string variableid) : base(tracer, enumPrintNodeType.Variable, variableid)
        {
        }

        public PrintVariable(CWTracer tracer, string variableid, DATASET dataset)
            : base(tracer, enumPrintNodeType.Variable, variableid, dataset)
        {
        }

        protected override bool Dispose(bool disposing)
        {
            // Holds no resources of its own, so there is nothing to release.
            return true;
        }

        public override string GetPrintXml(CWBaseDTM dtm)
        {
            string retval = "";
            int varid = dtm.BOModule.GetIdByName(Dataset, VariableId);
            // A numeric id of 0 means the name was not found in the dataset, and an empty string
            // is returned.
            if (0 != varid)
            {
                CWGenericDataType data = dtm.BOModule.GetObject(Dataset, varid);
                // Values whose Validity flag is false are skipped the same way.
                if (data.Validity)
                {
                    string enumitem = null;
                    // Integer and byte values are first looked up as enumeration items so that a
                    // code prints as its text. A null lookup, or any other data type, prints the
                    // raw value.
                    if ((data.DataType == DATATYPES.TYPE_INT) ||
                        (data.DataType == DATATYPES.TYPE_BYTE))
                    {
                        enumitem = dtm.Resource.GetResourceEnumItem(VariableId, data.Int);
                    }
                    if (null == enumitem)
                    {
                        enumitem = data.Value.ToString();
                    }
                    retval = retval + @"<DocumentVariable fdt:name=""" +
                             BaseFunctions.XmlEscapeString(dtm.Resource.GetResourceLabel(VariableId)) +
                             @"""  fdt:display=""" + BaseFunctions.XmlEscapeString(enumitem) + @"""  fdt:descriptor=""" +
                             BaseFunctions.XmlEscapeString(dtm.Resource.GetResourceDescription(VariableId)) + @""" >";
                    // A non-empty unit is wrapped as a single enumerator entry with index 1.
                    if ((null != data.Unit) && (data.Unit.Length > 0))
                    {
                        retval = retval +
                                 @"<fdt:Unit> <fdt:EnumeratorVariable> <fdt:Variable> <fdt:EnumeratorEntry index=""1"" name=""" +
                                 BaseFunctions.XmlEscapeString(data.Unit) +
                                 @"""/></fdt:Variable> </fdt:EnumeratorVariable> </fdt:Unit>";
                    }
                    retval = retval + "</DocumentVariable>";
                }
            }
            return retval;
        }
    }
}
