/*
 * Exception thrown by AsyncJobBase.Dispose when an override of Dispose(bool) does not reach the
 * base; each constructor just passes its arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace CommDTM.TransactionManager.Jobs
{
    [Serializable]
    public class DisposingException : Exception
    {
        public DisposingException()
        {
        }

        public DisposingException(string message) : base(message)
        {
        }

        public DisposingException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the [Serializable] attribute.
        /// </summary>
        protected DisposingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
