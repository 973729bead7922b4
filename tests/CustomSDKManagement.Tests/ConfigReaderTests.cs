/*
 * Checks the configuration reader against a throwaway data folder. Each test writes a schema and a
 * configuration document into a new temporary directory and calls LoadSDKConfig on it. The first
 * test then checks the tables and lookups the reader fills; the second checks that a document the
 * schema rejects, or a folder that does not exist, does not load. The schema is kept in the test,
 * so whether validation passes depends only on the document each test supplies.
 */
using System.Collections;
using System.IO;
using CustomSDKManagement.Configuration;
using CustomSDKManagement.Management;
using Xunit;

namespace CustomSDKManagement.Tests
{
    public class ConfigReaderTests
    {
        /// <summary>
        /// A GUI entry needs an id, an integer functionID and a ProgID child; its Label and
        /// IsOnline children are optional and may come in any order (xs:all). An SDKModule entry
        /// needs an id and a ProgID. Every setting is held in a required value attribute, not in
        /// element text.
        /// </summary>
        private const string Schema =
@"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>
  <xs:complexType name='Value'><xs:attribute name='value' type='xs:string' use='required'/></xs:complexType>
  <xs:element name='SDKConf'>
    <xs:complexType><xs:sequence>
      <xs:element name='GUI' minOccurs='0' maxOccurs='unbounded'>
        <xs:complexType><xs:all>
          <xs:element name='ProgID' type='Value'/>
          <xs:element name='Label' type='Value' minOccurs='0'/>
          <xs:element name='IsOnline' type='Value' minOccurs='0'/>
        </xs:all>
        <xs:attribute name='id' type='xs:string' use='required'/>
        <xs:attribute name='functionID' type='xs:int' use='required'/></xs:complexType>
      </xs:element>
      <xs:element name='SDKModule' minOccurs='0' maxOccurs='unbounded'>
        <xs:complexType><xs:all><xs:element name='ProgID' type='Value'/></xs:all>
        <xs:attribute name='id' type='xs:string' use='required'/></xs:complexType>
      </xs:element>
    </xs:sequence></xs:complexType>
  </xs:element>
</xs:schema>";

        /// <summary>
        /// GetRandomFileName keeps each call's folder apart from the others. The schema and the
        /// configuration go in under fixed names, because the reader is given only the folder. The
        /// folder is left on disk afterwards.
        /// </summary>
        private static string DataFolder(string conf)
        {
            string dir = Path.Combine(Path.GetTempPath(), "SDKConfTest" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "SDKConf.xsd"), Schema);
            File.WriteAllText(Path.Combine(dir, "SDKConf.xml"), conf);
            return dir;
        }

        [Fact]
        public void ReadsModulesAndFunctionIdsFromTheDataFolder()
        {
            // One GUI entry with function id 1001, flagged online, and one plain module; both are
            // valid under the schema.
            string dir = DataFolder(
@"<SDKConf>
  <GUI id='Configuration' functionID='1001'><ProgID value='Gui.Configuration'/><Label value='Configuration'/><IsOnline value='1'/></GUI>
  <SDKModule id='LabelModule'><ProgID value='Module.GenericLabel'/></SDKModule>
</SDKConf>");
            var reader = new ConfigReader();
            Assert.True(reader.LoadSDKConfig(dir));
            Assert.True(reader.LoadedSuccessfully);

            // GetModuleInfo fills tables that the caller supplies, keyed by each entry's id
            // attribute. GUI entries go into the first table and plain modules into the second.
            Hashtable gui = new Hashtable(), sdk = new Hashtable();
            reader.GetModuleInfo(gui, sdk);
            var entry = (CustomSDKManager.SDKGUIModuleDataType)gui["Configuration"];
            Assert.Equal(1001, entry.functionId);
            Assert.Equal("Gui.Configuration", entry.strProgID);
            // The IsOnline value '1' is read as true.
            Assert.True(entry.bIsOnline);
            Assert.Equal("Module.GenericLabel", ((CustomSDKManager.SDKModuleDataType)sdk["LabelModule"]).strProgID);

            // Lookup by function id takes the id as a string, and an id that no entry has, such as
            // 1002, gives an empty string rather than null. Lookup by module id covers both GUI
            // entries and plain modules.
            Assert.Equal("Gui.Configuration", reader.GetSDKProgId("1001"));
            Assert.Equal("", reader.GetSDKProgId("1002"));
            Assert.Equal("Gui.Configuration", reader.GetSDKProgIdByModuleId("Configuration"));
            Assert.Equal("Module.GenericLabel", reader.GetSDKProgIdByModuleId("LabelModule"));
        }

        [Fact]
        public void AFileTheSchemaRejectsOrNoFileIsNotLoaded()
        {
            var reader = new ConfigReader();
            // This GUI entry has no functionID and no ProgID, so the schema rejects it, and both
            // the return value and LoadedSuccessfully are false.
            Assert.False(reader.LoadSDKConfig(DataFolder("<SDKConf><GUI id='X'/></SDKConf>")));
            Assert.False(reader.LoadedSuccessfully);
            // A folder that does not exist also makes the load return false instead of throwing.
            Assert.False(reader.LoadSDKConfig(Path.Combine(Path.GetTempPath(), "NoSuchFolder")));
        }
    }
}
