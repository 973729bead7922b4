/*
 * Carries the SameElement and SystemElement strings, either given directly or read from a WMI
 * management object.
 */
using System.Management;

namespace CommDTM.Helpers
{
    public class UsbWatchEventObject : IUsbWatchEventObject
    {

        public UsbWatchEventObject(string sameElement, string systemElement)
        {
            SameElement = sameElement;
            SystemElement = systemElement;
        }

        public UsbWatchEventObject(ManagementBaseObject mo)
        {
            // A null value or one that is not a string yields null through the as cast.
            SameElement = mo["SameElement"] == null ? null : mo["SameElement"] as string;
            SystemElement = mo["SystemElement"] == null ? null : mo["SystemElement"] as string;
        }

        public string SameElement { get; set; }
        public string SystemElement { get; set; }
    }
}
