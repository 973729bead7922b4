/*
 * Tests that the localization reader loads a DIANAVLOC.XML language file found in a directory.
 * Each test writes the same two-language document to a fresh temporary directory and builds a
 * DianavLoc from that directory. The first test checks the supported language IDs and the labels
 * per language, and that English answers when the German scope lacks a name. The second checks
 * that an unknown name, or a directory without the file, gives the caller's default label, an
 * empty enum list and English US as the only language.
 */
using System;
using System.IO;
using System.Linq;
using Localization;
using Xunit;

namespace Basics.Tests
{
    public class DianavLocTests
    {
        /// <summary>
        /// Two languages, LCIDs 1033 and 1031, are mapped to RFC 1766 tags. The German scope lacks
        /// VarParity, so a lookup in 1031 has to fall through to the English entries.
        /// </summary>
        private const string LanguageFile =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<dn:DIANAVLOC xmlns:dn=""http://www.zenbefen.biz/2003/dianavloc"">
  <LANGUAGE_SUPPORT>
    <LANGUAGE LANGUAGEID=""1033"" RFC1766ACR=""en"" />
    <LANGUAGE LANGUAGEID=""1031"" RFC1766ACR=""de"" />
  </LANGUAGE_SUPPORT>
  <LANG ID=""en"">
    <SCOPE ID=""GLOBAL"">
      <ID NAME=""VarBaudRate""><LABEL>Baud rate</LABEL></ID>
      <ID NAME=""VarParity""><LABEL>Parity</LABEL><ENUM ID=""0"">None</ENUM><ENUM ID=""1"">Odd</ENUM></ID>
    </SCOPE>
  </LANG>
  <LANG ID=""de"">
    <SCOPE ID=""GLOBAL"">
      <ID NAME=""VarBaudRate""><LABEL>Baudrate</LABEL></ID>
    </SCOPE>
  </LANG>
</dn:DIANAVLOC>";

        /// <summary>
        /// Each call makes a new GUID-named directory, so no two loads share a file. DianavLoc is
        /// given the directory, not the file, and it finds the file by the name DIANAVLOC.XML.
        /// </summary>
        private static DianavLoc Load()
        {
            var dir = Path.Combine(Path.GetTempPath(), "dianavloc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "DIANAVLOC.XML"), LanguageFile);
            return new DianavLoc(dir);
        }

        [Fact]
        public void ReadsLanguagesLabelsAndEnumItemsOfTheLanguageFile()
        {
            var loc = Load();
            // Languages come back as LCIDs in the order of LANGUAGE_SUPPORT, not sorted.
            Assert.Equal(new[] { 1033, 1031 }, loc.GetSupportedLanguages());
            Assert.Equal("Baudrate", loc.GetLabel("VarBaudRate", 1031));
            Assert.Equal("Baud rate", loc.GetLabel("VarBaudRate", 1033));
            // German has no Parity: the English entries answer.
            Assert.Equal("Parity", loc.GetLabel("VarParity", 1031));
            // Enum items fall back to English as well: both ENUM entries of the en scope, in file
            // order, with their ID attributes read as ints.
            var items = loc.GetEnumItems("VarParity", 1031);
            Assert.Equal(new[] { 0, 1 }, items.Select(i => i.Id));
            Assert.Equal(new[] { "None", "Odd" }, items.Select(i => i.Text));
        }

        [Fact]
        public void UnknownNameOrMissingFileGivesTheDefault()
        {
            Assert.Equal("fallback", Load().GetLabel("VarNotThere", 1033, "fallback"));
            Assert.Empty(Load().GetEnumItems("VarNotThere", 1033));
            // A GUID-named path that was never created, so no language file exists there.
            var missing = new DianavLoc(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            Assert.Equal("fallback", missing.GetLabel("VarBaudRate", 1033, "fallback"));
            // With no file, the supported list is the English US constant alone, so callers still
            // get one language.
            Assert.Equal(new[] { DianavLoc.CLCID_ENGLISH_US }, missing.GetSupportedLanguages());
        }
    }
}
