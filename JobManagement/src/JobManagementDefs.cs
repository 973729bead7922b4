/*
 * Shared contracts for the job system: a logger with a level-based overload and an exception-based
 * overload, the logging levels, and delegate types for queue changes, job execution, job iteration
 * and job state transitions.
 */
using System;

namespace JobManagement {
    public interface ILogger  {
        void Log(object context, LoggerLevel loggerLevel, string messageFormat, params object[] args);
        void Log(object context, Exception exception, string messageFormat, params object[] args);
    }
    public enum LoggerLevel {
        Verbose,
        Info,
        Warninig,
        Error
    }
    public delegate void delOnJobQueueChange();
    public delegate bool delAsyncJobExecute(AsyncJob Job, bool bSynchronous);
    public delegate void delJobQueueIterator(AsyncJob Obj);
    public delegate void delOnAsyncJobStateChange(AsyncJob Obj, AsyncJob.enumStatus OldState, AsyncJob.enumStatus NewState);
}
