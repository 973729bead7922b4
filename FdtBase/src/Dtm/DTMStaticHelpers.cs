/*
 * Static helpers for COM registration of DTM classes and for starting the label module.
 * RegisterAll adds a category under the class's Implemented Categories key in HKEY_CLASSES_ROOT
 * and writes the FDT category descriptions under Component Categories. UnregisterAll removes only
 * the class's category entry and leaves the shared descriptions in place. LoadLabelModule loads an
 * assembly from the calling assembly's folder and starts a type from it through the SDKManager
 * component, showing a message box on failure.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using GenericBase.FdtStateMachine;

namespace FdtBase.Dtm
{
    public static class DTMStaticHelpers
    {
        // metodos estaticos para que las clases que implementen el fichero BaseClass usen
        // metodos para registro-desregsitro idendico

        public const string CCATID_FDT_DTM_DOTNET2 = "{15E5ED7E-7D14-4E1C-9F83-C5C07730153F}";
        public const string CCATID_FDT_DTM = "{036D1490-387B-11D4-86E1-00E0987270B9}";

        /// <summary>
        /// CreateSubKey makes the key if needed, then the key is reopened writable to set the
        /// default value and the value named "409" to the same description. Calling it again just
        /// overwrites both.
        /// </summary>
        private static void CreateFDTKey(RegistryKey mainKey, string strSubKey, string strValue)
        {
            RegistryKey FDTRK2;

            mainKey.CreateSubKey(strSubKey);
            FDTRK2 = mainKey.OpenSubKey(strSubKey, true);
            FDTRK2.SetValue("", strValue);
            FDTRK2.SetValue("409", strValue);
            FDTRK2.Close();
        }

        /// <summary>
        /// ClassId is passed without braces, and they are added here. The Implemented Categories
        /// key must already exist, because OpenSubKey returns null for a missing key and the next
        /// call would then throw.
        /// </summary>
        public static void RegisterAll(string ClassId, string category)
        {
            Microsoft.Win32.RegistryKey rk;

            rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\{" + ClassId + "}\\Implemented Categories", true);
            rk.CreateSubKey(category);
            rk.Close();

            rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Component Categories", true);
            CreateFDTKey(rk, CCATID_FDT_DTM, "FDT DTM");
            CreateFDTKey(rk, "{036D1493-387B-11D4-86E1-00E0987270B9}", "FDT DTM Channel");
            CreateFDTKey(rk, "{036D1494-387B-11D4-86E1-00E0987270B9}", "FDT DTM Communication");
            CreateFDTKey(rk, "{036D1491-387B-11D4-86E1-00E0987270B9}", "FDT DTM Device");
            CreateFDTKey(rk, "{036D1496-387B-11D4-86E1-00E0987270B9}", "FDT DTM Included Presentation");
            CreateFDTKey(rk, "{036D1492-387B-11D4-86E1-00E0987270B9}", "FDT DTM Module");
            CreateFDTKey(rk, "{036D1495-387B-11D4-86E1-00E0987270B9}", "FDT DTM Presentation ActiveXControl");

            // no se ha registrado estas categorias. Si alguin las a˝ade debe registrarlas aqui
            CreateFDTKey(rk, "{036D1498-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Hart");
            CreateFDTKey(rk, "{036D1497-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Profibus DPV0");
            CreateFDTKey(rk, "{036D1499-387B-11D4-86E1-00E0987270B9}", "FDT FIELDBUS Profibus DPV1");
        }
        /// <summary>
        /// Undoes only the first step of RegisterAll; DeleteSubKey throws if the category key is
        /// missing.
        /// </summary>
        public static void UnregisterAll(string ClassId, string category)
        {
            Microsoft.Win32.RegistryKey rk;

            rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\{" + ClassId + "}\\Implemented Categories", true);
            rk.DeleteSubKey(category);
            rk.Close();
        }
        /// <summary>
        /// Returns true only when StartModule reports success. GetCallingAssembly is evaluated
        /// inside this method, so the folder searched is that of the assembly that called
        /// LoadLabelModule.
        /// </summary>
        public static bool LoadLabelModule(ComponentManager componentmanager)
        {
            bool retValue = false;
            string DebugMessage = "";
            string path = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            try
            {
                GenericBase.FdtStateMachine.IComponent component = (componentmanager.GetComponent("SDKManager"));
                if (component is ICompModuleProvider2)
                {
                    ICompModuleProvider2 compModuleProvider2 = (ICompModuleProvider2)(component as ICompModuleProvider2);
                    Assembly asm = Assembly.LoadFrom(Path.Combine(path, "GenericSDK.LabelModule.dll"));
                    Type t = asm.GetType("GenericSDK.LabelModule.LabelModuleBase");
                    if (t != null)
                    {
                        retValue = compModuleProvider2.StartModule("LabelModule", t, "", 0);
                    }
                    else
                    {
                        DebugMessage = "Type LabelModuleBase not found";
                    }
                }
                else
                {
                    DebugMessage = "ICompModuleProvider not available";
                }
            }
            catch (Exception e)
            {
                DebugMessage = e.Message;
            }
            // A message box appears only when a reason was recorded, so a StartModule that returns
            // false without an exception shows nothing.
            if (!retValue && DebugMessage != "")
            {
                System.Windows.Forms.MessageBox.Show("Error loading LabelModule. Error: " + DebugMessage);
            }
            return retValue;
        }
    }
}
