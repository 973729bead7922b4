/*
 * Sets up a communication DTM for tests with known variables, English texts and a frame that
 * records errors. The constructor writes the language and schema files, builds the business
 * object, joins it with a TestComm in the components and registers the SDK manager. It then calls
 * InitNew, Environment and InitNew with a device type document. TestBo declares ten variables,
 * pairs CHECK and RESULT for validation and builds a print menu. FileDialogUser fills in a modal
 * save dialog from a timer on the UI thread, and DataDir creates throwaway folders that hold given
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CustomSDKManagement.Management;
using FdtBase.BusinessObject;
using FdtBase.DeviceDescription;
using FdtBase.Dtm;
using FdtBase.Printing;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.DataBase;
using Jigfdt.Fdt100;
using ParameterInfo = GenericBase.BaseClasses.ParameterInfo;

namespace FdtBase.Tests
{
    /// <summary>
    /// A communication DTM on part 006's CommDTM and BaseBo, joined as DtmMain (part 002) joins
    /// them: business object on the data folder, components, the SDK manager of part 009 as
    /// resource provider; then started as a frame starts it, up to InitNew with the device type.
    /// </summary>
    internal class TestDtm : CommDTM
    {
        /// <summary>
        /// The business object handed to InitializeComponents, kept so tests can read and write its
        /// variables directly.
        /// </summary>
        public readonly TestBo Bo;

        /// <summary>
        /// dataPath goes to TestBo unchanged; device ends up as the name attribute of
        /// VersionInformation in the second InitNew document. The files are written first so they
        /// already exist when the SDK manager registered below reads them.
        /// </summary>
        public TestDtm(string dataPath, string device)
        {
            // The SDK manager reads its language files from the DTM's own data folder, the path
            // of the assembly that holds the DTM class without ".dll".
            Directory.CreateDirectory(DtmDataPath);
            // Labels live under SCOPE and ID NAME; for example, PV gives the label Pressure and
            // the tooltip Process value, and value 1 of MODE gives Fast.
            File.WriteAllText(Path.Combine(DtmDataPath, "Dianavloc.xml"), Language);
            // The description document is only an empty root element in its own namespace, and
            // both schema files are the empty AnySchema.
            File.WriteAllText(Path.Combine(DtmDataPath, "Dianav.xml"), "<dn:DIANAV xmlns:dn=\"urn:test:dianav\"/>");
            File.WriteAllText(Path.Combine(DtmDataPath, "Dianavloc_schema.xsd"), AnySchema);
            File.WriteAllText(Path.Combine(DtmDataPath, "Dianav_schema.xsd"), AnySchema);
            // TestBo must exist before InitializeComponents, which takes it together with a
            // TestComm.
            Bo = new TestBo(dataPath);
            InitializeComponents(new TestComm(), Bo);
            Components.AddComponent("SDKManager", new CustomSDKManager());
            // First an InitNew with no arguments, then Environment with the tag and the frame, and
            // only then the device type.
            InitNew();
            // Frame is set by a field initializer, so it is already non-null here although it is
            // declared below the constructor.
            Environment("Tag1", Frame);
            // device is concatenated into the attribute without escaping, so a quote or markup
            // character in it breaks the document.
            InitNew("<FDT xmlns=\"x-schema:DTMInitSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                "<fdt:DtmDeviceType><fdt:VersionInformation name=\"" + device + "\"/></fdt:DtmDeviceType></FDT>");
        }

        public readonly Frame Frame = new Frame();

        /// <summary>
        /// An XML Schema with no declarations, written to both schema file names.
        /// </summary>
        private const string AnySchema = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"/>";

        /// <summary>
        /// One English language with a GLOBAL scope and a frmExport scope that holds only
        /// FilterCsv.
        /// </summary>
        private const string Language =
            "<dn:DIANAVLOC xmlns:dn=\"urn:test:dianavloc\"><LANG ID=\"en\">" +
            "<SCOPE ID=\"GLOBAL\">" +
            "<ID NAME=\"Config\"><LABEL>Configuration</LABEL></ID>" +
            "<ID NAME=\"PV\"><LABEL>Pressure</LABEL><TOOLTIP>Process value</TOOLTIP></ID>" +
            "<ID NAME=\"MODE\"><LABEL>Mode</LABEL><ENUM ID=\"1\">Fast</ENUM></ID>" +
            "<ID NAME=\"Greeting\"><LABEL>Hello</LABEL></ID>" +
            "</SCOPE>" +
            "<SCOPE ID=\"frmExport\"><ID NAME=\"FilterCsv\"><LABEL>Comma separated</LABEL></ID></SCOPE>" +
            "</LANG></dn:DIANAVLOC>";

        /// <summary>
        /// Empty override that adds nothing of its own to DtmInfo.
        /// </summary>
        protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo) { }
        protected override bool CalculateParameters(ref ParameterInfo parameterInfo)
        {
            // Reports the device name from the device type document, read-write access, version
            // 1.0 and a fixed date, so the result does not change from run to run.
            parameterInfo.Initialize(DtmDeviceName, "Vendor", DTMACCESS.READWRITE, "1.0", new DateTime(2024, 1, 2));
            return true;
        }

        /// <summary>
        /// A new folder with the given files, e.g. ("DEVICELIST.XML", "...").
        /// </summary>
        public static string DataDir(params string[] nameAndContent)
        {
            // A random file name under the temp folder gives a new folder on each call.
            string dir = Path.Combine(Path.GetTempPath(), "FdtBaseTest" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Arguments come as name and content pairs: DataDir("A.XML", "<a/>", "B.XML", "<b/>")
            // writes two files. An odd count makes nameAndContent[i + 1] throw
            // IndexOutOfRangeException on the last name.
            for (int i = 0; i < nameAndContent.Length; i += 2)
                File.WriteAllText(Path.Combine(dir, nameAndContent[i]), nameAndContent[i + 1]);
            return dir;
        }
    }

    /// <summary>
    /// The frame side: its error messages are kept.
    /// </summary>
    internal class Frame : IFdtContainer, IDtmEvents
    {
        /// <summary>
        /// OnErrorMessage appends each text here in arrival order. Every other callback is accepted
        /// and ignored, and the lock, unlock and save requests answer true.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public string GetXmlSchemaPath() => "";
        public bool LockDataSet(string systemTag) => true;
        public bool UnlockDataSet(string systemTag) => true;
        public bool SaveRequest(string systemTag) => true;
        public void OnApplicationClosed(string invokeId) { }
        public void OnDownloadFinished(string invokeId, bool success) { }
        public void OnErrorMessage(string systemTag, string errorMessage) => Errors.Add(errorMessage);
        public void OnFunctionChanged(string systemTag) { }
        public void OnInvokedFunctionFinished(string invokeId, bool success) { }
        public void OnOnlineStateChanged(string systemTag, bool onlineState) { }
        public void OnParameterChanged(string systemTag, string parameter) { }
        public void OnPreparedToRelease(string systemTag) { }
        public void OnPreparedToReleaseCommunication(string systemTag) { }
        public void OnProgress(string systemTag, string title, short percent, bool show) { }
        public void OnScanResponse(string invokeId, string response) { }
        public void OnUploadFinished(string invokeId, bool success) { }
    }

    /// <summary>
    /// Passes false to the base constructor and answers every connect and disconnect request with
    /// false.
    /// </summary>
    internal class TestComm : CWBaseCommunicationComm
    {
        public TestComm() : base(false) { }
        public override bool ConnectRequest() => false;
        public override bool DisconnectRequest() => false;
    }

    /// <summary>
    /// A device business object as a DTM derives it from BaseBo: its variables, a print menu and
    /// the validation request and result variables.
    /// </summary>
    internal class TestBo : BaseBo
    {
        /// <summary>
        /// Ids 1 to 10 index Names directly, whose slot 0 is unused, so GetVariableName(PV) gives
        /// "PV".
        /// </summary>
        public const int PV = 1, LO = 2, HI = 3, MODE = 4, OFF = 5, SPAN = 6, TEXT = 7, HIDDEN = 8, CHECK = 9, RESULT = 10;
        private static readonly string[] Names = { "", "PV", "LO", "HI", "MODE", "OFF", "SPAN", "TEXT", "HIDDEN", "CHECK", "RESULT" };

        /// <summary>
        /// Every value the validation request variable took.
        /// </summary>
        public readonly List<string> CheckValues = new List<string>();

        public TestBo(string dataPath) : base(dataPath) { }

        /// <summary>
        /// An id outside 0 to 10 throws IndexOutOfRangeException.
        /// </summary>
        protected override string GetVariableName(int var) => Names[var];

        /// <summary>
        /// Start values include PV 5 in mbar, LO 2, HI 20, MODE 1 and TEXT "a". The fifth argument
        /// is false only for HIDDEN, the last one is false for OFF, SPAN, HIDDEN, CHECK and RESULT,
        /// and only CHECK and RESULT use PERSISTENT.NOTHING.
        /// </summary>
        protected override void OnInitializeDataset(DeviceDescriptor devdesc)
        {
            AddObjectInt(PV, 5f, "mbar", PERSISTENT.VALUE, true, null, true);
            AddObjectInt(LO, 2f, "", PERSISTENT.VALUE, true, null, true);
            AddObjectInt(HI, 20f, "", PERSISTENT.VALUE, true, null, true);
            AddObjectInt(MODE, 1, "", PERSISTENT.VALUE, true, null, true);
            AddObjectInt(OFF, 3f, "", PERSISTENT.VALUE, true, null, false);
            AddObjectInt(SPAN, 10f, "", PERSISTENT.VALUE, true, null, false);
            AddObjectInt(TEXT, "a", "", PERSISTENT.VALUE, true, null, true);
            AddObjectInt(HIDDEN, 7, "", PERSISTENT.VALUE, false, null, false);
            // The listener records each new string value of CHECK in CheckValues.
            AddObjectInt(CHECK, "", "", PERSISTENT.NOTHING, true, changed => CheckValues.Add(changed.String), false);
            AddObjectInt(RESULT, "", "", PERSISTENT.NOTHING, true, null, false);
            // Validate below depends on this pairing: requests go into CHECK and are read back
            // from RESULT.
            SetValidationVariables(CHECK, RESULT);

            // The root takes the Config language entry; besides PV and MODE its entries include
            // the non-visible HIDDEN and NOPE, which no variable carries.
            PrintRootMenu root = new PrintRootMenu(Tracer, "Config");
            AddPrintMenu(root);
            foreach (string name in new[] { "PV", "MODE", "HIDDEN", "NOPE" })
                root.AddSubNode(new PrintVariable(Tracer, name));
        }

        /// <summary>
        /// A validation request as the GUI's text box writes it; returns the result variable.
        /// </summary>
        public string Validate(string request)
        {
            // Cleared first, so afterwards CheckValues holds only what this request caused. For
            // example, Validate("SPAN=5") writes "VALIDATE:SPAN=5" into CHECK of the offline
            // dataset.
            CheckValues.Clear();
            WriteGUIValue(DATASET.OFFLINE, CHECK, "VALIDATE:" + request);
            // RESULT is read straight after the write, so the answer must already be set by the
            // time WriteGUIValue returns.
            return GetObject(DATASET.OFFLINE, RESULT).String;
        }

        /// <summary>
        /// Reads from the offline dataset only.
        /// </summary>
        public CWGenericDataType Var(int id) => GetObject(DATASET.OFFLINE, id);
    }

    /// <summary>
    /// Answers the next modal file dialog as a user would: types the file name and presses Save.
    /// </summary>
    internal static class FileDialogUser
    {
        public static void SaveAs(string file)
        {
            // A Windows Forms timer ticks through the message loop of the thread that created it,
            // here every 50 ms. It keeps running while a modal dialog pumps that loop, so SaveAs
            // must be called on the same thread before the dialog is opened.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Each tick searches every open form; a form without both a dropdown-style combo
                // box and a Save button is passed over, and the timer ticks again.
                foreach (Form form in Application.OpenForms)
                {
                    ComboBox name = null;
                    Button save = null;
                    Find(form, ref name, ref save);
                    if (name != null && save != null)
                    {
                        // Stopped before acting, so the name is typed and Save is clicked only
                        // once.
                        timer.Stop();
                        timer.Dispose();
                        name.Text = file;
                        save.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Depth-first over all descendants, and later matches overwrite earlier ones, so the last
        /// match of each kind found wins.
        /// </summary>
        private static void Find(Control parent, ref ComboBox name, ref Button save)
        {
            foreach (Control c in parent.Controls)
            {
                // The exact type check leaves out ComboBox subclasses; removing ampersands lets a
                // mnemonic caption such as "&Save" match.
                if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    name = (ComboBox)c;
                else if (c is Button && c.Text.Replace("&", "") == "Save")
                    save = (Button)c;
                // Recurses into every child, matched ones included.
                Find(c, ref name, ref save);
            }
        }
    }
}
