/*
 * Integration tests that load the label module assembly from beside the test assembly and start it
 * through reflection, the way the manager does. Each test instance writes a schema and a language
 * file into its own temporary folder, and the module reads them through the test manager's
 * DataPath. The language file has English and German entries, and German is missing Address. Tests
 * observe the module in three ways: through CWLabelModuleObserver, through a CWSingleObserver for
 * labels, or through raw ISDKLabelModule calls with ModuleCallback. They then compare the texts
 * delivered in each language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using Xunit;

namespace ModuleGenericLabel.Tests
{
    /// <summary>
    /// The label module as the DTM starts it (DtmMain.LoadLabelModule, CustomSDKManager.StartSDKModule)
    /// and as the GUI observers use it, reading a language file made in a temporary data folder.
    /// </summary>
    public class LabelModuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps tests from sharing or deleting each other's files.
        /// </summary>
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "LabelModuleTests" + Guid.NewGuid().ToString("N"));
        private readonly Manager _manager;

        public LabelModuleTests()
        {
            Directory.CreateDirectory(_dataPath);
            // A schema whose root element takes any child content without checking it, so the
            // language files below validate.
            File.WriteAllText(Path.Combine(_dataPath, "DianavLoc_schema.xsd"),
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='http://www.zenbefen.biz/2003/dianavloc'>" +
                "<xs:element name='DIANAVLOC'><xs:complexType><xs:sequence>" +
                "<xs:any namespace='##any' processContents='skip' minOccurs='0' maxOccurs='unbounded'/>" +
                "</xs:sequence></xs:complexType></xs:element></xs:schema>");
            // The German part has no Address entry, which the missing-translation test relies on.
            WriteLanguageFile("DianavLoc.xml",
                "<LANG ID='en'><SCOPE ID='GLOBAL'>" +
                "<ID NAME='Mode'><LABEL>Mode</LABEL><TOOLTIP>Operating mode</TOOLTIP><ENUM ID='1'>On</ENUM><ENUM ID='2'>Off</ENUM></ID>" +
                "<ID NAME='Address'><LABEL>Address</LABEL></ID>" +
                "</SCOPE></LANG>" +
                "<LANG ID='de'><SCOPE ID='GLOBAL'>" +
                "<ID NAME='Mode'><LABEL>Betriebsart</LABEL><TOOLTIP>Art des Betriebs</TOOLTIP><ENUM ID='1'>Ein</ENUM><ENUM ID='2'>Aus</ENUM></ID>" +
                "</SCOPE></LANG>");
            // The module finds its language files through this manager's DataPath.
            _manager = new Manager(_dataPath);
        }

        public void Dispose()
        {
            // A recursive delete removes the schema, the language files and any extra files a test
            // wrote.
            Directory.Delete(_dataPath, true);
        }

        private void WriteLanguageFile(string name, string languages)
        {
            // Wraps the languages in a root element whose namespace matches the schema's target
            // namespace.
            File.WriteAllText(Path.Combine(_dataPath, name),
                "<dn:DIANAVLOC xmlns:dn='http://www.zenbefen.biz/2003/dianavloc'>" + languages + "</dn:DIANAVLOC>");
        }

        private const enumSDKAccessType AccessType = enumSDKAccessType.SDK_ACCESS_PUBLIC;

        /// <summary>
        /// Loads Module.GenericLabel.dll by file name and starts it in the order the SDK manager uses.
        /// </summary>
        private ISDKModule StartModule(string language, string init = "")
        {
            // Module.GenericLabel.dll is expected in the same folder as this test assembly.
            string dir = Path.GetDirectoryName(typeof(LabelModuleTests).Assembly.Location);
            Type t = Assembly.LoadFrom(Path.Combine(dir, "Module.GenericLabel.dll")).GetType("Module.GenericLabel.LabelModuleBase");
            var module = (ISDKModule)Activator.CreateInstance(t);
            module.OnConnectionStatusChange("", enumSDKConnectionState.SDK_CONNECTION_OFFLINE);
            // The language set here is the module language, which observations started without a
            // language follow.
            module.OnLanguageIDChange(language);
            // Empty module id and function id -1; init carries extra settings such as
            // "AdditionalFiles=Extra.xml".
            module.Initialize("", -1, init, _manager);
            return module;
        }

        [Fact]
        public void AttachedObserverReceivesLabelTooltipAndEnumListInTheChosenLanguage()
        {
            var module = StartModule("de");
            var cb = new LabelCallback();
            // One observer with cookie 7 asks for three observation types at once.
            var observer = new CWLabelModuleObserver(AccessType, "GLOBAL", "Mode", cb, 7,
                enumLabelModuleObserverType.Label, enumLabelModuleObserverType.Tooltip, enumLabelModuleObserverType.EnumItemList);

            // Without a component manager, Initialize already delivers all three texts, as the
            // asserts that follow show.
            Assert.True(observer.Initialize(null, _manager, (ISDKLabelModule)module, "de"));

            Assert.Equal("Betriebsart", cb.Last(enumLabelModuleObserverType.Label));
            Assert.Equal("Art des Betriebs", cb.Last(enumLabelModuleObserverType.Tooltip));
            // The enum list arrives as "id=text" pairs joined by "|".
            Assert.Equal("1=Ein|2=Aus", cb.Last(enumLabelModuleObserverType.EnumItemList));
            Assert.All(cb.Updates, u => Assert.Equal(7, u.Item1));
        }

        [Fact]
        public void SingleObserverDeliversTheNewLabelAfterALanguageChange()
        {
            var module = StartModule("de");
            var cb = new ValueCallback();
            // A label is requested as an attribute kind; since this manager has no data objects,
            // only the label module can answer it.
            var observer = new GenericSDK.ModuleBase.CWSingleObserver(AccessType, "Mode", cb, 3,
                enumSDKStdAttributeObserver.stdAttrObsLabel);
            observer.Initialize(null, _manager, (ISDKLabelModule)module, "de");
            Assert.Equal(new object[] { "Betriebsart" }, cb.Values.ToArray());

            // The module and the observer are both told about the change; after that the observer
            // delivers "Mode".
            module.OnLanguageIDChange("en");
            observer.OnLanguageIDChange("en");

            Assert.Equal(new object[] { "Betriebsart", "Mode" }, cb.Values.ToArray());
        }

        [Fact]
        public void ObservationWithoutOwnLanguageFollowsTheModuleLanguage()
        {
            var labels = (ISDKLabelModule)StartModule("de");
            var cb = new ModuleCallback();
            int hModule = labels.Attach(cb, "test");

            // With a null language and scope, the observation answers at once in the module
            // language. It then sends the English text after the change without being started
            // again.
            Assert.Equal(0, labels.StartLabelObservation(hModule, AccessType, "Mode", null, null, 11, out int hObservation));
            ((ISDKModule)labels).OnLanguageIDChange("en");

            Assert.True(hObservation > 0);
            Assert.Equal(new[] { "11:Betriebsart", "11:Mode" }, cb.Updates.ToArray());
        }

        [Fact]
        public void MissingTranslationGivesTheDefaultLanguageAndUnknownVariableIsRejected()
        {
            var labels = (ISDKLabelModule)StartModule("de");
            var cb = new ModuleCallback();
            int hModule = labels.Attach(cb, "test");

            // Address exists only in English, so the German request gets "Address".
            Assert.Equal(0, labels.StartLabelObservation(hModule, AccessType, "Address", "de", "GLOBAL", 1, out _));
            // An unknown variable returns -2, gives handle -1 and sends no update.
            Assert.Equal(-2, labels.StartLabelObservation(hModule, AccessType, "NoSuchVariable", "de", "GLOBAL", 2, out int hUnknown));

            Assert.Equal(-1, hUnknown);
            Assert.Equal(new[] { "1:Address" }, cb.Updates.ToArray());
        }

        [Fact]
        public void AdditionalFilesFromTheInitStringAreRead()
        {
            // Written before StartModule, so the module reads it during Initialize.
            WriteLanguageFile("Extra.xml", "<LANG ID='en'><SCOPE ID='GLOBAL'><ID NAME='Extra'><LABEL>Extra text</LABEL></ID></SCOPE></LANG>");
            var labels = (ISDKLabelModule)StartModule("en", "AdditionalFiles=Extra.xml");
            var cb = new ModuleCallback();
            int hModule = labels.Attach(cb, "test");

            Assert.Equal(0, labels.StartLabelObservation(hModule, AccessType, "Extra", null, null, 5, out _));
            Assert.Equal(new[] { "5:Extra text" }, cb.Updates.ToArray());
        }

        [Fact]
        public void ASecondHelpFileOfALanguageIsSkipped()
        {
            // Two help files for one language; only the first is delivered.
            WriteLanguageFile("Extra.xml", "<LANG ID='en'><HELPFILE FREF='First.chm' ANCHORS='a'/><HELPFILE FREF='Second.chm' ANCHORS='b'/></LANG>");
            var labels = (ISDKLabelModule2)StartModule("en", "AdditionalFiles=Extra.xml");
            var cb = new ModuleCallback();
            int hModule = labels.Attach(cb, "test");

            // Extra.xml has no GLOBAL scope, so "Mode" still comes from the main file, which is
            // therefore read alongside it.
            Assert.Equal(0, labels.StartLabelObservation(hModule, AccessType, "Mode", null, null, 5, out _));
            // A null language follows the module language "en".
            labels.StartHelpFileObservation(hModule, null, 6, out _);
            Assert.Equal(new[] { "5:Mode", "6:First.chm" }, cb.Updates.ToArray());
        }

        [Fact]
        public void DisconnectReleasesAttachedModulesOnce()
        {
            var module = StartModule("en");
            var cb = new ModuleCallback();
            ((ISDKLabelModule)module).Attach(cb, "test");

            Assert.Equal(enumSDKQueryDisconnectResult.SDK_QUERY_OK, module.QueryDisconnect());
            module.Disconnect();

            // Counts ReleaseLabelModule calls; disconnecting releases this attached client exactly
            // once.
            Assert.Equal(1, cb.Released);
        }

        private class LabelCallback : IXPLabelModuleObserverCallback
        {
            public readonly List<Tuple<int, enumLabelModuleObserverType, object>> Updates = new List<Tuple<int, enumLabelModuleObserverType, object>>();
            public void OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue) => Updates.Add(Tuple.Create(iVariable, enObserver, newValue));
            /// <summary>
            /// The last text of that type, or null if none arrived.
            /// </summary>
            public object Last(enumLabelModuleObserverType type) => Updates.FindLast(u => u.Item2 == type)?.Item3;
        }

        private class ValueCallback : IXPObserverCallback
        {
            public readonly List<object> Values = new List<object>();
            public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
            {
                // Checked inside the callback, so every update must carry cookie 3 and the label
                // kind.
                Assert.Equal(3, iVariable);
                Assert.Equal(enumSDKStdAttributeObserver.stdAttrObsLabel, enObserver);
                Values.Add(newValue);
            }
        }

        private class ModuleCallback : ISDKLabelModuleCB
        {
            public readonly List<string> Updates = new List<string>();
            public int Released;
            /// <summary>
            /// hHandle is the cookie given when the observation started, so cookie 11 and "Mode"
            /// give "11:Mode".
            /// </summary>
            public void Update(int hHandle, string strCurrentLabel) => Updates.Add(hHandle + ":" + strCurrentLabel);
            public void ReleaseLabelModule() => Released++;
        }

        /// <summary>
        /// The SDK manager as far as the label module and observers use it: the data folder, and no
        /// data objects (variable values are not observed here).
        /// </summary>
        private class Manager : ISDKManager, ISDKDDInformation
        {
            public Manager(string dataPath) { DataPath = dataPath; }
            public string DataPath { get; }
            /// <summary>
            /// The manager answers for its own DD information, which gives the module the data
            /// folder.
            /// </summary>
            public ISDKDDInformation DDInformation => this;
            /// <summary>
            /// No variable resolves to an object id, so no value observation can start here.
            /// </summary>
            public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName) => null;
            public ISDKDDProcessing DDProcessing => null;
            public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject) => null;
            public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus) { }
            public ISDKCommServer CreateCommunicationObject() => null;
            public void LockGUI() { }
            public void UnlockGUI() { }
            public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject) { }
            public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus) { }
            public string GetInstanceRelatedPath() => null;
            public string GetProjectRelatedPath() => null;
            /// <summary>
            /// Always agrees to destroy a module.
            /// </summary>
            public enumSDKQueryDisconnectResult DestroyModule(string moduleID) => enumSDKQueryDisconnectResult.SDK_QUERY_OK;
            public string DtmDescription => null;
            public string DtmInstanceID => null;
            public string DtmCategoryGroup => null;
            public string Manufacturer => null;
            public string StandardCodePath => null;
            public string DtmVersion => null;
        }
    }
}
