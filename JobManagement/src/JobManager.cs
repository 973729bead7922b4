/*
 * Adds nothing to InvokeManager except a constructor that forwards all four arguments; its
 * finalizer calls Release, whose body is empty.
 */
using System;

namespace JobManagement
{
    public class JobManager : InvokeManager
    {
        public JobManager(bool bUseWorkerThread, int CyclicalTriggerTimeMS, Type DTMType, string strAssemblyName) : 
            base(bUseWorkerThread, CyclicalTriggerTimeMS, DTMType, strAssemblyName)
        {
        }

        ~JobManager()
        {
            Release();
        }
        internal void Release()
        {
        }
    }
}
