/*
 * Holds the SameElement and SystemElement strings that UsbWatchEventObject reads.
 */
using System.Management;

namespace CommDTM.Helpers
{
    public interface IUsbWatchEventObject
    {
        string SameElement { get; set; }
        string SystemElement { get; set; }
    }

}
