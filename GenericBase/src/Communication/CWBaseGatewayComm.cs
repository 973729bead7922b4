using System.Windows.Forms;

using Jigfdt.Fdt100;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
	/// <summary>
	/// Base class for Gateway communication component modules
	/// </summary>
    public abstract class CWBaseGatewayComm : CWBaseCommFDTCommEvents
	{
		#region CONSTRUCTOR

        /// <summary>
        /// bAsyncMode goes unchanged to the CWBaseCommFDTCommEvents constructor; nothing else is
        /// set here.
        /// </summary>
        public CWBaseGatewayComm(bool bAsyncMode)
            : base(bAsyncMode)
		{
		}

		#endregion
	}
}
