/*
 * Declares a manager that writes byte arrays into a given ICWBinaryObject and reads them back,
 * with a settable little-endian flag.
 */
using System.Runtime.InteropServices;

namespace GenericBase.BusinessObject
{
	[ComVisible(false)]
	public interface ICWBinaryDataAccessMgr
	{
	    void WriteBinaryData(ICWBinaryObject pDataObject, byte[] ByteArray);
	    void WriteBinaryData(ICWBinaryObject pDataObject, byte[] ByteArray, bool bSetAvailable);
	    byte[] ReadBinaryData(ICWBinaryObject pDataObject);
        bool IsLittleEndian { get; set; }
    }
}
