using System;
using CommDTM.DeviceDescription;
using CommDTM.Helpers;
using GenericBase.BaseClasses;
using Microsoft.Win32;

namespace CommDTM
{
    /// <summary>
    /// zentrale Klassedeklaration für fest vorgegebene Informationen des CommDTM
    /// muss unbedingt mit Informationen im DtmMain.cs (bei Abfragefunktionen) synchron sein
    /// 
    /// </summary>
    public static class DtmConsts
    {
        public static readonly int HART_CHILD_ADDRESS_MAX = 128;


        public const string CDEV_MANUFACTURER = "Dordevel+Quadalio"; //Firma nach GSD IEC61784
        public const string CDEV_MANUFACTURER_LONG = "Dordevel+Quadalio GmbH"; //lange Firmenbezeichnung gemäß FDT-Norm
        public const string CDEV_MODULE = "HART Communication DTM"; //anzeigbare DTMBezeichnung

        public const string CREGBASE = @"SOFTWARE\Dordevel+Quadalio\LORVINOR.HART.CommDTM"; //HKEY_LOCAL_MACHINE-Zweig für Operationen auf DTM-Ebene - unabhängig vom Device-Modell

        /// <summary>
        /// Model name and hardware and software versions are left empty. devdesc and langids must
        /// not be null, because they are read without a check.
        /// </summary>
        internal static DeviceTypeInfo GetDTMInfo(string devname, CommDTMDeviceDescriptor devdesc, string datapath, LANGUAGE_ID[] langids, string company, string version, DateTime date)
        {
            var dti = new DeviceTypeInfo(
                devname,             //internal name for DTM
                company,             //device vendor
                string.Empty,        //Model name of device
                string.Empty,        //Hardware version of DTM
                string.Empty,        //Software version of DTM
                DTMACCESS.READONLY, //Supported DTM-Interface
                version,             //Version of DTM
                date                 //Date of DTM Version
            )
            {
                ClassificationId = devdesc.ClassificationId,
            };

            foreach (var cat in BusCategories.Hart)
            {
                // Every HART bus category is registered as MONO_COMM.
                dti.AddBusCategory(cat.Id.ToString(), cat.DispayName, COMMTYPE.SUPPORTED);
            }

            foreach (var langid in langids)
            {
                dti.AddLanguage(langid);
            }

            // assign icon if any is provided
            if (string.IsNullOrEmpty(devdesc.DeviceIcon) == false)
            {
                dti.SetIcon(devdesc.DeviceIcon);
            }

            return dti;
        }
    }
}
