using System;
using System.Collections;

using GenericBase.Channel;
using GenericBase.BaseClasses;

namespace GenericBase.Communication {

    /// <summary>
    /// A Queue to store a bunch of transactions
    /// </summary>
    public class TransactionQueue : Queue
    {
        /// <summary>
        /// Yet another constructor
        /// </summary>
        public TransactionQueue() 
        {
        }
        /// <summary>
        /// Yet another constructor
        /// </summary>
        /// <param name="TInfo">Initial value</param>
            public TransactionQueue(BaseTransactionInfo TInfo) : base (1) {
            // Place into the queue
            lock (this) {
                // Added straight to the base queue, so this first item skips the type check made
                // by Enqueue.
                base.Enqueue(TInfo);
            }
        }
        /// <summary>
        /// Method over rides the default Enqueue method to insure that only 
        /// transactions are added to the queue.
        /// </summary>
        /// <param name="obj">An object assertains to be a subclass ofBaseTransactionInfo</param>
        public override void Enqueue(Object obj) {
            lock (this) {
                // Examining Types - is Subclass of?
                if(obj.GetType().IsSubclassOf(typeof(BaseTransactionInfo))) {
                    base.Enqueue(obj);
                } else {
                    throw new Exception("Only BaseTransactions can be added");
                }
            }
        }
    }
}
