/*
 * Base class for a connection check: a subclass supplies the validation transaction queue and
 * handles the block-state and response callbacks of ITransactionCallback. It reports the outcome
 * through OnValidateFinished, which raises ValidateFinished.
 */
using GenericBase.Communication;
using GenericBase.BaseClasses;
using System.Runtime.InteropServices;
using GenericBase.FdtStateMachine;
using FdtBase.BusinessObject;
using FdtBase.General;
using GenericBase.Tracer;

namespace FdtBase.Communication
{
    /// <summary>
    /// Signature of ValidateFinished: source is the validator raising it, and success is the
    /// outcome passed to OnValidateFinished.
    /// </summary>
    public delegate void DelegateValidateFinished(object source, bool success); 

    [ComVisible(false)]
    public abstract class ConnectValidator : FdtBase.General.BaseClass, ITransactionCallback
    {
        public event DelegateValidateFinished ValidateFinished;
        public abstract TransactionQueue GetValidationTransactions();
        public abstract void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
        public abstract void OnTransactionResponse(BaseTransactionInfo TInfo);

        protected CWBaseDTM Dtm { get; private set; }

        protected ConnectValidator(CWBaseDTM dtm)
            : base(dtm.Tracer)
        {
            this.Dtm = dtm;
        }
        /// <summary>
        /// Both branches set retValue to true, so Dtm is always cleared here.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool retValue = false;
            if (disposing)
            {
                try
                {
                    retValue = true;
                }
                catch
                { }
            }
            else
            {
                retValue = true;
            }
            if (retValue)
                this.Dtm = null;
            return retValue;
        }
        protected virtual void OnValidateFinished(bool success)
        {
            // With no subscriber attached, nothing is raised, so reporting an outcome before
            // anyone subscribes has no effect.
            if (this.ValidateFinished != null)
                this.ValidateFinished(this, success);
        }
    }
}
