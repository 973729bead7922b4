using System;
using System.Runtime.InteropServices;

using GenericBase.BaseClasses;
using GenericBase.Tracer;

using FdtBase.General;

namespace FdtBase.BusinessObject
{
   /// <summary>
   /// TYPE: enumReadOnlyHandling
   /// values that specify handling methods for ReadOnly variables
   /// </summary>
   [ComVisible(false)]
   public enum enumReadOnlyHandling
   {
      /// <summary>
      /// writes value to device.
      /// </summary>
      ReadOnly          = 0x00,

      /// <summary>
      /// write value to device and after a successfull write immediatelly reads the current value.
      /// </summary>
      ReadWrite         = 0x01,

      /// <summary>
      /// (only) writes value to device while offline (cached value).
      /// </summary>
      ReadOnlyOffline   = 0x02,

      /// <summary>
      /// (only) reads (current) value from device while online–offline (because the value might possibly have changed since last reading).
      /// </summary>
      ReadOnlyOnline    = 0x03
   }

   /// <summary>
   /// TYPE: enumExtensionVariable
   /// </summary>
   [ComVisible(false)]
   public enum enumExtensionVariable
   {
      /// <summary>
      ///	Type: long
      ///	Affected Range: Set<BR>
      ///	Address of the device.
      /// </summary>
      MasterSlaveAddress      = 0x00,

      /// <summary>
      ///	Type: VARIANT
      ///	Affected Range: Get<BR>
      ///	Protocol address of slave descibed by its connection point.
      /// </summary>
      SlaveAddress            = 0x01,

      /// <summary>
      ///	Type: string
      ///	Affected Range: Set/Get<BR>
      ///	FdtTag with operator support.
      /// </summary>
      FdtTagName              = 0x01 + 0x01,
   }

   /// <summary>
   /// class for a variable entry in reference list
   /// </summary>
   [ComVisible(false)]
   public class VariableDataItem : BaseClass
   {
#region READ_WRITE
//------------------------------------------------------------------------------------------
//                                  READ - WRITE   
//------------------------------------------------------------------------------------------
      /// <summary>
      /// standard constructor without access to dtmdll
      /// </summary>
      internal VariableDataItem (Int32 variableid, Object releasecommunicationvalue, enumReadOnlyHandling readonlyhandling, HANDLING initialonlinehandling) : base(null)
      {
         // These properties are get-only, so the constructor is the only place they can be set.
         // The item cannot change after creation.
         VariableId                 = variableid;
         ReleaseCommunicationValue  = releasecommunicationvalue;
         // ReadonlyHandling keeps whichever enumReadOnlyHandling value is passed in. The
         // constructor does not check it against the defined members.
         ReadonlyHandling           = readonlyhandling;
         InitialOnlineHandling      = initialonlinehandling;
      }

      /// <summary>
      ///	 Dispose resources.
      ///	 It's dispose all data objects too.
      ///	 Use this method carefully.
      /// </summary>
      protected override bool Dispose(bool disposing)
      {
         // The item holds no resources of its own, so there is nothing to release. The call always
         // reports success, whether disposing is true or false.
         return true;
      }

      /// <summary>
      ///	 Id of DD Variable
      /// </summary>
      public Int32      VariableId                 { get; }

      /// <summary>
      ///	 Value that is handed over to the communication component
      ///	 when calling CMD_WRITE if returned value of RequestValueRelease() is
      ///	 false.
      /// </summary>
      public Object     ReleaseCommunicationValue  { get; }

      /// <summary>
      ///	 Specifies how the communication component has to handle
      ///	 ReadOnly variables. 
      /// </summary>
      public enumReadOnlyHandling
                        ReadonlyHandling           { get; }

      /// <summary>
      ///	 Value that is initialy handed over to the communication component
      ///	 when calling CMD_WRITE.
      /// </summary>
      public HANDLING   InitialOnlineHandling      { get; }
//------------------------------------------------------------------------------------------
#endregion READ_WRITE
   }
}
