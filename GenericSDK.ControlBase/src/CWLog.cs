/*
 * Appends timestamped messages to a log file in the temp directory. The file name is set through
 * LogName or, on the first Log call, from the executing assembly's name. Each call opens the file,
 * writes one entry and closes it again.
 */
using System;
using System.IO;
using System.Reflection;

namespace GenericSDK.ControlBase
{
     public class CWLog
     {
          public static bool LogDebugInfoAllowed {get; set;} = true;

          private static string _strFileName = null;
          public static string LogName 
          {
               get { return _strFileName; }
               set
               {
                    // Tries the tmp and then the temp environment variables before falling back to
                    // a fixed path; for example, tmp set to C:\Temp and a value of Tool give
                    // C:\Temp\Tool.log.
                    string tmpDir = Environment.GetEnvironmentVariable("tmp");
                    if (tmpDir == null)
                         tmpDir = Environment.GetEnvironmentVariable("temp");
                    if (tmpDir == null)
                         tmpDir = @"c:\tmp";
                    if (!tmpDir.EndsWith(@"\"))
                         tmpDir += @"\";
                    _strFileName = tmpDir + value + ".log";
               }
          }
          
          public static void LogDebugInfo(string strLogMessage)
          {
               if (LogDebugInfoAllowed)
                    Log(strLogMessage);
          }

          public static void Log(string strLogMessage)
          {
               // Any failure, such as an unwritable path, is swallowed, so logging never throws to
               // the caller.
               try
               {
                    if (_strFileName == null || _strFileName == string.Empty)
                         LogName = Assembly.GetExecutingAssembly().GetName().Name;
                    StreamWriter outFile = File.AppendText(CWLog.LogName);
                    // Frame 1 is the method that called Log directly; its type and name go into
                    // the entry. Each entry starts on a new line and holds the time, date,
                    // type->method and message.
                    MethodBase mb = new System.Diagnostics.StackFrame(1).GetMethod();
                    string strStamp = string.Format("\r\n{0} {1}: {2}->{3}: {4}", 
                                                             DateTime.Now.ToLongTimeString(), 
                                                             DateTime.Now.ToShortDateString(), 
                                                             mb.ReflectedType.FullName, 
                                                             mb.Name, 
                                                             strLogMessage);
                    lock(outFile)
                    {
                         outFile.Write(strStamp);
                         outFile.Flush();
                         outFile.Close();
                    }
               }
               catch (Exception) {}
          }
     }
}
