using System;
using System.Collections;

using GenericBase.Channel;
using GenericBase.BaseClasses;

namespace GenericBase.Communication {
    /// <summary>
    /// Sycnhronized object to pass a bunch of transactions as a whole 
    /// to the communication layer
    /// </summary>
	    public class TransactionBlock {
		    private TRANSACTION_TYPE    nType;
            private string              strInvokeId;
            private TransactionQueue    nTransactions;
            private int                 nNumTransactions;
            private int                 nPending;
            private int                 nFinished;
            private bool                bProgress;
            private string              strProgressLabel;
            private BLOCK_RESULT        nBlockResult;
            private TBLOCK_STATE        nCurrentState;
            private ITransactionCallback CallbackObject;
		    private TRANSACTION_PRIORITY lPriority;
		    private TBLOCK_ATTRIBUTES   nAttributes;

		/// <summary>
		/// The transaction block type as: READ, WRITE, DIAGNOSIS,
		/// UPLOAD, DOWNLOAD, CONDENSED_UPLOAD, CONDENSED_DOWNLOAD and any
        /// comment
		/// </summary>
		public TRANSACTION_TYPE Type {
			get {
				return( nType);
			}
		}

		/// <summary>
		/// The invoke id event handling mechanism is used to store different
		/// context information for asynchronous calls. This field is used during
		/// the event handling process to forward the call to the correct
        /// listener. This is equal to an AsyncToken in Flex.
		/// </summary>
		public string InvokeId {
			get {
                return (strInvokeId);
			}
		}

		/// <summary>
		/// The C# transaction queue is a synchronized type safed Queue of
		/// BaseTransactionInfo values
		/// </summary>
		public TransactionQueue Transactions {
			get {
				return( nTransactions);
			}
		}

		/// <summary>
		/// The number of transactions in the queue
		/// </summary>
		public int NumberOfTransactions {
			get {
				return( nNumTransactions);
			}
			private set {
				nNumTransactions = value;
			}
		}

		/// <summary>
		/// The number of transactions in the queue pending
		/// </summary>
		public int PendingTransactions {
			get {
				// The counters change only through the internal setters, so they are updated from
				// within this assembly, not by the block itself.
				return( SetPendingTransactions);
			}
		}

		internal int SetPendingTransactions {
			get {
				return( nPending);
			}
			set {
				nPending = value;
			}
		}

		/// <summary>
		/// The number of transactions completed
		/// </summary>
		public int FinishedTransactions {
			get {
				return( SetFinishedTransactions);
			}
		}

		internal int SetFinishedTransactions {
			get {
				return( nFinished);
			}
			set {
				nFinished = value;
			}
		}

		/// <summary>
		/// Show a progress bar
		/// </summary>
		public bool ShowProgress {
			get {
				return bProgress;
			}
		}		

		/// <summary>
		///  the progress bar string
		/// </summary>
		public string ProgressLabel {
			get {
				return strProgressLabel;
			}
		}		

		/// <summary>
		/// Return value in terms of a cumulated error code.
		/// </summary>
		public BLOCK_RESULT BlockResult {
			get {
				return( nBlockResult);
			}
			set {
				nBlockResult = value;
			}
		}

		/// <summary>
		/// The callback object informed about state changes of the block
		/// </summary>
		public ITransactionCallback Callback {
			get {
				return( CallbackObject);
			}
		}

		/// <summary>
		/// An generic transaction block using the internal state transition
		/// lifecycle
		/// </summary>
		public TBLOCK_STATE CurrentState {
			get {
				return( nCurrentState);
			}
			private set {
				nCurrentState = value;
			}
		}

        internal TBLOCK_STATE SetCurrentState {
            set {
                // The state is stored before the callback runs, so the callback reads the new
                // value; a null callback is skipped. Assigning CurrentState directly, as the
                // constructor does, sends no notification.
                CurrentState = value;
                CallbackObject?.OnTransactionBlockStateChange(this, CurrentState);
            }
        }

        /// <summary>
        /// The transaction block attributes as, data retention, abort attributes and
        /// locking information
        /// </summary>
        public TBLOCK_ATTRIBUTES Attributes {
			get {
				return( nAttributes);
			}
		}

		/// <summary>
		/// The transaction block priority
		/// </summary>
		public TRANSACTION_PRIORITY Priority {
			get {
				return( lPriority);
			}
		}
		
		/// <summary>
		/// The transaction block value object can be used as an object wrapper
		/// for transactions between the distinct modules of the CWGenericBase
		/// 
		/// This is the constructor of the transaction block.
        /// </summary>
        /// <param name="transactions">A collection of BaseTransactionInfo instances</param>
        /// <param name="TCallback">The callback function informing about destruction and sucessoful addition</param>
        /// <param name="type">The transaction type read, write, diagnosis, upload, download, etc.</param>
        /// <param name="nPriority">The prioority number within in the DTM transaction lifecylce</param>
        /// <param name="attributes">The TBLOCK_ATTRIBUTES enumerator list</param>
        /// <param name="invokeId">A comment, not used in the generic case</param>
        /// <param name="strProgressLabel">A label for the progress bar</param>
	    public TransactionBlock(TransactionQueue transactions, ITransactionCallback TCallback, TRANSACTION_TYPE type, TRANSACTION_PRIORITY nPriority, 
							    TBLOCK_ATTRIBUTES attributes, string invokeId, string strProgressLabel) {
            // Copy all parameters
            nType = type;
            this.strInvokeId	   = invokeId;
            // The queue is kept by reference. Items later enqueued on it directly are not counted
            // in NumberOfTransactions, while AddTransaction keeps both in step.
            nTransactions        = transactions;
            this.strProgressLabel = strProgressLabel;
            BlockResult		   = BLOCK_RESULT.TRUE;
		    lPriority	   = nPriority;
		    nAttributes	   = attributes;
            // The progress bar is shown only for a non-null, non-empty label.
            bProgress = strProgressLabel != null && strProgressLabel.Length > 0;

            // Set the number of transactions
            nNumTransactions = transactions.Count;

            // Store the callback
            CallbackObject = TCallback;

		    CurrentState = TBLOCK_STATE.NONE;

            // Synch back to all transactions
            foreach (object obj in transactions)
            {
                // Every element must be a BaseTransactionInfo or the cast throws
                // InvalidCastException. Each transaction gets a back reference to this block.
                BaseTransactionInfo TInfo = (BaseTransactionInfo)obj;
                TInfo.SetTBlock = this;
            }

		    // Make synchronous transaction for validation processes
		    if( nType == TRANSACTION_TYPE.VALIDATE) {
			    // This runs after the attributes are stored, so a validation block always waits
			    // until finished, whatever the caller passed. The other attribute bits are kept.
			    nAttributes = nAttributes | TBLOCK_ATTRIBUTES.WAIT_UNTIL_FINISHED;
		    }

	    }

        /// <summary>
        /// Add more transactions to the queue
        /// </summary>
        /// <param name="TInfo"></param>
        public void AddTransaction(BaseTransactionInfo TInfo) {
            // Synch back
            TInfo.SetTBlock = this;

            // The back reference is set before enqueueing. A transaction rejected by Enqueue's
            // type check therefore still points at this block, while the count stays unchanged.
            Transactions.Enqueue(TInfo);

            NumberOfTransactions++;
        }
	    }

}
