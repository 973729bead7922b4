using Jigfdt.Fdt100;

using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
	/// <summary>
	/// Base class for Device communication components modules
	/// </summary>
    public abstract class CWBaseDeviceComm : CWBaseCommFDTCommEvents
	{
        /// <summary>
        /// bAsyncMode is passed unchanged to the CWBaseCommFDTCommEvents constructor.
        /// </summary>
        public CWBaseDeviceComm(bool bAsyncMode)
            : base(bAsyncMode)
		{
		}		
    }
}
