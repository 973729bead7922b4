/*
 * Declares an object that writes and reads its contents as raw bytes and reports whether it is
 * numeric.
 */
using System.Runtime.InteropServices;

namespace GenericBase.BusinessObject
{
	[ComVisible(false)]
	public interface ICWBinaryObject
	{
		void	WriteBinaryData(byte[] ByteArray); 
		void	WriteBinaryData(byte[] ByteArray, bool bSetAvailable); 
	    byte[]	ReadBinaryData(); 
		bool	IsNumeric {get;}
	}
}
