using System.Windows.Forms;

using GenericBase.Tracer;
using GenericBase.BaseClasses;
using GenericBase.Communication;

using FdtBase;
using FdtBase.General;
using FdtBase.Communication;
using FdtBase.Job;
using FdtBase.BusinessObject;

namespace FdtBase.Printing
{
   /// <summary>
   /// TYPE : enumPrintNodeType
   /// Node type.
   /// </summary>
   public enum enumPrintNodeType
   {
      /// <summary>
      ///  RootMenu object.
      /// </summary>
      RootMenu,

      /// <summary>
      ///  Menu object.
      /// </summary>
      Menu,

      /// <summary>
      ///  Variable object.
      /// </summary>
      Variable
   }
}
