/*
 * Drives a TestDtm through the calls a frame makes and checks which requests it grants or refuses
 * and the state it ends in. The Frame records its calls as strings such as "Online:True" or ones
 * starting with "Error:". Most tests start from TestDtm.Configured and go on with SetCommunication
 * or parameter writes. They cover state transitions, parameter writes by user role, language
 * changes, a licence without online rights and value writes through the business object.
 * NoOnlineLicense answers true to every check except the online, test, default and demo flags.
 */
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.DataBase;
using GenericBase.License;
using Xunit;

namespace GenericBase.Tests
{
    /// <summary>
    /// The FDT state machine of a DTM as a frame drives it, the communication state machine,
    /// the parameter document and the gates that refuse calls.
    /// </summary>
    public class DtmTests
    {
        [Fact]
        public void NewInstanceRunsUpToCommunicationSet()
        {
            var frame = new Frame();
            var dtm = new TestDtm();

            // InitNew with no arguments, then Environment with the tag and frame, both before the
            // device type document.
            dtm.InitNew();
            Assert.True(dtm.Environment("Tag1", frame));
            // Config is refused before the device type is known.
            Assert.False(dtm.Config(TestDtm.User("planningEngineer")));
            // After the device type, the DTM reports "Test Device" and the same Config call is now
            // accepted.
            Assert.True(dtm.InitNew(TestDtm.DeviceType));
            Assert.Equal("Test Device", dtm.DtmDeviceName);
            Assert.True(dtm.Config(TestDtm.User("planningEngineer")));
            Assert.True(dtm.SetCommunication(null));

            Assert.Equal(FDT_STATE.COMMUNICATIONSET, dtm.CurrentState);
        }

        [Fact]
        public void CommunicationStateMachineAllowsOnlyItsTransitions()
        {
            var frame = new Frame();
            var dtm = TestDtm.Configured(frame);
            // The communication state machine is exercised only after SetCommunication.
            dtm.SetCommunication(null);

            // The only path taken is GOINGONLINE, ONLINE_VALIDATING, ONLINE, GOINGOFFLINE and back
            // to COMMUNICATIONSET; each refused jump leaves the state where the next allowed
            // request can still go.
            Assert.False(dtm.Comm.Request(FDT_STATE.ONLINE));
            Assert.True(dtm.Comm.Request(FDT_STATE.GOINGONLINE));
            // Online validation is on, so ONLINE is reached only through ONLINE_VALIDATING.
            Assert.False(dtm.Comm.Request(FDT_STATE.ONLINE));
            Assert.True(dtm.Comm.Request(FDT_STATE.ONLINE_VALIDATING));
            // The frame hears "Online:True" as soon as ONLINE_VALIDATING is entered, before ONLINE
            // is reached.
            Assert.Equal(new[] { "Online:True" }, frame.Calls);
            Assert.True(dtm.Comm.Request(FDT_STATE.ONLINE));
            Assert.False(dtm.Comm.Request(FDT_STATE.COMMUNICATIONSET));
            Assert.True(dtm.Comm.Request(FDT_STATE.GOINGOFFLINE));
            Assert.True(dtm.Comm.Request(FDT_STATE.COMMUNICATIONSET));

            Assert.Equal(FDT_STATE.COMMUNICATIONSET, dtm.CurrentState);
            // Returning to COMMUNICATIONSET leaves "Online:False" as the frame's last call.
            Assert.Equal("Online:False", frame.Calls[frame.Calls.Count - 1]);
        }

        [Fact]
        public void ParametersCarryTheTagAChildsParentReads()
        {
            var frame = new Frame();
            var dtm = TestDtm.Configured(frame);
            // The document is edited as text, so the test depends on GetParameters writing
            // fdt:tag="" exactly; otherwise Replace changes nothing and the tag assertion fails.
            string document = dtm.GetParameters("FDT").Replace("fdt:tag=\"\"", "fdt:tag=\"TT-101\"");

            Assert.True(dtm.SetParameters("FDT", document));

            // Parsed from a fresh GetParameters, so the tag must have been stored and not only
            // accepted; the write leaves the data VALID_MODIFIED and TRANSIENT.
            var parameters = new XmlParameters(dtm.GetParameters("FDT"), null, "", "");
            Assert.Equal("TT-101", parameters.FDTTag);
            Assert.Equal(DATASET_STATE.VALID_MODIFIED, dtm.Parameter.DataSetState);
            Assert.Equal(STORAGE_STATE.TRANSIENT, dtm.Parameter.StorageState);
        }

        [Fact]
        public void ObserverCannotWriteParameters()
        {
            // The second argument of Configured names the user role; an observer's SetParameters
            // fails and the tag is left unchanged.
            var dtm = TestDtm.Configured(new Frame(), "observer");
            string document = dtm.GetParameters("FDT").Replace("fdt:tag=\"\"", "fdt:tag=\"TT-101\"");

            Assert.False(dtm.SetParameters("FDT", document));
            Assert.Equal("", dtm.Parameter.Tag);
        }

        [Fact]
        public void MaintenanceUserWritesParameters()
        {
            var dtm = TestDtm.Configured(new Frame(), "maintenance");
            string document = dtm.GetParameters("FDT").Replace("fdt:tag=\"\"", "fdt:tag=\"TT-101\"");

            Assert.True(dtm.SetParameters("FDT", document));
            Assert.Equal("TT-101", dtm.Parameter.Tag);
        }

        [Fact]
        public void OnlyALanguageTheParametersListIsTakenOn()
        {
            var dtm = TestDtm.Configured(new Frame());

            // 1033 is the value of LANGUAGE_ID.ENGLISH_US and is accepted; 1031 is refused, and
            // LanguageId stays 1033.
            Assert.True(dtm.SetLanguage((int)LANGUAGE_ID.ENGLISH_US));
            Assert.False(dtm.SetLanguage(1031));
            Assert.Equal(1033, dtm.LanguageId);
        }

        [Fact]
        public void OnlineIsRefusedWithoutAnOnlineLicence()
        {
            var frame = new Frame();
            var dtm = TestDtm.Configured(frame);
            // The licence is swapped after configuration, so only the step to communication is
            // affected: it fails, the state stays CONFIGURED, and the frame gets an error message.
            dtm.License = new NoOnlineLicense();

            Assert.False(dtm.SetCommunication(null));
            Assert.Equal(FDT_STATE.CONFIGURED, dtm.CurrentState);
            Assert.Contains(frame.Calls, c => c.StartsWith("Error:"));
        }

        [Fact]
        public void ValueChangeReachesItsListenersAndMarksTheDataModified()
        {
            var dtm = TestDtm.Configured(new Frame());
            int calls = 0;
            // A byte-typed variable holding 5, whose listener counts change notifications.
            var data = new CWGenericDataType("Damping", (byte)5, "s", PERSISTENT.VALUE);
            dtm.Bo.AddObject(1, data, changed => calls++);

            // The int 7 is stored as the byte 7, the listener runs once and the parameter data is
            // marked modified.
            Assert.True(dtm.Bo.WriteValue(DATASET.OFFLINE, 1, 7));
            Assert.Equal(1, calls);
            Assert.Equal((byte)7, dtm.Bo.DataSet(DATASET.OFFLINE)[1].Value);
            Assert.Equal(DATASET_STATE.VALID_MODIFIED, dtm.Parameter.DataSetState);

            // A value the type cannot hold is refused before any listener hears of it.
            Assert.Throws<System.OverflowException>(() => dtm.Bo.WriteValue(DATASET.OFFLINE, 1, 300));
            // The count is still 1 and the variable object still holds 7 after the rejected 300.
            Assert.Equal(1, calls);
            Assert.Equal((byte)7, data.Value);

            // An object under an id the datasets choose has its own online value.
            int id = dtm.Bo.AddObject(new CWGenericDataType("Filter", (byte)1, "s", PERSISTENT.VALUE), null);
            Assert.True(dtm.Bo.WriteValue(DATASET.ONLINE, id, 3));
            Assert.Equal((byte)1, dtm.Bo.DataSet(DATASET.OFFLINE)[id].Value);
        }

        /// <summary>
        /// Answers true to IsLicensed, SaveAllowed, PrintAllowed and both IsModuleLicensed
        /// overloads, and false to everything else.
        /// </summary>
        private class NoOnlineLicense : ILicense
        {
            public bool IsLicensed => true;
            public bool TestLicense => false;
            public bool DefaultLicense => false;
            public bool OnlineLicense => false;
            public bool DemoLicense => false;
            public bool SaveAllowed => true;
            public bool PrintAllowed => true;
            public bool OnlineAllowed => false;
            public bool IsModuleLicensed(string strModuleProgId, string strModuleVersion) => true;
            public bool IsModuleLicensed(enumLicenceModuleOperations enModuleOperation, string strModuleProgId, string strModuleVersion) => true;
        }
    }
}
