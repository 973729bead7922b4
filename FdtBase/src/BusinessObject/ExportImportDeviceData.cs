/*
 * Writes the offline values of a business object's parameter list to a user-chosen text file, one
 * NAME=VALUE line per parameter after a device line and a time line, and reads such files back.
 * One import overload applies the values to the business object and the other collects them in a
 * caller's hashtable. All three go through the BaseBo given to the constructor. On import, the two
 * header tags and any names not in the parameter list are skipped.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

using GenericBase.BusinessObject;

using GenericBase.BaseClasses;
using GenericBase.DataBase;
using GenericBase.Tracer;

using FdtBase.General;

namespace FdtBase.BusinessObject
{
   /// <summary>
   /// class of tool functions for import/export device data
   /// </summary>
   [ComVisible(false)]
   public class ExportImportDeviceData : BaseClass
   {
      /// <summary>
      /// string for label scope
      /// </summary>
      const String CLNG_SCOPE      = "frmExport";
      /// <summary>
      /// string for tag csv
      /// </summary>
      const String CLNG_FILTERCSV  = "FilterCsv";
      /// <summary>
      /// string for tag text
      /// </summary>
      const String CLNG_FILTERTXT  = "FilterTxt";
      /// <summary>
      /// string for tag device
      /// </summary>
      const String CDEVICE          = "#DEVICE#";
      /// <summary>
      /// string for tag time
      /// </summary>
      const String CTIME            = "#TIME#";

      #region READ_WRITE
      //------------------------------------------------------------------------------------------
      //            READ - WRITE   
      //------------------------------------------------------------------------------------------

      /// <summary>
      /// base class
      /// </summary>
      BaseBo            m_Bo            = null;

      /// <summary>
      /// standard constructor.
      /// </summary>
      public ExportImportDeviceData (CWTracer tracer, BaseBo bo) : base (tracer)
      {
         // The business object supplies the resource labels, the device name, the parameter list
         // and access to the offline dataset, so every export and import call depends on it;
         // Dispose sets it to null.
         m_Bo = bo;
      }
      //------------------------------------------------------------------------------------------


      /// <summary>
      ///	 Dispose resources.
      ///	 It's dispose all data objects too.
      ///	 Use this method carefully.
      /// </summary>
      protected override bool Dispose (bool disposing)
      {
         Boolean  blnRet   = false;
         
         if (disposing)
         {
            try
            {
            blnRet      = true;
            }
            catch {}
         }
         else
         {
            blnRet      = true;
         }

         // Both branches above set blnRet to true, so the reference is always cleared and Dispose
         // always returns true, whatever the value of disposing.
         if (blnRet)
         {
            m_Bo    = null;
         }

         return blnRet;
      }

      /// <summary>
      /// export device data into file
      /// </summary>
      public Boolean ExportToFile ()
      {
         Boolean              blnRet    = false;
         System.Windows.Forms.SaveFileDialog
                              filedialog= null;
         System.IO.Stream     myStream  = null;

         try
         {
            Tracer.TraceIn();
            //------------------------------------
            filedialog  = new System.Windows.Forms.SaveFileDialog ();
            //------------------------------------
            filedialog.Filter = ToolFunctions.GetLabel (m_Bo.DTMModule.Resource, CLNG_SCOPE, CLNG_FILTERCSV, 
                              "CSV Files", "", false) + "(*.csv)|*.csv" +
                                "|" + ToolFunctions.GetLabel (m_Bo.DTMModule.Resource, CLNG_SCOPE, CLNG_FILTERTXT, 
                              "Text Files", "", false) + "(*.txt)|*.txt";
            // FilterIndex is 1-based, so 1 preselects the CSV entry, the first pair in the filter
            // string built above.
            filedialog.FilterIndex        = 1 ;
            filedialog.DefaultExt         = "csv" ;
            filedialog.OverwritePrompt    = true;
            filedialog.ValidateNames      = true;
            filedialog.RestoreDirectory   = true;
            //------------------------------------
            blnRet      = (filedialog.ShowDialog () == System.Windows.Forms.DialogResult.OK);
            // Only an OK from the dialog continues; on Cancel nothing is opened or written and the
            // method returns false.
            if (blnRet)
            {
               // The user has already confirmed any overwrite in the dialog because
               // OverwritePrompt is set, so OpenFile opens the chosen path for writing.
               myStream = filedialog.OpenFile();
               if (myStream.CanWrite)
               {
                  StreamWriter      sw       = new StreamWriter(myStream);
                  //------------------------------------
                  Int32 n = 0;
                  ArrayList      plist     = null;
                  CWGenericDataType
                                 genDT     = null;

                  // The header lines look like "#DEVICE#=<device name>" and "#TIME#=<time in
                  // yyyy/MM/dd HH:mm:ss format>". Both import overloads recognise these two tags
                  // and skip them.
                  sw.WriteLine    (CDEVICE + "=" + m_Bo.DTMModule.DtmDeviceName);
                  sw.WriteLine    (CTIME + "=" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

                  plist = m_Bo.ParameterList;
                  for (n=0; n<plist.Count; n++)
                  {
                     // Each name in ParameterList is resolved to its id in the OFFLINE dataset and
                     // written with the object's string value, so a parameter named Gain holding 5
                     // becomes the line "Gain=5"; the line order follows the list order.
                     genDT    = m_Bo.GetObject (DATASET.OFFLINE, m_Bo.GetIdByName(DATASET.OFFLINE, (String)plist[n]));
                     sw.WriteLine((String)plist[n] + "=" + genDT.String);
                  }

                  // Closing the writer flushes its buffered lines; without it the file could stay
                  // empty. StreamWriter.Close also closes the underlying stream, so the later
                  // myStream.Close has nothing left to do.
                  sw.Close();
               }
               else
               {
                  // A stream that cannot be written is reported as a failed export, although the
                  // file was opened.
                  blnRet   = false;
               }

               myStream.Close();
            }

            Tracer.TraceOut();
         }
         catch (Exception e )
         {
            // Any exception, including a null business object after Dispose, is traced and turned
            // into a false result.
            Tracer.Exception (TRACE_MODULE.COMMUNICATION, e);
            blnRet   = false;
         }

         return blnRet;
      }

      /// <summary>
      /// Reads the file line by line and writes each recognised value into the matching offline
      /// object of the business object. Each line is split with ToolFunctions.NextString on "=":
      /// the returned part is used as the parameter name and what remains in strValue as its value.
      /// The search stops at the first parameter-list entry with that name.
      /// </summary>
      internal Boolean ImportFromFile (String filename)
      {
         Boolean              blnRet      = false;
         System.IO.StreamReader
                              sr          = null;
         String               str         = null;
         String               strParam    = null;
         String               strValue    = null;
         //------------------------------------
         Int32 n = 0;
         ArrayList            plist       = null;
         CWGenericDataType    genDT       = null;
         String               strName     = "";

         try
         {
            Tracer.TraceIn();
            //------------------------------------
            blnRet      = File.Exists (filename);
            if (blnRet)
            {
               blnRet      = false;
               //------------------------------------
               plist       = m_Bo.ParameterList;
               //------------------------------------
               using (sr = new StreamReader (filename))
               {
                  while ((str = sr.ReadLine()) != null)
                  {
                     strValue = str;
                     strParam = ToolFunctions.NextString ( ref strValue, "=");
                     if ((strParam != CTIME) && (strParam != CDEVICE))
                     {
                        for (n=0; n<plist.Count; n++)
                        {
                           strName = (String)plist[n];
                           if (strName == strParam)
                           {
                              genDT    = m_Bo.GetObject (DATASET.OFFLINE, m_Bo.GetIdByName(DATASET.OFFLINE, strName));
                              // The text after the separator is handed over unconverted;
                              // FillBoValue is left to turn it into the parameter's value.
                              m_Bo.FillBoValue (genDT, true, (Object)strValue);
                              break;
                           }
                        }
                     }
                  }
               }
               // True is set only after the whole file has been read. If an exception occurs
               // partway through, the values from earlier lines stay applied and the method still
               // returns false.
               blnRet      = true;
            }

            Tracer.TraceOut();
         }
         catch (Exception e )
         {
            Tracer.Exception (TRACE_MODULE.COMMUNICATION, e);
         }

         return blnRet;
      }

      /// <summary>
      /// Works like the other overload but leaves the business object unchanged. It stores each
      /// recognised NAME=VALUE pair in defvaluelist as a string, keyed by the parameter name. The
      /// table must not be null once a matching line is found, or the exception is traced and false
      /// is returned.
      /// </summary>
      internal Boolean ImportFromFile (String filename, Hashtable defvaluelist)
      {
         Boolean              blnRet      = false;
         System.IO.StreamReader
                              sr          = null;
         String               str         = null;
         String               strParam    = null;
         String               strValue    = null;
         //------------------------------------
         Int32 n = 0;
         ArrayList            plist       = null;
         String               strName     = "";

         try
         {
            Tracer.TraceIn();
            //------------------------------------
            blnRet      = File.Exists (filename);
            if (blnRet)
            {
               blnRet      = false;
               //------------------------------------
               plist       = m_Bo.ParameterList;
               //------------------------------------
               using (sr = new StreamReader (filename))
               {
                  while ((str = sr.ReadLine()) != null)
                  {
                     strValue = str;
                     strParam = ToolFunctions.NextString ( ref strValue, "=");
                     if ((strParam != CTIME) && (strParam != CDEVICE))
                     {
                        for (n=0; n<plist.Count; n++)
                        {
                           strName = (String)plist[n];
                           if (strName == strParam)
                           {
                              // Hashtable.Add throws on an existing key, so an old entry is
                              // removed first. When a name repeats, the last line wins: "Gain=1"
                              // followed by "Gain=2" leaves "2" in the table.
                              if (defvaluelist.ContainsKey ((Object)strName))
                              {
                                 defvaluelist.Remove((Object)strName);
                              }
                              defvaluelist.Add ((Object)strName, strValue);
                              break;
                           }
                        }
                     }
                  }
               }
               // Pairs added before an exception stay in the caller's table, even though the
               // method then returns false.
               blnRet      = true;
            }

            Tracer.TraceOut();
         }
         catch (Exception e )
         {
            Tracer.Exception (TRACE_MODULE.COMMUNICATION, e);
         }

         return blnRet;
      }
      //------------------------------------------------------------------------------------------

      #endregion READ_WRITE
   }
}
