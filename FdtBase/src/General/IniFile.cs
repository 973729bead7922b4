/*
 * Reads and writes string values of an INI-style file at a fixed path through the Win32 private
 * profile API, one section and key per call.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace FdtBase.General
{
    public class IniFile
    {
        public string Path { get; }

        public IniFile(string path)
        {
            Path = path;
        }


        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, Path);
        }

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string Section, string Key,
            string def, StringBuilder retVal, int Size, string FilePath);

        public string IniReadValue(string Section, string Key, string devvalue)
        {
            StringBuilder temp = new StringBuilder(2048);
            // When the section or key is absent, the API copies devvalue into the buffer, so the
            // default comes back. At most 255 characters are requested from the API.
            GetPrivateProfileString(Section, Key, devvalue, temp, 255, Path);
            return temp.ToString();
        }
    }
}
