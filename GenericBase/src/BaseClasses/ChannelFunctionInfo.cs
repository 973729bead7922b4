/*
 * Builds the XML text of a DTM channel functions document as a tree of ChannelFunctionInfo nodes.
 * The public constructor makes the root; CreateFunctionGroup adds child groups, and
 * AddStandardFunction, AddUserFunction and AddSeparator append finished element text to the
 * receiving node's m_Functions string. GetChannelFuncInfo wraps the root's content in the FDT and
 * Functions elements and walks the children through GetChannelFuncInfoFragment, so in the output
 * each node's own functions come before its child groups whatever the call order. Values are
 * concatenated into attribute text as given, with no escaping in this class.
 */
using System;
using System.Collections;

namespace GenericBase.BaseClasses
{
    using BaseConstants = GenericBase.BaseClasses;

    public class ChannelFunctionInfo
    {
        /// <summary>
        /// Concatenated XML of the functions and separators added to this node, in call order.
        /// </summary>
        string m_Functions;

        readonly string				m_Label;
        readonly string				m_Help;
        readonly string				m_FdtName;
        readonly string				m_FdtNodeId;
        readonly APPLIDS			m_ApplId;
        readonly STATUS				m_Status;
        /// <summary>
        /// True for groups made with an application id; they render as StandardFunctions and are
        /// the only nodes that accept AddStandardFunction.
        /// </summary>
        readonly bool				m_bStandardFunction;
        /// <summary>
        /// True only for instances made with the public constructor; standard groups can be created
        /// only under such a root.
        /// </summary>
        readonly bool				m_bIsRoot;

        /// <summary>
        /// Child groups, rendered after m_Functions in insertion order.
        /// </summary>
        readonly ArrayList m_ArrayFunctions;

        #region Init

        public ChannelFunctionInfo()
        {				// Ursprung

            m_Functions = "";
            m_bStandardFunction = false;

            m_ArrayFunctions = new ArrayList();

            m_Label = "";
            m_ApplId = APPLIDS.UNDEFINED;
            m_Help = "";
            m_FdtName = "";
            m_FdtNodeId = "";
            m_Status = STATUS.NOTHING;

            m_bIsRoot = true;
        }

        /// <summary>
        /// Standard group: it has no label, and its output carries the application id and the group
        /// status.
        /// </summary>
        protected ChannelFunctionInfo(APPLIDS applId, string help, string fdtName, string fdtNodeId, STATUS iStatus)
        {	// neue StandardGruppe

            m_Functions = "";
            m_bStandardFunction = true;

            m_ArrayFunctions = new ArrayList();

            m_Label = "";
            m_ApplId = applId;
            m_Help = help;
            m_FdtName = fdtName;
            m_FdtNodeId = fdtNodeId;
            m_Status = iStatus;

            m_bIsRoot = false;
        }

        /// <summary>
        /// Ordinary group with a label; it may itself hold further groups.
        /// </summary>
        protected ChannelFunctionInfo(string label, string help, string fdtName, string fdtNodeId, STATUS iStatus)
        {					// neue normale Gruppe
            m_Functions = "";
            m_bStandardFunction = false;

            m_ArrayFunctions = new ArrayList();

            m_Label = label;
            m_ApplId = APPLIDS.UNDEFINED;
            m_Help = help;
            m_FdtName = fdtName;
            m_FdtNodeId = fdtNodeId;
            m_Status = iStatus;

            m_bIsRoot = false;
        }
        #endregion

        /// <summary>
        /// Returns the complete document text: the root's own functions, then each child's
        /// fragment, inside one Functions element labelled "Functions" with empty name and help.
        /// </summary>
        public string GetChannelFuncInfo()
        {
            string info = "<?xml version=\"1.0\"?>";
            info += "<FDT xmlns=\"x-schema:DTMChannelFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" ";
            info += "xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\">";
            info += "<Functions label=\"Functions\" fdt:name=\"\" help=\"\">";
            info += m_Functions;
            foreach (ChannelFunctionInfo cf in m_ArrayFunctions)
            {
                info += cf.GetChannelFuncInfoFragment();
            }
            info += "</Functions>";
            info += "</FDT>";

            return info;
        }

        #region Create Groups

        public ChannelFunctionInfo CreateFunctionGroup(APPLIDS applId, string help, string fdtName, string fdtNodeId, STATUS iStatus)
        {
            ChannelFunctionInfo cf = null;
            try
            {
                // On a non-root node nothing is created and null is returned, so callers must
                // check the result.
                if (m_bIsRoot)
                {
                    cf = new ChannelFunctionInfo(applId, help, fdtName, fdtNodeId, iStatus);

                    m_ArrayFunctions.Add(cf);
                }
            }
            catch { cf = null; }

            return cf;
        }

        /// <summary>
        /// Unlike the standard overload this works on any node, which is how nested groups are
        /// made; the new child is returned for adding functions, or null if creation throws.
        /// </summary>
        public ChannelFunctionInfo CreateFunctionGroup(string label, string help, string fdtName, string fdtNodeId, STATUS iStatus)
        {
            ChannelFunctionInfo cf;
            try
            {
                cf = new ChannelFunctionInfo(label, help, fdtName, fdtNodeId, iStatus);

                m_ArrayFunctions.Add(cf);
            }
            catch { cf = null; }

            return cf;
        }
        #endregion

        #region Add Standard Function
        /// <summary>
        /// Only a standard group accepts it; on other nodes false is returned and nothing changes.
        /// </summary>
        public bool AddStandardFunction(APPLIDS applId, string fdtName, string help, string functionId, STATUS iStatus)
        {
            string sFunction;
            bool bRet = false;

            if (m_bStandardFunction)
            {
                // The application element is passed as the label, so it becomes the
                // StandardFunction's content after its Status. An unlisted applId gives an empty
                // element, AddFunction then returns "" and the call returns false. FEATURE.NOTHING
                // leaves out the printable and resizable attributes.
                sFunction = AddFunction(true, GetApplicationElement(applId), fdtName, help, functionId, iStatus,
                    BaseConstants.FEATURE.NOTHING);

                if (sFunction != "")
                {
                    m_Functions += sFunction;
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Works on any node, root included; an empty label yields no element and false.
        /// </summary>
        public bool AddUserFunction(string label, string fdtName, string help, string functionId, STATUS iStatus, BaseConstants.FEATURE iFeature)
        {
            string sFunction;
            bool bRet = false;

            // User defined Functions
            sFunction = AddFunction(false, label, fdtName, help, functionId, iStatus, iFeature);

            if (sFunction != "")
            {
                m_Functions += sFunction;
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Appends an unlabelled Function with functionId -1 and separator="1"; always returns
        /// true.
        /// </summary>
        public bool AddSeparator()
        {
            string sSeparator = "<Function "
                             + "label=\"\" "
                             + "fdt:name=\"\" "
                             + "help=\"\" "
                             + "functionId=\"-1\">"
                             + "<Status enabled=\"1\" hidden=\"0\" separator=\"1\"/>"
                             + "</Function>";

            m_Functions += sSeparator;
            return true;
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Drops this node's functions and child groups; label, help and status stay as
        /// constructed.
        /// </summary>
        public void ClearAll()
        {
            m_Functions = "";
            m_ArrayFunctions.Clear();
        }
        #endregion

        /// <summary>
        /// Renders one group recursively: the opening tag by kind, then its functions, then each
        /// child's fragment, then the matching closing tag.
        /// </summary>
        protected string GetChannelFuncInfoFragment()
        {
            string strInfo;

            if (m_bStandardFunction == false)  // User defined Function
                strInfo = "<Functions label=\"" + m_Label
                                 + "\" fdt:name=\"" + m_FdtName
                                 + "\" help=\"" + m_Help + "\">";
            else
            {                               // StandardFunction Group
                // A standard group's header also carries its application id and status elements,
                // ahead of its functions.
                strInfo = "<StandardFunctions fdt:name=\"" + m_FdtName
                                           + "\" help=\"" + m_Help + "\">";
                strInfo += GetApplicationElement(m_ApplId);
                strInfo += GetStatusElement(m_Status);
            }

            strInfo += m_Functions;

            foreach (ChannelFunctionInfo cf in m_ArrayFunctions)
            {
                strInfo += cf.GetChannelFuncInfoFragment();
            }

            if (m_bStandardFunction == false)
                strInfo += "</Functions>";
            else
                strInfo += "</StandardFunctions>";

            return strInfo;
        }

        /// <summary>
        /// Returns "" for an empty label, otherwise one complete element. A user function gets a
        /// label attribute; a standard function has none and takes the label text as content after
        /// its Status.
        /// </summary>
        protected string AddFunction(bool bStandardFunction, string label, string fdtName, string help, string functionId,
                                   STATUS iStatus, BaseConstants.FEATURE iFeature)
        {
            string sFunction = "";

            if (label != "")
            {
                if (bStandardFunction)
                    sFunction = "<StandardFunction ";
                else
                {
                    sFunction = "<Function ";

                    sFunction += "label=\"" + label + "\" ";
                }

                sFunction += "fdt:name=\"" + fdtName + "\" ";
                sFunction += "help=\"" + help + "\" ";
                sFunction += "functionId=\"" + functionId + "\" ";

                // printable and resizable are written only when some feature is set; PRINTABLE
                // alone gives printable="1" resizable="1", and NOT_RESIZABLE turns resizable to
                // "0".
                if (iFeature != (BaseConstants.FEATURE.NOTHING))
                {
                    if ((iFeature & BaseConstants.FEATURE.PRINTABLE) > 0)
                        sFunction += "printable=\"1\" ";
                    else
                        sFunction += "printable=\"0\" ";

                    if ((iFeature & BaseConstants.FEATURE.NOT_RESIZABLE) > 0)
                        sFunction += "resizable=\"0\" ";
                    else
                        sFunction += "resizable=\"1\" ";
                }

                sFunction += ">";

                sFunction += GetStatusElement(iStatus);

                if (bStandardFunction)
                    sFunction += label;

                if (bStandardFunction)
                    sFunction += "</StandardFunction>";
                else
                    sFunction += "</Function>";
            }
            return sFunction;
        }



        /// <summary>
        /// Gives one self-closing element, e.g. DIAGNOSIS yields &lt;appId:ApplicationId
        /// applicationId="fdtDiagnosis"/&gt;; any value without a case, UNDEFINED included, yields
        /// "".
        /// </summary>
        private string GetApplicationElement(APPLIDS applId)
        {
            string Element = "<appId:ApplicationId" + " applicationId=\"";

            switch (applId)
            {
                case APPLIDS.ADJUSTSETVALUE:
                    Element += "fdtAdjustSetValue";
                    break;
                case APPLIDS.ASSETMANAGEMENT:
                    Element += "fdtAssetManagement";
                    break;
                case APPLIDS.CONFIGURATION:
                    Element += "fdtConfiguration";
                    break;
                case APPLIDS.DIAGNOSIS:
                    Element += "fdtDiagnosis";
                    break;
                case APPLIDS.FORCE:
                    Element += "fdtForce";
                    break;
                case APPLIDS.OBSERVE:
                    Element += "fdtObserve";
                    break;
                case APPLIDS.OFFLINECOMPARE:
                    Element += "fdtOfflineCompare";
                    break;
                case APPLIDS.OFFLINEPARAMETERIZE:
                    Element += "fdtOfflineParameterize";
                    break;
                case APPLIDS.ONLINECOMPARE:
                    Element += "fdtOnlineCompare";
                    break;
                case APPLIDS.ONLINEPARAMETERIZE:
                    Element += "fdtOnlineParameterize";
                    break;

                default:
                    Element = "";
                    break;
            }
            // Only a matched case gets the closing quote and slash, so an unmatched value stays
            // "".
            if (Element != "")
                Element += "\"/>";

            return Element;
        }


        /// <summary>
        /// Builds a Status element from the flags; separator is always "0" here, and only
        /// AddSeparator writes "1".
        /// </summary>
        private string GetStatusElement(STATUS iStatus)
        {
            string Element = "<Status ";


            // Either ENABLED or READONLY counts as enabled, so READONLY | HIDDEN gives enabled="1"
            // hidden="1".
            if ((iStatus & (STATUS.ENABLED | STATUS.READONLY)) > 0)
                Element += "enabled=\"1\" ";
            else
                Element += "enabled=\"0\" ";

            if ((iStatus & STATUS.HIDDEN) > 0)
                Element += "hidden=\"1\" ";
            else
                Element += "hidden=\"0\" ";

            Element += "separator=\"0\" ";
            Element += "/>";

            return Element;
        }


    }
}
