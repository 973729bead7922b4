using System;
using System.Collections;
using System.Runtime.InteropServices;
using FdtBase.BusinessObject;
using FdtBase.General;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.DataBase;
using GenericBase.Tracer;

namespace FdtBase.Cmds
{
    /// <summary>
    /// Baseclass for all commands designed to read from and write to a device.
    /// <para>
    /// Classes derived from this class will provide some common functionality used by communication related command
    /// </para>
    /// </summary>
    [ComVisible(false)]
    public abstract class BaseCmd : BaseClass
    {
        /// <summary>
        /// Hashtable to translate all originated from <see cref="CmdEnumTranslator"/> objects
        /// </summary>
        private Hashtable m_EnumTranslatorHash;

        /// <summary>
        /// Execute read out the variable values from the device
        /// </summary>
        /// <param name="commref">communication reference</param>
        public abstract BaseTransactionInfo GetReadTransaction(string commref);

        /// <summary>
        /// Download the variable values from the device
        /// </summary>
        /// <param name="commref">communication reference</param>
        public abstract BaseTransactionInfo GetWriteTransaction(string commref);

        /// <summary>
        /// Data set type DD or DEVICE
        /// </summary>
        protected DATASET Dataset { get; set; } = DATASET.OFFLINE;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bo">Businessobject the command belongs to</param>
        /// <param name="hashkey"><see cref="Hashkey"/></param>
        /// <param name="var">optional CommandVar (DEVICE_VAR)</param>
        /// <param name="vars">optional array of<see cref="Dataset.DEVICE_VAR"/></param>
        protected BaseCmd(BaseBo bo, string hashkey,
            int var, params int[] vars)
            : base(bo.Tracer)
        {
            Bo = bo;
            Hashkey = hashkey;
            VarList = new ArrayList();

            // A var of zero or less means "no single variable" and is skipped. For example, (bo,
            // "k", 0, 5, 7) gives VarList {5, 7}, and (bo, "k", 3) gives {3}.
            if (var > 0)
            {
                VarList.Add(var);
            }

            // A null vars array is tolerated and adds nothing.
            if (vars != null)
            {
                // Order is kept, with var first and then vars, and GetObject indexes follow it.
                // Duplicates are not removed.
                for (int i = 0; i < vars.Length; i++)
                {
                    VarList.Add(vars[i]);
                }
            }

            m_EnumTranslatorHash = new Hashtable();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            // After this VarList is null, and any later read or write response handling throws
            // NullReferenceException.
            Bo = null;
            VarList = null;
            m_EnumTranslatorHash = null;
            return true;
        }

        /// <summary>
        /// Indicator, if downloading of this command is supported 
        /// </summary>
        public virtual bool DownloadSupported => true;

        /// <summary>
        /// An identifier of the command
        /// </summary>
        public string Hashkey { get; }

        /// <summary>
        /// List of id's of variables the command handles
        /// </summary>
        public ArrayList VarList { get; private set; }

        /// <summary>
        /// Businessobject
        /// </summary>
        protected BaseBo Bo { get; private set; }

        /// <summary>
        /// Event executed when response data has been read out
        /// </summary>
        public event DelegateOnCmdReadResponse OnCmdReadResponse;

        /// <summary>
        /// Add a translator, useful for enumeration variables
        /// </summary>
        /// <param name="name">name of translator</param>
        /// <param name="defaultenum">default value to return, if unknown enumeration irids used</param>
        /// <param name="defaultvalue">default value to return, if unknown enumvalue is used</param>
        /// <returns>the <see cref="CmdEnumTranslator"/></returns>
        protected CmdEnumTranslator AddEnumTranslator(string name,
            int defaultenum, string defaultvalue)
        {
            CmdEnumTranslator r = new CmdEnumTranslator(Tracer,
                name, defaultenum, defaultvalue);
            // Hashtable.Add throws ArgumentException for a name already added and
            // ArgumentNullException for a null name, so each translator name must be unique.
            m_EnumTranslatorHash.Add(name, r);
            return r;
        }

        /// <summary>
        /// Provide value of enumeration
        /// </summary>
        /// <param name="name">name of translator</param>
        /// <param name="enumid">enumeration identifier</param>
        /// <returns>value</returns>
        /// <remarks>Translator must be added before using <see cref="AddEnumTranslator"/></remarks>
        protected string GetEnumValue(string name, int enumid)
        {
            string r = "";
            // An unknown translator name yields an empty string, not the translator's default
            // value.
            if (m_EnumTranslatorHash.ContainsKey(name))
            {
                r = ((CmdEnumTranslator)m_EnumTranslatorHash[name]).GetEnumValue(enumid);
            }
            return r;
        }

        /// <summary>
        /// Provide enumeration id of enumeration value
        /// </summary>
        /// <param name="name">name of translator</param>
        /// <param name="value">enumeration value</param>
        /// <returns>enumeration identifier</returns>
        /// <remarks>Translator must be added before using <see cref="AddEnumTranslator"/>	</remarks>
        protected int GetEnumId(string name, string value)
        {
            int r = 0;
            // An unknown translator name yields 0, not the translator's default enum.
            if (m_EnumTranslatorHash.ContainsKey(name))
            {
                r = ((CmdEnumTranslator)m_EnumTranslatorHash[name]).GetEnumId(value);
            }
            return r;
        }

        /// <summary>
        /// Gets the data component of the command/variable
        /// </summary>
        /// <param name="varindex">Index of the variable within the command</param>
        /// <returns>data or null</returns>
        /// <remarks>Command must have only one variable add for using this function</remarks>
        protected CWGenericDataType GetObject(int varindex)
        {
            CWGenericDataType r = null;
            // An index outside VarList returns null instead of throwing.
            if (varindex >= 0 && varindex < VarList.Count)
            {
                // This reads from the current Dataset, which during OnReadTransactionResponse is
                // the dataset of the response.
                r = Bo.GetObject(Dataset, (int)VarList[varindex]);
            }

            return r;
        }

        /// <summary>
        /// Returns the data which shall be write to the device
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] GetCmdData()
        {
            return null;
        }

        /// <summary>
        /// Used to provide the data that has been read out from the device in the businesso bject format
        /// </summary>
        /// <param name="info">transaction response information</param>
        /// <returns>true if handled</returns>
        protected virtual bool SetCmdData(BaseTransactionInfo info)
        {
            return false;
        }

        /// <summary>
        /// Called by the businessobject when a read response has been received
        /// </summary>
        /// <param name="dataset">dataset of command handled</param>
        /// <param name="info">information of result of transaction</param>
        /// <returns>true if data has been handled successfully</returns>
        public bool OnReadTransactionResponse(DATASET dataset, BaseTransactionInfo info)
        {
            bool res = false;
            // On a communication error nothing is handed to the business object and the flags keep
            // their state.
            if (info.CommError == COMMUNICATION_ERROR.NONE)
            {
                bool ret = true;
                // The lock keeps concurrent responses from seeing each other's temporary Dataset.
                // The swap below lets SetCmdData and GetObject work on the dataset of the response
                // instead of the command's own.
                lock (this)
                {
                    if (dataset != Dataset)
                    {
                        DATASET oldDataset = Dataset;
                        Dataset = dataset;
                        try
                        {
                            ret = SetCmdData(info);
                        }
                        finally
                        {
                            // The finally restores the command's dataset even if SetCmdData
                            // throws, so later calls are not left on the response's dataset.
                            Dataset = oldDataset;
                        }
                    }
                    else
                    {
                        ret = SetCmdData(info);
                    }
                }
                res = ret;

                // only set updateflag for DataStorage, in case the value has been read
                // from the Device.
                if (dataset == DATASET.OFFLINE && ret)
                {
                    for (int i = 0; i < VarList.Count; i++)
                    {
                        Bo.ResetBoValueToBeWrittenState((int)VarList[i]);
                    }
                }
            }
            // Subscribers are notified on every response, including communication errors. In that
            // case the result is false and SetCmdData is never called.
            OnCmdReadResponse?.Invoke(this, res);

            return res;
        }

        /// <summary>
        /// Called by the businessobject when a read response has been received
        /// </summary>
        /// <param name="info">information of result of transaction</param>
        /// <returns>true if data has been handled successfully</returns>
        public bool OnReadTransactionResponse(BaseTransactionInfo info)
        {
            // This uses the command's own dataset, so no temporary swap takes place.
            return OnReadTransactionResponse(Dataset, info);
        }

        /// <summary>
        /// Called by the businessobject when a write response has been received
        /// </summary>
        /// <param name="info">informaion of result of transaction</param>
        /// <returns>true if data has been handled successfully</returns>
        public bool OnWriteTransactionResponse(BaseTransactionInfo info)
        {
            bool res = false;
            // A failed write keeps every variable marked as to be written, so its value stays
            // pending.
            if (info.CommError == COMMUNICATION_ERROR.NONE)
            {
                res = true;
                // A successful write clears the flag of every variable in VarList, whatever
                // Dataset is set.
                for (int i = 0; i < VarList.Count; i++)
                {
                    Bo.ResetBoValueToBeWrittenState((int)VarList[i]);
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Translator to be used by derived classes of <see cref="BaseCmd"/> to handle 
    /// enumeration values
    /// </summary>
    [ComVisible(false)]
    public class CmdEnumTranslator : BaseClass
    {
        /// <summary>
        /// contains all enumid for each value
        /// </summary>
        private Hashtable m_ToValueHash;

        /// <summary>
        /// contains all value for each enumid
        /// </summary>
        private Hashtable m_ToEnumHash;

        /// <summary>
        /// Default value to return
        /// </summary>
        private readonly int m_DefaultEnum;

        /// <summary>
        /// Default value to return
        /// </summary>
        private readonly string m_DefaultValue;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tracer">class to trace all exceptions</param>
        /// <param name="name">name of translator</param>
        /// <param name="defaultenum">default value to return, if unknown enumeration irids used</param>
        /// <param name="defaultvalue">default value to return, if unknown enumvalue is used</param>
        internal CmdEnumTranslator(CWTracer tracer, string name,
                    int defaultenum, string defaultvalue)
            : base(tracer)
        {
            Name = name;
            m_DefaultEnum = defaultenum;
            m_DefaultValue = defaultvalue;
            m_ToEnumHash = new Hashtable();
            m_ToValueHash = new Hashtable();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            m_ToEnumHash = null;
            m_ToValueHash = null;
            return true;
        }

        /// <summary>
        /// Add new value and enumeration pair
        /// </summary>
        public void AddItem(int enumid, string value)
        {
            // Both maps must stay one-to-one. A value or enumid already present makes
            // Hashtable.Add throw ArgumentException, and a null value throws
            // ArgumentNullException.
            m_ToEnumHash.Add(value, enumid);
            m_ToValueHash.Add(enumid, value);
        }

        /// <summary>
        /// Returns the enumeration id for a given value
        /// </summary>
        public int GetEnumId(string value)
        {
            int r = m_DefaultEnum;
            // Hashtable.ContainsKey throws ArgumentNullException for a null value. Any other
            // unknown value returns m_DefaultEnum.
            if (m_ToEnumHash.ContainsKey(value))
            {
                r = (int)m_ToEnumHash[value];
            }
            return r;
        }

        /// <summary>
        /// Returns the value for a given enumeration id
        /// </summary>
        public string GetEnumValue(int enumid)
        {
            string r = m_DefaultValue;
            // An id never added returns m_DefaultValue.
            if (m_ToValueHash.ContainsKey(enumid))
            {
                r = (string)m_ToValueHash[enumid];
            }
            return r;
        }

        /// <summary>
        /// Access to name
        /// </summary>
        public string Name { get; }
    }
}
