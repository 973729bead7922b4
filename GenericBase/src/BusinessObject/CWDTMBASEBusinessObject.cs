/*
 * Defines the abstract contract each business object implements to export, import, document,
 * persist, validate and read or write variables by dataset and id. It also holds the shared wiring
 * to the DTM, communication and tracer objects. The framework hands those three references over
 * through InitializeComponents, which then runs the OnInitialized hook, and takes them back in
 * ReleaseComponents after the OnRelease hook, so derived code can rely on them only between those
 * two calls. CWBinaryAccessMgr moves raw bytes of binary objects and reverses numeric data
 * whenever the host byte order differs from its IsLittleEndian setting.
 */
using System;
using System.Xml;
using GenericBase.FdtStateMachine;
using GenericBase.Channel;
using System.Collections;
using System.Resources;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.BaseClasses.Xml;
using GenericBase.DataBase;
using CWBASEINTERFACESLib;
using System.Runtime.InteropServices;

namespace GenericBase.BusinessObject
{
    /// <summary>
    /// Base class for all business objects. All business objects should derive from this class.
    /// This class defines the interface of the business object to exchange data with the 
    /// communication modul, to validate, to export and to import data.
    /// </summary>
    public abstract class CWBaseBusinessObject
    {
        #region MUST Methods. This set of methods must be overwritten by all derived classes

        public abstract bool ExportVariables(XmlDocument xmlDocument, XmlNode rootNode, EXPORT exportMode);

        public abstract bool ImportVariables(XmlSeeker xmlSeeker, EXPORT exportMode);

        public abstract String CreateDocumentation(String strModule, DATASET dataSet);

        public abstract void LoadPersistentData(Hashtable dict);
        public abstract void SavePersistentData(ResXResourceWriter resWriter);

        public abstract void LockDataset();

        public abstract void UnlockDataset();

        internal abstract void SetUserLevel(USERLEVEL enLevel);

        #endregion End of Must Methods.

        #region CAN Methods, The set of methods can be implemented

        // General function to get and set values
        public abstract object GetValue(DATASET enDataSet, int ObjectId);
        public abstract bool SetValue(DATASET enDataSet, int ObjectId, object Value);
        public abstract bool WriteValue(DATASET enDataSet, int ObjectId, object Value);

        // Start/Stop observe value
        public abstract void StartObserveValue(DATASET enDataSet, int ObjectId);
        public abstract void StopObserveValue(DATASET enDataSet, int ObjectId);

        // Callback functions for GUI read/write
        public abstract bool PreValidateGUIValue(DATASET enDataSet, int ObjectId, ref object Value);
        public abstract bool ValidateGUIValue(DATASET enDataSet, int ObjectId, object Value);
        public abstract bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value);

        // Menu control functions
        public abstract bool StartMenu(DATASET enDataSet, int ObjectId);
        public abstract bool ExitMenu(DATASET enDataSet, int ObjectId);
        public abstract bool EnterMenuObject(DATASET enDataSet, int MenuId, int ValueId);
        public abstract bool ExitMenuObject(DATASET enDataSet, int MenuId, int ValueId);

        // Function to get variables back from the base
        public abstract CWGenericDataType GetObject(DATASET enDataSet, int ValueId);

        public abstract bool ShowObject(DATASET enDataSet, int ValueId);

        // Function to get variables back from the base
        public abstract int GetIdByName(DATASET dataset, string VariableName);

        // Function to add variables from outside
        public abstract bool AddObject(int NewId, CWGenericDataType data, ObjectChanged ChangeCallBack);

        #endregion

        public CWBaseBusinessObject()
        {
        }

        // Reference to the communication interface object
        protected CWBaseComm CommModule
        {
            get; private set;
        }

        // Reference to the data management object
        public CWBaseDTM DTMModule
        {
            get; private set;
        }

        public Tracer.CWTracer Tracer
        {
            get; private set;
        }

        internal bool DatasetChanged
        {
            get;
            set;
        }

        public string DtmDataPath
        {
            get
            {
                // Falls back to an empty string while no DTM module is attached, that is before
                // InitializeComponents or after ReleaseComponents.
                if (this.DTMModule == null)
                {
                    return "";
                }
                else
                {
                    return this.DTMModule.DtmDataPath;
                }
            }
        }

        /// <summary>
        /// The references are stored before OnInitialized runs so the hook can already use
        /// DTMModule, CommModule and Tracer. An exception from the hook is logged and not rethrown,
        /// so the caller never sees it.
        /// </summary>
        internal void InitializeComponents(CWBaseDTM DtmStateMachine, CWBaseComm DtmCommunicationObject, Tracer.CWTracer Tracer)
        {
            this.Tracer = Tracer;
            this.DTMModule = DtmStateMachine;
            this.CommModule = DtmCommunicationObject;

            try
            {
                OnInitialized();
            }
            catch (System.Exception Except)
            {
                // Tracer here is the parameter, which hides the property of the same name; both
                // hold the same object at this point.
                Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, Except);
            }
        }

        internal void ReleaseComponents()
        {
            try
            {
                OnRelease();
            }
            catch (System.Exception Except)
            {
                // The tracer is still set here because it is cleared only below; a failing hook is
                // logged and the release goes on.
                this.Tracer.Exception(GenericBase.Tracer.TRACE_MODULE.GENERICBASE, Except);
            }

            // References are cleared only after OnRelease has run, so a derived release hook can
            // still reach the DTM, communication and tracer objects.
            this.DTMModule = null;
            this.CommModule = null;
            this.Tracer = null;
        }

        /// <summary>
        /// Hook for derived classes, called from InitializeComponents once the component references
        /// are set; the base does nothing.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        protected virtual void OnRelease()
        {
        }

        public virtual void InitializeDataSet(string DtmDeviceName)
        {
        }
    }


    [ComVisible(false)]
    public class CWBinaryAccessMgr : ICWBinaryDataAccessMgr
    {
        public CWBinaryAccessMgr()
        {
        }

        /// <summary>
        /// Reads the object's bytes and, for numeric objects only, passes them through
        /// BaseFunctions.ReverseByteArray when the host byte order differs from IsLittleEndian. A
        /// little-endian host with IsLittleEndian left at false takes the reverse path for every
        /// numeric object, while non-numeric data is returned as read.
        /// </summary>
        public byte[] ReadBinaryData(ICWBinaryObject pDataObject)
        {
            byte[] retval = pDataObject.ReadBinaryData();

            // Convert array to our internal opposite endianess
            if (pDataObject.IsNumeric && (BitConverter.IsLittleEndian != this.IsLittleEndian))
            {
                BaseFunctions.ReverseByteArray(retval);
            }

            return retval;
        }

        /// <summary>
        /// Applies the same numeric-only byte-order check as ReadBinaryData, but before the write,
        /// so the caller's array is handed to ReverseByteArray first.
        /// </summary>
        public void WriteBinaryData(ICWBinaryObject pDataObject, byte[] ByteArray)
        {
            // Convert array from our internal to the object endianess
            if (pDataObject.IsNumeric && (BitConverter.IsLittleEndian != this.IsLittleEndian))
            {
                BaseFunctions.ReverseByteArray(ByteArray);
            }

            pDataObject.WriteBinaryData(ByteArray);
        }

        /// <summary>
        /// Same as the two-argument overload, but also passes bSetAvailable on to the object's
        /// write.
        /// </summary>
        public void WriteBinaryData(ICWBinaryObject pDataObject, byte[] ByteArray, bool bSetAvailable)
        {
            // Convert array from our internal to the object endianess
            if (pDataObject.IsNumeric && (BitConverter.IsLittleEndian != this.IsLittleEndian))
            {
                BaseFunctions.ReverseByteArray(ByteArray);
            }

            pDataObject.WriteBinaryData(ByteArray, bSetAvailable);
        }

        /// <summary>
        /// Byte order the binary objects are treated as having. As an auto-property it stays false
        /// until set, which on a little-endian host means numeric data is reversed in both
        /// directions.
        /// </summary>
        public bool IsLittleEndian
        {
            get; set;
        }
    }
}
