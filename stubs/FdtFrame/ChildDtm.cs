// Stand-ins for what the frame holds besides the DTM: a HART device DTM below the DTM's channel, which has only its
// FDT parameter document (tag, bus address, device type, bus category), and the frame's project storage for the
// DTM's persistent data, a property bag kept in one file.
using System.IO;
using System.Security;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

namespace FdtFrame
{
    internal sealed class ChildDtm : IDtm, IDtmParameter
    {
        private const string Parameters = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">"
            + "<DtmDevice fdt:tag=\"{0}\"><BusInformation><SlaveAddress slaveAddress=\"{1}\"/></BusInformation></DtmDevice>"
            + "<fdt:DtmDeviceType><fdt:VersionInformation name=\"HART device (stand-in)\"/><fdt:BusCategories>"
            + "<fdt:BusCategory busCategory=\"" + Frame.HartProtocolId + "\"><fdt:CommunicationTypeEntry communicationType=\"required\"/></fdt:BusCategory>"
            + "</fdt:BusCategories></fdt:DtmDeviceType></FDT>";

        private readonly Frame frame;
        private readonly string tag;
        private string parameters;

        internal ChildDtm(Frame frame, string tag, string address)
        {
            this.frame = frame;
            this.tag = tag;
            parameters = string.Format(Parameters, SecurityElement.Escape(tag), SecurityElement.Escape(address));
        }

        public string GetParameters(string parameterPath)
        {
            frame.Print(tag + ".GetParameters", parameterPath);
            return parameters;
        }

        public bool SetParameters(string parameterPath, string FdtXmlDocument)
        {
            frame.Print(tag + ".SetParameters", parameterPath, FdtXmlDocument);
            parameters = FdtXmlDocument;
            return true;
        }

        public bool Config(string userInfo) => false;
        public bool Environment(string systemTag, IFdtContainer container) => false;
        public string GetFunctions(string operationState) => "";
        public bool InitNew(string deviceType) => false;
        public bool InvokeFunctionRequest(string invokeId, string functionCall) => false;
        public bool PrepareToDelete() => false;
        public bool PrepareToRelease() => false;
        public bool PrepareToReleaseCommunication() => false;
        public bool PrivateDialogEnabled(bool enabled) => false;
        public bool ReleaseCommunication() => false;
        public bool SetCommunication(IFdtCommunication communication) => false;
        public bool SetLanguage(int languageId) => false;
    }

    internal sealed class FileBag : UCOMIPropertyBag
    {
        private readonly Frame frame;
        private readonly string file;

        internal FileBag(Frame frame, string file)
        {
            this.frame = frame;
            this.file = file;
        }

        /// <summary>
        /// The property name is ignored, so every name reads and writes the same whole file, unlike
        /// a COM property bag, which keeps one value per name.
        /// </summary>
        public void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog)
        {
            frame.Print("PropertyBag.Read", pszPropName);
            pVar = File.ReadAllBytes(file);
        }

        public void Write(string pszPropName, ref object pVar)
        {
            frame.Print("PropertyBag.Write", pszPropName, ((byte[])pVar).Length + " bytes");
            File.WriteAllBytes(file, (byte[])pVar);
        }
    }
}
