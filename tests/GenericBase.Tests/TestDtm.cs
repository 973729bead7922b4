/*
 * Builds a communication DTM for the GenericBase tests from a communication object and a business
 * object on two empty data sets. The communication object refuses to connect or disconnect but
 * lets a test request state changes directly. Configured drives a new instance through InitNew,
 * Environment, InitNew with a device type, and Config, in that order. Frame is the container and
 * event sink given to Environment, and it records the callbacks the tests check as strings. Tests
 * in this assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.Communication;
using GenericBase.DataBase;
using GenericBase.FdtStateMachine;
using Jigfdt.Fdt100;
using ParameterInfo = GenericBase.BaseClasses.ParameterInfo;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GenericBase.Tests
{
    /// <summary>A communication DTM built on part 001 alone, as part 002's DtmMain builds one.</summary>
    internal class TestDtm : CWCommDTM
    {
        /// <summary>
        /// Init document that names the device type Test Device; it is passed to the second
        /// InitNew.
        /// </summary>
        internal const string DeviceType =
            "<FDT xmlns=\"x-schema:DTMInitSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
            "<fdt:DtmDeviceType><fdt:VersionInformation name=\"Test Device\"/></fdt:DtmDeviceType></FDT>";

        /// <summary>
        /// The converter is handed to the communication object; when a test gives none, null is
        /// passed on.
        /// </summary>
        internal TestDtm(CWBaseXMLConverter converter = null)
        {
            Comm = new TestComm(converter);
            Bo = new TestBo();
            // Both objects are kept in properties before they are joined, so tests can reach the
            // same instances the DTM uses.
            InitializeComponents(Comm, Bo);
        }

        internal TestComm Comm { get; }
        internal TestBo Bo { get; }

        /// <summary>
        /// User information with the given level in userLevel. Configured passes planningEngineer
        /// unless a test asks for another level, so Config can be tried with different user levels.
        /// </summary>
        internal static string User(string level)
        {
            return "<FDT xmlns=\"x-schema:FDTUserInformationSchema.xml\"><FDTUserInformation userName=\"u\" userLevel=\"" +
                level + "\" administrator=\"1\" loginTime=\"2024-01-01T00:00:00\" projectName=\"p\"/></FDT>";
        }

        /// <summary>Runs a new instance up to CONFIGURED: InitNew, Environment, InitNew(deviceType), Config.</summary>
        internal static TestDtm Configured(Frame frame, string level = "planningEngineer")
        {
            var dtm = new TestDtm();
            dtm.InitNew();
            dtm.Environment("Tag1", frame);
            dtm.InitNew(DeviceType);
            dtm.Config(User(level));
            return dtm;
        }

        protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo)
        {
        }

        protected override bool CalculateParameters(ref ParameterInfo parameterInfo)
        {
            // Reports the DTM's own device name, together with a fixed vendor, read-write access,
            // version 1.0 and a fixed date.
            parameterInfo.Initialize(DtmDeviceName, "Vendor", DTMACCESS.READWRITE, "1.0", new DateTime(2024, 1, 2));
            // English (US) is the only language listed. Returning true tells the base class that
            // the calculation succeeded.
            parameterInfo.AddLanguage(LANGUAGE_ID.ENGLISH_US);
            return true;
        }
    }

    internal class TestComm : CWBaseCommunicationComm
    {
        internal TestComm(CWBaseXMLConverter converter) : base(false)
        {
            SetXMLConverter = converter;
        }

        /// <summary>
        /// Connect requests are refused by returning false.
        /// </summary>
        public override bool ConnectRequest()
        {
            return false;
        }

        /// <summary>
        /// Disconnect requests are refused the same way.
        /// </summary>
        public override bool DisconnectRequest()
        {
            return false;
        }

        /// <summary>
        /// Exposes the base class's protected state-change request, so a test can ask for a state
        /// directly and see whether it is granted.
        /// </summary>
        internal bool Request(FDT_STATE state)
        {
            return FDTStateChangeRequest(state);
        }
    }

    internal class TestBo : CWCustomBusinessObject
    {
        internal TestBo()
        {
            SetDataSet(new CWBaseDataSet(), new CWBaseDataSet());
        }
    }

    /// <summary>The frame side: records what the DTM tells it.</summary>
    internal class Frame : IFdtContainer, IDtmEvents
    {
        /// <summary>
        /// Only save requests, errors, online changes and release of communication are recorded, in
        /// the order they arrive. Errors and online changes carry their argument, for example
        /// "Online:True".
        /// </summary>
        internal readonly List<string> Calls = new List<string>();

        /// <summary>
        /// The schema path is empty, and every lock and unlock of a data set is granted.
        /// </summary>
        public string GetXmlSchemaPath() { return ""; }
        public bool LockDataSet(string systemTag) { return true; }
        public bool UnlockDataSet(string systemTag) { return true; }
        public bool SaveRequest(string systemTag) { Calls.Add("SaveRequest"); return true; }
        public void OnApplicationClosed(string invokeId) { }
        public void OnDownloadFinished(string invokeId, bool success) { }
        public void OnErrorMessage(string systemTag, string errorMessage) { Calls.Add("Error:" + errorMessage); }
        public void OnFunctionChanged(string systemTag) { }
        public void OnInvokedFunctionFinished(string invokeId, bool success) { }
        public void OnOnlineStateChanged(string systemTag, bool onlineState) { Calls.Add("Online:" + onlineState); }
        public void OnParameterChanged(string systemTag, string parameter) { }
        public void OnPreparedToRelease(string systemTag) { }
        public void OnPreparedToReleaseCommunication(string systemTag) { Calls.Add("PreparedToReleaseCommunication"); }
        public void OnProgress(string systemTag, string title, short percent, bool show) { }
        public void OnScanResponse(string invokeId, string response) { }
        public void OnUploadFinished(string invokeId, bool success) { }
    }
}
