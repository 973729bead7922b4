#region INCLUDES

using Jigfdt.Fdt100;

using CWBASEINTERFACESLib;
using JobManagement;

using GenericBase.Tracer;
#endregion

// Namespace
namespace GenericBase.FdtStateMachine
{
    /// <summary>
    /// Only a null channel makes this return true, and no channel is ever stored in this class.
    /// </summary>
    public abstract class CWCommDTM : CWBaseDTM
    {
        protected CWCommDTM()
        {
        }

        /// <summary>
        ///  IDtm::SetCommunication
        ///  no online connection to a device to deal with
        /// </summary>
        protected override bool HandleIDtm_SetCommunication(IFdtCommunication communication)
        {
            bool bGoOnline = false;
            if (communication == null)
            {
                bGoOnline = true;
            }
            return bGoOnline;
        }
    }
}
