/*
 * Reads a whole text file into one string, joining its lines with no separator, or returns "" when
 * the file does not exist.
 */
using System.IO;

namespace GenericBase.BaseClasses
{
    public static class FileUtils
    {
        public static string LoadTextFile(string filename)
        {
            string strXmlText = "";
            if (File.Exists(filename) == true)
            {
                string strDummy;
                // XML Datei einlesen
                StreamReader tr = File.OpenText(filename);
                // ReadLine strips line endings, so "a" and "b" on two lines give "ab".
                while ((strDummy = tr.ReadLine()) != null)
                {
                    strXmlText += strDummy;
                }
                tr.Close();
            }

            return strXmlText;
        }
    }
}
