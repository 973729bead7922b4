using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace CommDTM
{
    /// <summary>
    /// Summary description for DtmInfo.
    /// </summary>
    public class DtmInfo
    {
        public DateTime CDEV_DATE { get; }

        public string CDEVDTM_VERSION { get; }

        public string CDEV_COMPANY { get; } = "Dordevel+Quadalio";

        /// <summary>
        /// Both values are read from the assembly file on disk. The date is the file's last write
        /// time, not a build stamp.
        /// </summary>
        public DtmInfo()
        {
            var myAssembly = Assembly.GetExecutingAssembly();
            if (myAssembly != null && myAssembly.GetName() != null)
            {
                CDEV_DATE = File.GetLastWriteTime(myAssembly.Location);
                var versionInfo = FileVersionInfo.GetVersionInfo(myAssembly.Location);
                CDEVDTM_VERSION = string.Format("{0}.{1}.{2}", versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart);
            }
        }
    }
}
