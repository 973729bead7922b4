/*
 * Names the three states of device address assignment: idle, scanning, or writing.
 */
namespace CommDTM
{
    public enum DeviceAddressAssignmentState
    {
        Idle,
        Scanning,
        WritingDeviceAddress
    }
}
