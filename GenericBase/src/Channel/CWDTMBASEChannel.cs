/*
 * Holds the channels of a DTM and implements two channel kinds on top of the framework's channel
 * base classes. CWChannelCollection keeps channels in insertion order in a list and maps each name
 * to its list position. It serves lookups by name or by one-based position and passes Load and
 * Save on to every channel. CWCustomChannel answers variable reads, writes and GUI validation from
 * its own dataset first and forwards any id it does not hold to CustomBO. CWProcessChannel reports
 * and accepts FDT channel parameters as XML and persists the protection value that XML carries.
 */
using System;
using Jigfdt.Fdt100;
using System.Runtime.InteropServices;
using GenericBase.FdtStateMachine;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.DataBase;
using GenericBase.BusinessObject;
using GenericBase.BaseClasses.Xml;
using System.Xml;
using System.Collections;
using System.Resources;
using CWBASEINTERFACESLib;

namespace GenericBase.Channel
{
    public class CWChannelCollection : IFdtChannelCollection, IDisposable
    {
        /// <summary>
        /// Channels in insertion order. Its positions are what m_ChannelIndices stores, so removing
        /// or reordering entries would leave the index table stale.
        /// </summary>
        ArrayList m_ChannelCollection;
        /// <summary>
        /// Maps each channel name to its zero-based position in m_ChannelCollection.
        /// </summary>
        Hashtable m_ChannelIndices;
        CWBaseDTM m_DTMModule;
        Tracer.CWTracer m_Tracer;
        private bool _bDisposed;

        public CWChannelCollection(CWBaseDTM DTMModule)
        {
            this.m_DTMModule = DTMModule;
            this.m_Tracer = DTMModule.Tracer;
            this.m_ChannelCollection = new ArrayList();
            this.m_ChannelIndices = new Hashtable();
        }

        // Destructor
        ~CWChannelCollection()
        {
            // Finalizer path: false keeps the channels, which may already have been finalized,
            // from being touched; only the references are dropped.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Take yourself off of the finalization queue
            // to prevent finalization code from executing twice
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs at most once because of _bDisposed. Only an explicit Dispose disposes and clears
        /// the channels. Both paths null every field, after which Count reports 0 and no other
        /// member may be called.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (!this._bDisposed)
            {
                if (Disposing)
                {
                    foreach (CWBaseChannel Channel in this.m_ChannelCollection)
                    {
                        Channel.Dispose();
                    }
                    this.m_ChannelCollection.Clear();
                    this.m_ChannelIndices.Clear();
                }
                m_Tracer = null;
                m_DTMModule = null;
                m_ChannelCollection = null;
                m_ChannelIndices = null;
                _bDisposed = true;
            }
        }

        /// <summary>
        /// Enumerates in insertion order, the same order get_Item uses for its one-based positions.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return (System.Collections.IEnumerator)this.m_ChannelCollection.GetEnumerator();
        }

        public int Count
        {
            get
            {
                // Guards against use after Dispose, which nulls the list.
                if (this.m_ChannelCollection == null)
                {
                    return 0;
                }

                return this.m_ChannelCollection.Count;
            }
        }

        /// <summary>
        /// Accepts either a channel name or a one-based position, as COM collections expect. Only
        /// an argument whose runtime type is exactly string is looked up by name, and an unknown
        /// name yields null. Anything else is turned into text and parsed with Convert.ToInt16, so
        /// it must fit a short. With three channels, position 3 returns list element 2, while 0 or
        /// 4 raise a COMException.
        /// </summary>
        public IFdtChannel get_Item(ref object pvarIndex)
        {
            IFdtChannel retVal = null;

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceIn();
            }

            if (pvarIndex.GetType() == System.Type.GetType("System.String"))
            {
                // Try to get the object as name
                if (this.m_ChannelIndices.Contains(pvarIndex) == true)
                {
                    // Any exception from the index lookup or the cast is traced, and null is
                    // returned.
                    try
                    {
                        retVal = (IFdtChannel)this.m_ChannelCollection[(int)this.m_ChannelIndices[pvarIndex]];
                    }
                    catch (Exception Except)
                    {
                        if (this.m_Tracer.IsEnabled)
                        {
                            this.m_Tracer.Exception(Tracer.TRACE_MODULE.FDT, Except);
                        }
                    }
                }
            }
            else
            {
                // Try to get the object as index
                int nIndex = Convert.ToInt16(pvarIndex.ToString());

                if ((nIndex <= 0) || (nIndex > this.m_ChannelCollection.Count))
                {
                    throw new COMException("Index is less than one or greater as the length");
                }
                else
                {
                    // Get the object from the index
                    retVal = (IFdtChannel)this.m_ChannelCollection[nIndex - 1];
                }
            }

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceOut();
            }

            return retVal;
        }

        /// <summary>
        /// Rejects a name that is already registered by returning false. Otherwise ArrayList.Add
        /// returns the new element's zero-based position, which becomes the name's entry, keeping
        /// both tables in step. Adding A then B stores A→0 and B→1.
        /// </summary>
        public bool AddChannel(CWBaseChannel Channel)
        {
            bool ret = false;

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceIn();
            }

            if (this.m_ChannelIndices.Contains(Channel.ChannelName) == false)
            {
                try
                {
                    // Keep the channel in the vector
                    m_ChannelIndices.Add(Channel.ChannelName, m_ChannelCollection.Add(Channel));
                    ret = true;
                }
                catch (Exception Except)
                {
                    if (this.m_Tracer.IsEnabled)
                    {
                        this.m_Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, Except);
                    }
                }
            }

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceOut();
            }

            return ret;
        }

        /// <summary>
        /// Replaces the caller's array with a new one sized to the channel count, so name i matches
        /// position i+1 of get_Item.
        /// </summary>
        public void GetChannelNames(ref string[] strChannelNames)
        {
            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceIn();
            }

            strChannelNames = new string[this.m_ChannelCollection.Count];

            int i = 0;
            foreach (CWBaseChannel Channel in this.m_ChannelCollection)
            {
                strChannelNames[i++] = Channel.ChannelName;
            }

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceOut();
            }

            return;
        }

        /// <summary>
        /// Typed lookup by name that returns null for an unknown name instead of throwing.
        /// </summary>
        public CWBaseChannel Channel(string strChannelName)
        {
            CWBaseChannel ret = null;

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceIn();
            }

            if (this.m_ChannelIndices.Contains(strChannelName) == true)
            {
                try
                {
                    // Get channel from the collection
                    ret = (CWBaseChannel)m_ChannelCollection[((int)m_ChannelIndices[strChannelName])];
                }
                catch (Exception Except)
                {
                    if (this.m_Tracer.IsEnabled)
                    {
                        this.m_Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, Except);
                    }
                }
            }

            if (this.m_Tracer.IsEnabled)
            {
                this.m_Tracer.TraceOut();
            }

            return ret;
        }

        /// <summary>
        /// Load and Save pass the data to every channel in insertion order; each channel decides
        /// which keys it reads or writes.
        /// </summary>
        protected internal virtual void Load(Hashtable dict)
        {
            foreach (CWBaseChannel Channel in m_ChannelCollection)
            {
                Channel.Load(dict);
            }
        }

        protected internal virtual void Save(ResXResourceWriter xmlres)
        {
            foreach (CWBaseChannel Channel in m_ChannelCollection)
            {
                Channel.Save(xmlres);
            }
        }
    }

    public abstract class CWCustomChannel : CWChannel, ICWGUIConnProvider
    {
        public CWCustomChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule, bool bAsyncMode)
            : base(ChannelName, DTMModule, CommModule, BOModule, bAsyncMode)
        {
        }

        public CWCustomChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule, bool bAsyncMode, params string[] SupportedProtocols)
            : base(ChannelName, DTMModule, CommModule, BOModule, bAsyncMode, SupportedProtocols)
        {
        }

        /// <summary>
        /// Local variable store, searched before CustomBO and set only through SetDataSet. Most
        /// value members below use it without a null check, so a derived class must call SetDataSet
        /// before any value access.
        /// </summary>
        public CWBaseDataSet DataSet
        {
            get;
            private set;
        }
        /// <summary>
        /// Cached GUI connector, filled on the first request.
        /// </summary>
        private ICWGUIConnector m_UIConnector;

        protected void SetDataSet(CWBaseDataSet NewDataSet)
        {
            DataSet = NewDataSet;
        }

        /// <summary>
        /// Returns the local entry when DataSet holds the id, otherwise whatever CustomBO returns.
        /// enDataSet plays no part in the local lookup.
        /// </summary>
        public CWGenericDataType GetObject(DATASET enDataSet, int ObjectId)
        {
            // Search object local

            if (DataSet.Contains(ObjectId) == true)
            {
                return DataSet[ObjectId];
            }

            // Otherwise forward to the parent basebusinessobject
            return CustomBO.GetObject(enDataSet, ObjectId);
        }

        /// <summary>
        /// A local hit assigns InitValue rather than Value, unlike WriteValue and WriteGUIValue. It
        /// returns true for any local id, and otherwise CustomBO's result.
        /// </summary>
        public bool SetValue(DATASET enDataSet, int ValueId, Object newValue)
        {
            bool bRet = false;

            // Search in local thread
            if (DataSet.Contains(ValueId) == true)
            {
                // Change value and get correct representation by reading the value.
                DataSet[ValueId].InitValue = newValue;
                bRet = true;
            }
            else
            {
                // Change value on parent BO object
                bRet = CustomBO.SetValue(enDataSet, ValueId, newValue);
            }
            return bRet;
        }

        public Object GetValue(DATASET enDataSet, int ObjectId)
        {
            // Search object local
            if (DataSet.Contains(ObjectId) == true)
            {
                return DataSet[ObjectId].Value;
            }

            // Otherwise forward to the parent basebusinessobject
            return CustomBO.GetValue(enDataSet, ObjectId);
        }

        /// <summary>
        /// Assigns Value, not InitValue, on a local hit and returns true; other ids go to
        /// CustomBO.WriteValue.
        /// </summary>
        public virtual bool WriteValue(DATASET enDataSet, int ValueId, Object newValue)
        {
            bool bRet = false;

            // Search in local thread
            if (DataSet.Contains(ValueId) == true)
            {
                DataSet[ValueId].Value = newValue;
                bRet = true;
            }
            else
            {
                CustomBO.WriteValue(enDataSet, ValueId, newValue);
            }
            return bRet;
        }

        /// <summary>
        /// Pre-Validate a new GUI value (taking scaling into account)
        /// </summary>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool PreValidateGUIValue(DATASET enDataSet, int ObjectId, ref Object Value)
        {
            bool bRet = false;
            // Get local variable

            if (DataSet.Contains(ObjectId) == true)
            {
                // The id was just found in DataSet, so GetObject returns the dataset entry itself;
                // a null entry falls back to CustomBO.
                CWGenericDataType Variable = GetObject(enDataSet, ObjectId);

                // Value is passed by ref, so the caller gets the scaled value back. The final
                // check goes through the virtual ValidateGUIValue, so a derived class's rules see
                // the scaled value.
                if (Variable != null)
                {
                    // Divides the shown value by ScalingFactor in single precision and converts it
                    // to the variable's type: an int variable with factor 0.5 and input 25 becomes
                    // 50. Convert rounds to nearest with ties to even and throws OverflowException
                    // when the result does not fit, such as 300 for a byte; nothing here catches
                    // it. Unlisted types keep the value unscaled.
                    if (Variable.ScalingFactor != null)
                    {
                        // Scale the value before the validation begins
                        switch (Variable.DataType)
                        {
                            case DATATYPES.TYPE_BYTE:
                                Value = Convert.ToByte(Convert.ToSingle(Value) / Convert.ToSingle(Variable.ScalingFactor));
                                break;
                            case DATATYPES.TYPE_INT:
                                Value = Convert.ToInt32(Convert.ToSingle(Value) / Convert.ToSingle(Variable.ScalingFactor));
                                break;
                            case DATATYPES.TYPE_USHORT:
                                Value = Convert.ToUInt16(Convert.ToSingle(Value) / Convert.ToSingle(Variable.ScalingFactor));
                                break;
                            case DATATYPES.TYPE_SHORT:
                                Value = Convert.ToInt16(Convert.ToSingle(Value) / Convert.ToSingle(Variable.ScalingFactor));
                                break;
                            case DATATYPES.TYPE_FLOAT:
                                Value = Convert.ToSingle(Value) / Convert.ToSingle(Variable.ScalingFactor);
                                break;
                        }
                    }

                    // And do finally the validation check
                    bRet = ValidateGUIValue(enDataSet, ObjectId, Value);
                }
                else
                {
                    bRet = CustomBO.PreValidateGUIValue(enDataSet, ObjectId, ref Value);
                }
            }
            else
            {
                bRet = CustomBO.PreValidateGUIValue(enDataSet, ObjectId, ref Value);
            }
            return bRet;
        }

        /// <summary>
        /// Validate a new GUI value
        /// </summary>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public virtual bool ValidateGUIValue(DATASET enDataSet, int ObjectId, object Value)
        {
            // The base version accepts any value for an id held in DataSet and leaves other ids to
            // CustomBO.
            bool bRet = false;
            // Get local variable
            if (DataSet.Contains(ObjectId) == true)
            {
                bRet = true;
            }
            else
            {
                bRet = CustomBO.ValidateGUIValue(enDataSet, ObjectId, Value);
            }

            return bRet;
        }

        /// <summary>
        /// Write value from the GUI direct in an unscaled way
        /// </summary>
        /// <param name="ValueId"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public virtual bool WriteGUIValue(DATASET enDataSet, int ValueId, Object newValue)
        {
            bool bRet = false;

            // Search in local thread
            if (DataSet.Contains(ValueId) == true)
            {
                DataSet[ValueId].Value = newValue;
                bRet = true;
            }
            else
            {
                // Change value on parent BO object
                CustomBO.WriteGUIValue(enDataSet, ValueId, newValue);
            }
            return bRet;
        }

        /// <summary>
        /// Get the unique Id of a variable by its name
        /// </summary>
        /// <param name="VariableName"></param>
        /// <returns></returns>
        public int GetIdByName(string VariableName)
        {
            // Zero means not found. The local dataset is asked first, and CustomBO only when it
            // answers 0. With no DataSet the result is 0 and CustomBO is not asked.
            int _iId = 0;

            if (DataSet != null)
            {
                // Search in local thread
                _iId = DataSet.GetIdByName(VariableName);

                if (_iId == 0)
                {
                    // Change value on parent BO object
                    _iId = CustomBO.GetIdByName(VariableName);
                }
            }

            return _iId;
        }

        public ICWGUIConnector GetGuiConnector()
        {
            return this.HandlerICWGuiConnector_GetGuiConnector();
        }

        /// <summary>
        /// Taken from DTMModule.Components on first use and cached; while that yields null, each
        /// call asks again. It is virtual, so a derived channel can supply its own connector.
        /// </summary>
        protected virtual ICWGUIConnector HandlerICWGuiConnector_GetGuiConnector()
        {
            if (m_UIConnector == null)
            {
                m_UIConnector = DTMModule.Components;
            }

            return m_UIConnector;
        }


        /// <summary>
        /// Reads four entries per variable under keys made of the channel name directly followed by
        /// the variable name. Channel CH1 and variable Gain give CH1Gain, CH1Gain_VALIDITY,
        /// CH1Gain_HANDLING and CH1Gain_UNIT, matching Save. All four are read whatever
        /// MakePersistent says, with the current values passed to GetEntry as the third argument.
        /// </summary>
        internal override void Load(Hashtable dict)
        {
            if (DataSet != null)
            {
                foreach (DictionaryEntry entry in DataSet.DataHashTable)
                {
                    CWGenericDataType data = (CWGenericDataType)entry.Value;

                    // Create the name
                    string name = ChannelName + data.Name;

                    // Get value override default
                    data.Value = DTMModule.GetEntry(dict, name, data.Value);
                    data.Validity = (bool)DTMModule.GetEntry(dict, name + "_VALIDITY", data.Validity);
                    data.Handling = (HANDLING)DTMModule.GetEntry(dict, name + "_HANDLING", data.Handling);
                    data.Unit = (string)DTMModule.GetEntry(dict, name + "_UNIT", data.Unit);
                }
            }
        }

        internal override void Save(System.Resources.ResXResourceWriter xmlres)
        {
            if (DataSet != null)
            {
                foreach (DictionaryEntry entry in DataSet.DataHashTable)
                {
                    CWGenericDataType data = (CWGenericDataType)entry.Value;

                    // PERSISTENT.NOTHING variables are not written. Any other mode saves the value, and
                    // only ALL adds the validity, handling and unit entries.
                    if (data.MakePersistent != PERSISTENT.NOTHING)
                    {
                        // Create the name
                        string name = ChannelName + data.Name;

                        // Save value for restart
                        xmlres.AddResource(name, data.Value);

                        if (data.MakePersistent == PERSISTENT.ALL)
                        {
                            // Save additional informations
                            xmlres.AddResource(name + "_VALIDITY", data.Validity);
                            // Stored as an int; Load casts the entry back to HANDLING.
                            xmlres.AddResource(name + "_HANDLING", (int)data.Handling);
                            xmlres.AddResource(name + "_UNIT", data.Unit);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Process channel whose only extra state is the protectedByChannelAssignment value, exchanged
    /// through the parameter XML and persisted after the base channel data.
    /// </summary>
    public class CWProcessChannel : CWBaseChannel
    {
        /// <summary>
        /// Suffix of the persistence key; channel CH1 uses CH1_PROTBYCHASSIGN.
        /// </summary>
        private const string _cstrCHProtectID = "PROTBYCHASSIGN";
        private int m_ChannelProtection;

        public CWProcessChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule)
            : base(ChannelName, DTMModule, CommModule, BOModule)
        {
            // Starts at 0, the same default Load uses when no entry is stored.
            m_ChannelProtection = 0;
        }

        /// <summary>
        /// Builds the document by string concatenation. Version information comes from the DTM
        /// parameters, and tag, id and protection come from this channel. Number 0, float data
        /// type, output signal and a 32-bit address at bit 0 are fixed. strParameterPath and
        /// strProtocolId are not consulted.
        /// </summary>
        protected override void HandleIFdtChannel_GetChannelParameters(string strParameterPath, string strProtocolId, ref string strParams)
        {
            if (this.Tracer.IsEnabled)
            {
                this.Tracer.TraceIn();
            }

            strParams = "" +
            @"<?xml version=""1.0""?>" +
            @"<FDT xmlns=""x-schema:FDTProfibusChannelParameterSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"">" +
            @"<FDTChannelType>" +
            @"<fdt:VersionInformation name=""" + ChannelName + @""" vendor=""" + DTMModule.Parameter.Vendor + @""" version=""" + DTMModule.AssemblyVersion.ToString(3) + @""" date=""" + DTMModule.Parameter.Date.ToString("yyyy-MM-dd") + @"""/>" +
            @"</FDTChannelType>" +
            @"<FDTChannel fdt:tag=""" + ChannelTag + @""" fdt:id=""" + ChannelName + @""" protectedByChannelAssignment=""" + m_ChannelProtection.ToString() + @""" number=""0"" fdt:dataType=""float"" fdt:signalType=""output"">"+
            @"<DpAddress bitPosition=""0"" bitLength=""32""/>" +
            @"</FDTChannel>" +
            @"</FDT>";

            if (this.Tracer.IsEnabled)
            {
                this.Tracer.TraceOut();
            }
        }

        /// <summary>
        /// Accepts the document only if FDTChannel and its number, dataType, signalType,
        /// protectedByChannelAssignment and tag attributes all exist. Only protection and tag are
        /// taken over. The protection is stored before the tag is checked, so a document lacking
        /// only the tag still updates it but returns false.
        /// </summary>
        protected override bool HandleIFdtChannel_SetChannelParameters(string strParameterPath, string strProtocolId, string xmlDocument)
        {
            bool ret = false;

            if (this.Tracer.IsEnabled)
            {
                this.Tracer.TraceIn();
            }

            XmlSeeker seeker = new XmlSeeker(xmlDocument);

            try
            {
                XmlNode node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel");

                if (node != null)
                {
                    node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel/@number");

                    if (node != null)
                    {
                        node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel/@fdt:dataType");

                        if (node != null)
                        {
                            node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel/@fdt:signalType");

                            if (node != null)
                            {
                                node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel/@protectedByChannelAssignment");

                                if (node != null)
                                {
                                    // Parsed as a base-10 integer; non-numeric text throws into
                                    // the catch below, which returns false with the old value
                                    // kept.
                                    m_ChannelProtection = Convert.ToInt32(node.InnerText, 10);

                                    // Marks the DTM parameters as modified after each accepted
                                    // change, here and again after the tag.
                                    this.DTMModule.Parameter.SetTransientValidModified();

                                    node = seeker.SelectSingleNode("//x:FDT/x:FDTChannel/@fdt:tag");

                                    if (node != null)
                                    {
                                        this.ChannelTag = node.InnerText;

                                        this.DTMModule.Parameter.SetTransientValidModified();

                                        ret = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                ret = false;
            }

            if (this.Tracer.IsEnabled)
            {
                this.Tracer.TraceOut();
            }

            return ret;
        }

        /// <summary>
        /// Reads the protection after the base data, defaulting to "0". The stored entry is cast to
        /// string, which matches Save writing it with ToString.
        /// </summary>
        internal override void Load(Hashtable dict)
        {
            base.Load(dict);

            m_ChannelProtection = Convert.ToInt32((string)this.DTMModule.GetEntry(dict, this.ChannelName + "_" + _cstrCHProtectID, "0"), 10);
        }

        internal override void Save(ResXResourceWriter xmlres)
        {
            base.Save(xmlres);

            // Written as text to match the string cast in Load.
            xmlres.AddResource(this.ChannelName + "_" + _cstrCHProtectID, this.m_ChannelProtection.ToString());
        }
    }

}
