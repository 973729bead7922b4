/*
 * Tests of the DTM's FDT interfaces that need no device: registration, information, parameters,
 * functions, documentation, help, private dialogs, persistence and communication setup. All but
 * the registration test go through Run, which starts a frame on its own STA thread, starts the DTM
 * in it, optionally from a saved bag, and stops both afterwards. Calls into the DTM go through
 * frame.Ui, so they execute on that thread. Answers are XML read with XPath on local names, with
 * the fdt prefix bound for FDT data-type attributes. Parameter reads one variable from
 * GetParameters.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CommDTM.UI.Container;
using FdtBase.BusinessObject;
using FdtFrame;
using GenericBase.BaseClasses;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using Microsoft.Win32;
using Xunit;

namespace CommDTM.Jobs.Tests
{
    /// <summary>
    /// The DTM's jobs without the bus, each run on DtmMain as the frame stand-in creates and starts it.
    /// </summary>
    public class FrameJobTests
    {
        /// <summary>
        /// The serial device map that the port check consults. A test plugs a port by adding a
        /// value under this key.
        /// </summary>
        private const string DeviceMap = @"HARDWARE\DEVICEMAP\SERIALCOMM";
        /// <summary>
        /// Data files sit in a CommDTM folder beside the assembly that holds DtmMain; the schema
        /// paths and the icon path are expected under it.
        /// </summary>
        private static readonly string DataPath = Path.Combine(Path.GetDirectoryName(typeof(DtmMain).Assembly.Location), "CommDTM");

        [Fact]
        public void RegisterWritesTheFdtCategoryOfDtmMainAndTheControlKeys()
        {
            // What regasm writes before it calls the class's registration function.
            Registry.ClassesRoot.CreateSubKey("Component Categories").Close();
            // Each key is created and closed at once. Only its existence matters, so the
            // registration functions can write beneath it.
            Registry.ClassesRoot.CreateSubKey(@"CLSID\{DCF7B102-9155-41B6-9D4B-AAFEA71F06D4}\Implemented Categories").Close();
            Registry.ClassesRoot.CreateSubKey(@"CLSID\{3E283BC9-CA49-4BAE-9E2C-27DCD290B40D}").Close();
            // RegisterClass is static, so it is invoked by reflection with a null target and one
            // empty-string argument.
            typeof(DtmMain).GetMethod("RegisterClass").Invoke(null, new object[] { "" });
            try
            {
                // ComRegister is static and non-public, hence these binding flags; it gets the
                // control's type. A TargetInvocationException that wraps NotImplementedException
                // is tolerated below, and any other exception fails the test.
                typeof(ctrlConfiguration).GetMethod("ComRegister", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { typeof(ctrlConfiguration) });
            }
            catch (TargetInvocationException e) when (e.InnerException is NotImplementedException)
            {
                // Mono has no Marshal.GetTypeLibGuidForAssembly: the TypeLib and Version keys after it are not written.
            }
            // Checks four things. DtmMain's class lists the FDT category under Implemented
            // Categories. The category itself is registered with its description. The control's
            // class has both Control and MiscStatus keys.
            using (var dtm = Registry.ClassesRoot.OpenSubKey(@"CLSID\{DCF7B102-9155-41B6-9D4B-AAFEA71F06D4}\Implemented Categories\{036D1490-387B-11D4-86E1-00E0987270B9}"))
            using (var category = Registry.ClassesRoot.OpenSubKey(@"Component Categories\{036D1490-387B-11D4-86E1-00E0987270B9}"))
            using (var control = Registry.ClassesRoot.OpenSubKey(@"CLSID\{3E283BC9-CA49-4BAE-9E2C-27DCD290B40D}\Control"))
            using (var misc = Registry.ClassesRoot.OpenSubKey(@"CLSID\{3E283BC9-CA49-4BAE-9E2C-27DCD290B40D}\MiscStatus"))
            {
                Assert.NotNull(dtm);
                Assert.Equal("FDT DTM", category.GetValue(""));
                Assert.NotNull(control);
                Assert.Equal("131457", misc.GetValue(""));
            }
        }

        [Fact]
        public void InformationListsTheDeviceTypesOfTheDeviceListWithHartCategoriesLanguagesSchemaPathsAndIcon()
        {
            Run(frame =>
            {
                // GetInformation runs on the frame's thread. Its answer is parsed once and queried
                // several times.
                var info = Xml(frame.Ui(() => ((IDtmInformation)frame.Dtm).GetInformation()));
                // The expected device types are exactly the names in the business object's device
                // descriptor list, in that order.
                var devices = ((BaseBo)((DtmMain)frame.Dtm).BOModule).DeviceDescriptorList.GetDeviceNameList();
                Assert.Equal(devices, Values(info, "//*[local-name()='DtmDeviceType']/*[local-name()='VersionInformation']/@name"));
                // Two HART bus categories. Each one must appear both as a BusCategory and as a
                // folder name under Schemas.
                var hart = new[] { "036d1498-387b-11d4-86e1-00e0987270b9", "98503b8f-0ffb-4eb7-bb67-f4d6bd16db8d" };
                Assert.Equal(hart, Values(info, "//*[local-name()='BusCategory']/@busCategory"));
                // The expected paths are built with Path.Combine, so they use the host's
                // separator.
                Assert.Equal(hart.Select(id => Path.Combine(Path.Combine(DataPath, "Schemas"), id)), Values(info, "//*[local-name()='DtmSchemaPath']/@fdt:path"));
                // Only English US, LCID 1033, is advertised.
                Assert.Equal(new[] { "1033" }, Values(info, "//*[local-name()='LanguageId']/@languageId"));
                Assert.Equal(new[] { Path.Combine(DataPath, "CommDTM.ico") }, Values(info, "//*[local-name()='DtmDeviceType']/*[local-name()='DeviceIcon']/@path"));
            });
        }

        [Fact]
        public void ParametersAreThoseOfTheInitialisedDtm()
        {
            Run(frame =>
            {
                // The defaults of a new DTM: interface 0, five preambles and three retries.
                Assert.Equal("HART Communication DTM", Parameter(frame, "VarDtmName"));
                Assert.Equal("0", Parameter(frame, "VarCommunicationInterface"));
                Assert.Equal("5", Parameter(frame, "VarPreambleCount"));
                Assert.Equal("3", Parameter(frame, "VarRetries"));
                // SetCommunication of the start-up has set the connected flag.
                Assert.Equal("1", Parameter(frame, "VarConnected"));
            });
        }

        [Fact]
        public void FunctionsFollowTheStatusRulesAndTheirControlsAreHandedOut()
        {
            Run(frame =>
            {
                // Functions come back in this order, which is not numeric.
                var functions = Xml(frame.Ui(() => frame.Dtm.GetFunctions("")));
                Assert.Equal(new[] { "100", "200", "210", "400", "300", "190" }, Values(functions, "//@functionId"));
                // Only 210 is disabled while its window is closed; 190 is there because the device list names a help file.
                Assert.Equal(new[] { "1", "1", "0", "1", "1", "1" }, Values(functions, "//*[local-name()='Status']/@enabled"));
                // Each entry holds a function id and the suffix of its control's ProgID, and
                // FindProgId must resolve every ProgID. Functions 210 and 190 are not checked
                // here.
                foreach (var function in new[] { "100 ConfigCtrl", "200 AdrAssignCtrl", "400 CommLogControl", "300 AboutControl" })
                {
                    var id = function.Split(' ');
                    var progId = frame.Ui(() => ((IDtmActiveXInformation)frame.Dtm).GetActiveXProgId(Frame.FunctionCall(id[0])));
                    Assert.Equal("LORVINOR.HART.CommDTM." + id[1], progId);
                    Assert.NotNull(Program.FindProgId(progId));
                }
            });
        }

        [Fact]
        public void DocumentationIsThePrintMenuOfTheThirteenConfigurationVariables()
        {
            Run(frame =>
            {
                var doc = Xml(frame.Ui(() => ((IDtmDocumentation)frame.Dtm).GetDocumentation(Frame.FunctionCall("100"))));
                // Thirteen DocumentVariable entries, one per configuration variable of function
                // 100.
                Assert.Equal(13, doc.SelectNodes("//*[local-name()='DocumentVariable']").Count);
                // The serial interface is shown as COM plus the stored number; a stored 1 would
                // read COM1.
                Assert.Equal(new[] { "COM" + Parameter(frame, "VarSerialInterface") }, Values(doc, "//*[local-name()='DocumentVariable'][@fdt:name='Serial Interface']/@fdt:display"));
                Assert.Equal(new[] { "5" }, Values(doc, "//*[local-name()='DocumentVariable'][@fdt:name='Preambles']/@fdt:display"));
            });
        }

        [Fact]
        public void InvokeHelpHandsTheHelpFileToTheShellAndAnyOtherIdIsRefused()
        {
            Run(frame =>
            {
                // The device list's HelpFile with $(LCID) replaced by the DTM's language in hex (1033: 409).
                var help = ((BaseBo)((DtmMain)frame.Dtm).BOModule).DeviceDescriptor.HelpFilename;
                // The file for the DTM's language must exist before the help function is invoked.
                Assert.True(File.Exists(help.Replace("$(LCID)", "409")));
                var mark = frame.Mark();
                var id = frame.NewInvokeId();
                // Whether the shell opens it depends on the machine (mono without xdg-open cannot); the frame hears the result.
                var opened = frame.Ui(() => frame.Dtm.InvokeFunctionRequest(id, Frame.FunctionCall("190")));
                Assert.True(frame.WaitFor(mark, "OnInvokedFunctionFinished(" + id + ", " + opened + ")", 5000));
                mark = frame.Mark();
                // Unknown function id 5 is refused at once, and no finished callback follows
                // within 500 ms.
                Assert.False(frame.Ui(() => frame.Dtm.InvokeFunctionRequest(frame.NewInvokeId(), Frame.FunctionCall("5"))));
                Assert.False(frame.WaitFor(mark, "OnInvokedFunctionFinished(", 500));
            });
        }

        [Fact]
        public void PrivateDialogEnabledWritesTheObjectTheDisplaysObserve()
        {
            Run(frame =>
            {
                // Each switch is followed by a read of the parameter document, which shows the
                // object as 1 and then as 0.
                Assert.True(frame.Ui(() => frame.Dtm.PrivateDialogEnabled(true)));
                Assert.Equal("1", Parameter(frame, OBJID.VarPrivateDialogsEnabled.ToString()));
                Assert.True(frame.Ui(() => frame.Dtm.PrivateDialogEnabled(false)));
                Assert.Equal("0", Parameter(frame, OBJID.VarPrivateDialogsEnabled.ToString()));
            });
        }

        [Fact]
        public void AChangedConfigurationValueSurvivesSaveAndLoadInANewFrame()
        {
            var file = Path.GetTempFileName();
            try
            {
                Run(frame =>
                {
                    // The write the configuration window makes through the SDK.
                    Assert.True(frame.Ui(() => ((DtmMain)frame.Dtm).BOModule.WriteGUIValue(DATASET.OFFLINE, (int)OBJID.VarBaudRate, 2)));
                    // Save runs on the frame's thread into a FileBag that writes the temp file. Ui
                    // needs a bool result, hence the return true.
                    frame.Ui(() =>
                    {
                        ((UCOMIPersistPropertyBag)frame.Dtm).Save(new FileBag(frame, file), true, true);
                        return true;
                    });
                });
                // A second frame started from the file reads baud rate 2, so the value went
                // through the property bag.
                Run(frame => Assert.Equal("2", Parameter(frame, "VarBaudRate")), file);
            }
            finally
            {
                // GetTempFileName creates the file, so it is deleted whether or not the test
                // passed.
                File.Delete(file);
            }
        }

        [Fact]
        public void SetCommunicationIsRefusedWhileThePortIsNotInTheDeviceMapAndAcceptedOncePlugged()
        {
            Run(frame =>
            {
                // Communication is first prepared for release, which the frame hears as a
                // callback, and then released. After that the serial interface is set to 7.
                Assert.True(frame.Request("PrepareToReleaseCommunication", () => frame.Dtm.PrepareToReleaseCommunication(), "OnPreparedToReleaseCommunication("));
                Assert.True(frame.Ui(() => frame.Dtm.ReleaseCommunication()));
                Assert.True(frame.Ui(() => ((DtmMain)frame.Dtm).BOModule.WriteGUIValue(DATASET.OFFLINE, (int)OBJID.VarSerialInterface, 7)));
                var mark = frame.Mark();
                // COM7 is not in the device map, so SetCommunication returns false, and the DTM
                // names the port in OnErrorMessage.
                Assert.False(frame.Ui(() => frame.Dtm.SetCommunication(null)));
                Assert.True(frame.WaitFor(mark, "OnErrorMessage(CommDTM1, Communication port COM7 is not valid.)", 1000));
                try
                {
                    // Adding a device path whose value is COM7 plugs the port, and the same
                    // SetCommunication call then succeeds.
                    using (var map = Registry.LocalMachine.CreateSubKey(DeviceMap))
                    {
                        map.SetValue(@"\Device\HartModem7", "COM7");
                    }
                    Assert.True(frame.Ui(() => frame.Dtm.SetCommunication(null)));
                }
                finally
                {
                    // The value is removed even when an assertion fails. Passing false means no
                    // exception if the value is already gone.
                    using (var map = Registry.LocalMachine.OpenSubKey(DeviceMap, true))
                    {
                        map.DeleteValue(@"\Device\HartModem7", false);
                    }
                }
            });
        }

        /// <summary>Starts the DTM in a frame on its own STA thread (new, or loaded from file), runs the job and releases both.</summary>
        private static void Run(Action<Frame> job, string file = null)
        {
            var frame = FrameThread.Start();
            try
            {
                // A null file gives a new DTM; a path gives one loaded from that saved bag.
                Assert.True(frame.Ui(() => frame.Start(file)));
                job(frame);
            }
            finally
            {
                FrameThread.Stop(frame);
            }
        }

        private static XmlDocument Xml(string text)
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            return document;
        }

        private static string[] Values(XmlDocument document, string xpath)
        {
            // The fdt prefix is bound so XPath can name fdt:path, fdt:name and fdt:display.
            // Elements are matched by local-name(), so their namespaces need no binding.
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
            return document.SelectNodes(xpath, names).Cast<XmlNode>().Select(node => node.Value).ToArray();
        }

        /// <summary>The value of a variable in the DTM's parameter document.</summary>
        private static string Parameter(Frame frame, string name)
        {
            // The variable's value sits in a number or string attribute below its DtmVariable
            // element.
            var parameters = Xml(frame.Ui(() => ((IDtmParameter)frame.Dtm).GetParameters("FDT")));
            // Single needs exactly one match: a missing variable, or one that has both attributes,
            // fails the test.
            return Values(parameters, "//*[local-name()='DtmVariable'][@name='" + name + "']//@number | //*[local-name()='DtmVariable'][@name='" + name + "']//@string").Single();
        }
    }
}
