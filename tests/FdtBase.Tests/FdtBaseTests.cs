/*
 * Checks the device-description side of the base DTM through a test DTM built on a fresh data
 * directory that holds a device list, a range file and a defaults file. Validation requests go
 * through the business object's Validate, which answers "name:+" or "name:-". Where a rule can
 * correct the value, it also leaves an "UPDATE:name=value" entry in CheckValues. The other tests
 * cover the print menu's documentation XML, parsing of the device list file and picking from it,
 * export of device data to a file and its return as the device's defaults, and language-file
 * lookups. Only "Modem A" refers to the range and defaults files, so the other devices run without
 * rules or imported defaults.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using FdtBase.BusinessObject;
using FdtBase.DeviceDescription;
using GenericBase.BaseClasses;
using Xunit;

namespace FdtBase.Tests
{
    public class FdtBaseTests
    {
        /// <summary>
        /// Four entries: only the first names a defaults, range and help file. The second has no
        /// name and the third repeats the first's name, which the descriptor list test relies on.
        /// </summary>
        private const string DeviceList =
            "<DEVICELIST><DEVICES>" +
            "<DEVICE Name=\"Modem A\" DevicePartnumber=\"A-1\" DefValues=\"a.txt\" RangeValues=\"range.xml\" ClassificationId=\"converter\" HelpFile=\"help.chm\"/>" +
            "<DEVICE DevicePartnumber=\"no name\"/>" +
            "<DEVICE Name=\"Modem A\" DevicePartnumber=\"second\"/>" +
            "<DEVICE Name=\"Modem B\" DevicePartnumber=\"B-2\"/>" +
            "</DEVICES></DEVICELIST>";

        /// <summary>
        /// PV accepts two bands, 0 to 10 and 20 to 30; HI and LO are bound to each other with
        /// offsets 2 and 5; SPAN's two rules apply only while MODE is 1; TEXT allows a and b, and
        /// NOPE's empty list allows nothing.
        /// </summary>
        private const string Ranges =
            "<RANGES><VARIABLES>" +
            "<VARIABLE Name=\"PV\"><RANGE><RANGEENTRY Min=\"0\" Max=\"10\"/><RANGEENTRY Min=\"20\" Max=\"30\"/></RANGE></VARIABLE>" +
            "<VARIABLE Name=\"HI\"><GREATER Name=\"LO\" Offset=\"2\"/></VARIABLE>" +
            "<VARIABLE Name=\"LO\"><LESSER Name=\"HI\" Offset=\"5\" Disable=\"-1\"/></VARIABLE>" +
            "<VARIABLE Name=\"SPAN\">" +
            "<GREATERSWITCH SwitchName=\"MODE\" SwitchValue=\"1\" ValidationName=\"LO\" ValidationNameAdd=\"OFF\"/>" +
            "<LESSERSWITCH SwitchName=\"MODE\" SwitchValue=\"1\" ValidationName=\"HI\" ValidationNameDiff=\"OFF\"/>" +
            "</VARIABLE>" +
            "<VARIABLE Name=\"TEXT\"><STRINGLIST><ITEMENTRY Item=\"a\"/><ITEMENTRY Item=\"b\"/></STRINGLIST></VARIABLE>" +
            "<VARIABLE Name=\"NOPE\"><STRINGLIST/></VARIABLE>" +
            "</VARIABLES></RANGES>";

        /// <summary>
        /// Each call writes the three files into a data directory and builds the DTM for the named
        /// device; defaults becomes the content of a.txt.
        /// </summary>
        private static TestDtm Dtm(string device, string defaults = "")
        {
            return new TestDtm(TestDtm.DataDir("DEVICELIST.XML", DeviceList, "range.xml", Ranges, "a.txt", defaults), device);
        }

        [Fact]
        public void ValidationRequestReportsTheResultAndTheCorrectedValue()
        {
            TestBo bo = Dtm("Modem A").Bo;

            // 5 lies in the first band, so the value passes and no correction is recorded.
            Assert.Equal("PV:+", bo.Validate("PV=5"));
            Assert.DoesNotContain(bo.CheckValues, v => v.StartsWith("UPDATE:"));
            // A value in the gap between the two entries goes to the lowest bound, one above all
            // entries to the highest.
            Assert.Equal("PV:-", bo.Validate("PV=15"));
            Assert.Contains("UPDATE:PV=0", bo.CheckValues);
            Assert.Equal("PV:-", bo.Validate("PV=35"));
            Assert.Contains("UPDATE:PV=30", bo.CheckValues);
            Assert.Equal("PV:+", bo.Validate("PV=20"));
        }

        [Fact]
        public void GreaterAndLesserCorrectToTheLimitAndTakePendingValuesOfTheRequest()
        {
            TestBo bo = Dtm("Modem A").Bo;

            // HI >= LO + 2, with LO stored as 2 or given in the request
            Assert.Equal("HI:-", bo.Validate("HI=3"));
            // With LO at 2 the lowest allowed HI is 4, which becomes the corrected value.
            Assert.Contains("UPDATE:HI=4", bo.CheckValues);
            Assert.Equal("HI:+", bo.Validate("HI=4"));
            // LO=5 in the same request counts over the stored value: 6 is below 5 + 2, so it is
            // corrected to 7.
            Assert.Equal("HI:-", bo.Validate("HI=6|LO=5"));
            Assert.Contains("UPDATE:HI=7", bo.CheckValues);

            // LO <= HI - 5; the Disable value always passes
            Assert.Equal("LO:+", bo.Validate("LO=15"));
            // With HI stored as 20 the limit is 15, so 16 fails and is corrected down to the
            // limit.
            Assert.Equal("LO:-", bo.Validate("LO=16"));
            Assert.Contains("UPDATE:LO=15", bo.CheckValues);
            Assert.Equal("LO:+", bo.Validate("LO=-1"));
            // HI=30 in the request raises the limit to 25, which LO=20 meets.
            Assert.Equal("LO:+", bo.Validate("LO=20|HI=30"));
        }

        [Fact]
        public void SwitchRulesCheckOnlyWhileTheSwitchHasItsValueAndNeverCorrect()
        {
            TestBo bo = Dtm("Modem A").Bo;

            // MODE is 1: LO + OFF (5) <= SPAN <= HI - OFF (17)
            Assert.Equal("SPAN:+", bo.Validate("SPAN=10"));
            Assert.Equal("SPAN:-", bo.Validate("SPAN=4"));
            Assert.Equal("SPAN:-", bo.Validate("SPAN=18"));
            Assert.DoesNotContain(bo.CheckValues, v => v.StartsWith("UPDATE:"));
            // MODE=0 in the request turns both switch rules off, so the same values pass.
            Assert.Equal("SPAN:+", bo.Validate("SPAN=4|MODE=0"));
            Assert.Equal("SPAN:+", bo.Validate("SPAN=18|MODE=0"));
            // With LO=4 and OFF=1 from the request the lower limit drops to 5, and HI - OFF is 19,
            // so 7 passes.
            Assert.Equal("SPAN:+", bo.Validate("SPAN=7|LO=4|OFF=1"));
        }

        [Fact]
        public void StringListAcceptsOnlyItsItemsAndUnknownVariablesFail()
        {
            TestBo bo = Dtm("Modem A").Bo;

            Assert.Equal("TEXT:+", bo.Validate("TEXT=b"));
            Assert.Equal("TEXT:-", bo.Validate("TEXT=c"));
            // The item match is case-sensitive.
            Assert.Equal("TEXT:-", bo.Validate("TEXT=B"));
            // An empty string list accepts no value.
            Assert.Equal("NOPE:-", bo.Validate("NOPE=1"));

            // A device without a range file has no rules: everything passes.
            Assert.Equal("PV:+", Dtm("Modem B").Bo.Validate("PV=15"));
        }

        [Fact]
        public void PrintMenuListsItsValidVariablesWithLabelValueAndUnit()
        {
            TestDtm dtm = Dtm("Modem B");
            // PV is set so that its display value can be checked; 7f is shown as 7.
            dtm.Bo.Var(TestBo.PV).Value = 7f;

            var doc = new XmlDocument();
            doc.LoadXml(dtm.Bo.GetPrintMenu("Config").GetPrintXml(dtm));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("d", "x-schema:DTMDocumentationSchema.xml");
            ns.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");

            var version = (XmlElement)doc.SelectSingleNode("/d:FDT/fdt:VersionInformation", ns);
            Assert.Equal(new[] { "Modem B", "Vendor", "1.0", "2024-01-02" },
                new[] { "name", "vendor", "version", "date" }.Select(version.GetAttribute));
            // "Config" selects the menu, and the document carries the display name Configuration.
            Assert.Equal("Configuration", doc.SelectSingleNode("/d:FDT/d:DocumentVariables/@fdt:name", ns).Value);
            var vars = doc.SelectNodes("/d:FDT/d:DocumentVariables/d:DocumentVariable", ns).Cast<XmlElement>().ToList();
            // HIDDEN is not valid and NOPE does not exist: both are left out.
            Assert.Equal(new[] { "Pressure", "Mode" }, vars.Select(v => v.GetAttribute("name", "x-schema:FDTDataTypesSchema.xml")));
            Assert.Equal("7", vars[0].GetAttribute("display", "x-schema:FDTDataTypesSchema.xml"));
            Assert.Equal("Process value", vars[0].GetAttribute("descriptor", "x-schema:FDTDataTypesSchema.xml"));
            Assert.Equal("mbar", vars[0].SelectSingleNode(".//fdt:EnumeratorEntry/@name", ns).Value);
            // An integer shows its enum text from the language file.
            Assert.Equal("Fast", vars[1].GetAttribute("display", "x-schema:FDTDataTypesSchema.xml"));
            Assert.Null(vars[1].SelectSingleNode("fdt:Unit", ns));
            // A menu name that is not defined gives null rather than an empty document.
            Assert.Null(dtm.Bo.GetPrintMenu("Other"));
        }

        [Fact]
        public void DeviceListFileGivesTheDescriptorsAndTheDataSetPicksOneByName()
        {
            TestDtm dtm = Dtm("Modem B");
            DeviceDescriptorList list = dtm.Bo.DeviceDescriptorList;
            // The directory is taken from a resolved file name so that the other file names can be
            // compared as full paths.
            string dir = Path.GetDirectoryName(list.GetDescriptionByName("Modem A").DefFilename);

            // Entries without a name are dropped; for a repeated name the first one counts.
            Assert.Equal(new[] { "Modem A", "Modem B" }, list.GetDeviceNameList().OrderBy(n => n));
            DeviceDescriptor a = list.GetDescriptionByName("Modem A");
            Assert.Equal("A-1", a.DevicePartnumber);
            Assert.Equal(Path.Combine(dir, "range.xml"), a.RangeFilename);
            Assert.Equal(Path.Combine(dir, "help.chm"), a.HelpFilename);
            Assert.Equal(enumFDTClassificationId.converter, a.ClassificationId);
            Assert.Null(list.GetDescriptionByName("Modem C"));
            // The business object's own descriptor is the one for its device name, Modem B.
            Assert.Equal("B-2", dtm.Bo.DeviceDescriptor.DevicePartnumber);

            // An unknown device name falls back to the first device of the list.
            Assert.Equal("Modem A", Dtm("Modem C").Bo.DeviceDescriptor.DeviceName);

            // A file that does not parse gives an empty list.
            Assert.Empty(new DeviceDescriptorList(dtm.Tracer, TestDtm.DataDir("DEVICELIST.XML", "<DEVICES>")).GetDeviceNameList());
        }

        [Fact]
        public void ExportedDeviceDataComesBackAsTheDefaultsOfTheDevice()
        {
            TestDtm source = Dtm("Modem B");
            source.Bo.Var(TestBo.PV).Value = 8f;
            source.Bo.Var(TestBo.MODE).Value = 2;
            source.Bo.Var(TestBo.TEXT).Value = "b";
            string file = Path.Combine(TestDtm.DataDir(), "export.csv");

            // ExportToFile writes to the file name set here.
            FileDialogUser.SaveAs(file);
            Assert.True(new ExportImportDeviceData(source.Tracer, source.Bo).ExportToFile());
            string[] lines = File.ReadAllLines(file);
            Assert.StartsWith("#DEVICE#=", lines[0]);
            Assert.StartsWith("#TIME#=", lines[1]);
            // After the two header lines comes one name=value line per parameter in list order.
            // OFF is not among them, and the float 8 is written without decimals.
            Assert.Equal(new[] { "PV=8", "LO=2", "HI=20", "MODE=2", "TEXT=b" }, lines.Skip(2));

            // An export that fails part way, here at a parameter without object, is reported as failed.
            ((System.Collections.ArrayList)typeof(BaseBo).GetProperty("ParameterList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(source.Bo)).Add("NOPE");
            FileDialogUser.SaveAs(Path.Combine(TestDtm.DataDir(), "failed.csv"));
            Assert.False(new ExportImportDeviceData(source.Tracer, source.Bo).ExportToFile());

            // The device's DefValues file is read on InitializeDataSet; names the device does not
            // save are ignored and the last line of a name wins.
            TestDtm target = Dtm("Modem A", File.ReadAllText(file) + "OFF=9\nUNKNOWN=1\nHI=25\n");
            Assert.Equal(8f, target.Bo.Var(TestBo.PV).Float);
            Assert.Equal(2, target.Bo.Var(TestBo.MODE).Int);
            Assert.Equal("b", target.Bo.Var(TestBo.TEXT).String);
            // HI appears twice, 20 from the export and 25 appended after it, and the later line
            // wins.
            Assert.Equal(25f, target.Bo.Var(TestBo.HI).Float);
            // OFF=9 is ignored because OFF is not a saved parameter, so OFF keeps its value of 3.
            Assert.Equal(3f, target.Bo.Var(TestBo.OFF).Float);
            Assert.Equal("8", target.Bo.GetVariableDefaultValue("PV"));

            // Resetting to the defaults brings the imported values back.
            target.Bo.Var(TestBo.PV).Value = 1f;
            Assert.True(target.Bo.ResetAllValuesToDefault(""));
            Assert.Equal(8f, target.Bo.Var(TestBo.PV).Float);
            // The reset marks the value as to be written, and the business object then reports a
            // parameter change.
            Assert.Equal(OBJECT_STATUS.TO_BE_WRITTEN, target.Bo.Var(TestBo.PV).Status);
            Assert.True(target.Bo.DeviceParameterChanged());
        }

        [Fact]
        public void GetLangStringGivesTheLanguageFileTextOrTheMarkedDefault()
        {
            TestBo bo = Dtm("Modem B").Bo;

            Assert.Equal("Hello", bo.GetLangString("Greeting", "Hi"));
            // A missing name returns the default wrapped in '#'.
            Assert.Equal("#Hi#", bo.GetLangString("Missing", "Hi"));
            Assert.Equal("Comma separated", bo.GetLangString("frmExport", "FilterCsv", "x"));
            // A name missing in the scope is taken from GLOBAL.
            Assert.Equal("Hello", bo.GetLangString("frmExport", "Greeting", "x"));
            Assert.Equal("#x#", bo.GetLangString("frmExport", "Missing", "x"));
        }
    }
}
