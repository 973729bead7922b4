using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using FdtBase.BusinessObject;
using FdtBase.General;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.DataBase;
using static FdtBase.General.ToolFunctions;

namespace CommDTM.Variables.BaseClasses
{
    /// <summary>
    /// Wraps one offline generic data object and, when the business object supports it, one online
    /// object. Visibility, read-only handling, unit and valid enums are kept in fields so they can
    /// be set before the objects exist; CreateGenericDataObject then applies them.
    /// </summary>
    public abstract class DataItem : FdtBase.General.BaseClass
    {
        #region Const/Readonly

        /// <summary>
        /// Passed to the offline object only, as its ExportVariable flag, when it is created.
        /// </summary>
        private readonly bool m_IsExportVariable;

        #endregion

        #region Class Data

        private List<int> m_InitialValidEnums;
        private float? m_DefaultScaleFactor;

        private string m_Unit = "";
        private bool m_IsVisible = true;
        private enumReadOnlyHandling m_ReadOnlyOffline = enumReadOnlyHandling.ReadWrite;
        /// <summary>
        /// Until communication is set, ReadOnlyOffline disables the online value;
        /// OnCommunicationSet enables it.
        /// </summary>
        private enumReadOnlyHandling m_ReadOnlyOnline = enumReadOnlyHandling.ReadOnlyOffline;

        #endregion
        #region Interface Implementation

        public string ApplicationDomain { get; set; } = "";

        public bool SupportResetToDefault { get; set; } = true;

        public string SemanticId { get; set; } = "";

        public bool ResetOnlineValueOnDisconnect { get; set; } = true;
        #endregion
        #region Constructor/Destructor

        protected DataItem(int id, string varname, object defaultvalue, bool ispersistent, object defaultvalueonline, bool isExportVariable)
            : base(null)
        {
            // DataType is read from the default value, so a null default makes DataType throw.
            DefaultValueObject = defaultvalue;
            DefaultValueOnlineObject = defaultvalueonline;

            Id = id;
            IsPersistent = ispersistent;
            Name = varname;
            // Only persistent items may take their default value from the database.
            SupportExternalDefaultValue = ispersistent;
            m_IsExportVariable = isExportVariable;
        }

        protected DataItem(Enum enumitem, object defaultvalue, bool ispersistent, object defaultvalueonline, bool isExportVariable)
            : base(null)
        {
            DefaultValueObject = defaultvalue;
            DefaultValueOnlineObject = defaultvalueonline;

            // The enum's numeric value becomes the Id and its member name becomes Name, so two
            // members with the same value get the same Id.
            Id = Convert.ToInt32(enumitem, CultureInfo.InvariantCulture);
            IsPersistent = ispersistent;
            Name = enumitem.ToString();
            SupportExternalDefaultValue = ispersistent;
            m_IsExportVariable = isExportVariable;
        }
        #endregion
        #region Tracer Interface Implementation
        /// <summary>
        /// Nothing is released here; the item holds no disposable resources of its own.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            return true;
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// Occurs when the value of the offline variable has changed
        /// </summary>
        public event Action<DataItem> OfflineItemChanged;

        /// <summary>
        /// Occurs when the value of the online variable has changed
        /// </summary>
        public event Action<DataItem> OnlineItemChanged;
        #endregion
        #region Properties
        /// <summary>
        /// .NET data type of this item
        /// </summary>
        public Type DataType => DefaultValueObject.GetType();

        /// <summary>
        /// Default scaling factor if the device does not support scaling
        /// </summary>
        public float DefaultScaleFactor
        {
            // Unset reads as 1.0, but IsDefaultScaleFactorSet still tells an explicit 1.0 from an
            // unset one; only a set factor scales defaults in SetDefaultValue.
            get => m_DefaultScaleFactor ?? 1.0f;
            set => m_DefaultScaleFactor = value;
        }

        /// <summary>
        /// Indicates whether the DefaultScaleFactor is set
        /// </summary>
        public bool IsDefaultScaleFactorSet => m_DefaultScaleFactor.HasValue;

        /// <summary>
        /// Gets the default value object
        /// </summary>
        public object DefaultValueObject { get; private set; }

        /// <summary>
        /// Gets the default online value object
        /// </summary>
        public object DefaultValueOnlineObject { get; private set; }

        /// <summary>
        /// Gets/sets the internal generic data object
        /// </summary>
        internal CWGenericDataType GenericDataObject { get; private set; }

        /// <summary>
        /// Gets/sets the internal generic data object for online
        /// </summary>
        internal CWGenericDataType GenericDataObjectOnline { get; private set; }

        /// <summary>
        /// Indicates whether this variable was written by the framework since its last readout
        /// </summary>
        public bool HasToBeWritten => GenericDataObject != null && GenericDataObject.Status == OBJECT_STATUS.TO_BE_WRITTEN;

        /// <summary>
        /// Unique ID of this variable
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Indicates whether this variable is to be written to the device
        /// </summary>
        public bool IsDeviceVariable { get; set; }

        /// <summary>
        /// True when this item is valid for device write
        /// </summary>
        public virtual bool IsValidForDeviceWrite => true;

        /// <summary>
        /// True when this item needs to be written during device readout (replyiscript)
        /// </summary>
        public bool IsPersistent { get; set; }

        /// <summary>
        /// Gets/sets the Visible handling. True is shown in UI, False is hidden from UI
        /// </summary>
        public bool IsVisible
        {
            get => m_IsVisible;
            set
            {
                // Stored first so that CreateGenericDataObject can apply the value to objects
                // created later.
                m_IsVisible = value;
                // Offline variable
                if (GenericDataObject != null)
                    GenericDataObject.Validity = m_IsVisible;

                // Online variable
                if (GenericDataObjectOnline != null)
                    GenericDataObjectOnline.Validity = m_IsVisible;
            }

        }

        /// <summary>
        /// True when communication for this variable is already set
        /// </summary>
        public bool IsCommunicationSet { get; private set; }

        /// <summary>
        /// gets the handling
        /// </summary>
        public bool IsEnabledOffline
        {
            get
            {
                // Only HANDLING.READWRITE reports true; any other handling, or no object yet,
                // reports false.
                var ispossible = false;
                if (GenericDataObject != null)
                    switch (GenericDataObject.Handling)
                    {
                        case HANDLING.READWRITE:
                            ispossible = true;
                            break;
                        case HANDLING.READONLY:
                            ispossible = false;
                            break;
                    }
                return ispossible;
            }
            set
            {
                // Unlike ReadOnlyOffline, this value is not remembered, so setting it before
                // CreateGenericDataObject has no effect.
                if (GenericDataObject == null) return;
                GenericDataObject.Handling = value ? HANDLING.READWRITE : HANDLING.READONLY;
            }
        }

        /// <summary>
        /// gets the handling
        /// </summary>
        public bool IsEnabledOnline
        {
            get
            {
                var ispossible = false;
                if (GenericDataObjectOnline != null)
                    switch (GenericDataObjectOnline.Handling)
                    {
                        case HANDLING.READWRITE:
                            ispossible = true;
                            break;
                        case HANDLING.READONLY:
                            ispossible = false;
                            break;
                    }
                return ispossible;
            }
            set
            {
                // Ignored and not remembered while no online object exists.
                if (GenericDataObjectOnline == null) return;

                GenericDataObjectOnline.Handling = value ? HANDLING.READWRITE : HANDLING.READONLY;
            }
        }

        /// <summary>
        /// Gets/sets the ReadOnly status in offline
        /// </summary>
        public enumReadOnlyHandling ReadOnlyOffline
        {
            get => m_ReadOnlyOffline;
            set
            {
                m_ReadOnlyOffline = value;
                if (GenericDataObject == null) return;
                // Only ReadOnly, or ReadOnlyOffline while communication is not set, disables
                // the object; every other value enables it. The result depends on
                // IsCommunicationSet at the time of the call.
                GenericDataObject.Handling = (value == enumReadOnlyHandling.ReadOnly ||
                        (value == enumReadOnlyHandling.ReadOnlyOffline && !IsCommunicationSet))
                        ? HANDLING.READONLY
                        : HANDLING.READWRITE;
            }
        }

        /// <summary>
        /// Gets/sets the ReadOnly status in online
        /// </summary>
        public enumReadOnlyHandling ReadOnlyOnline
        {
            get => m_ReadOnlyOnline;
            set
            {
                m_ReadOnlyOnline = value;
                if (GenericDataObjectOnline == null) return;
                // Same rule as ReadOnlyOffline, applied to the online object.
                GenericDataObjectOnline.Handling = (value == enumReadOnlyHandling.ReadOnly ||
                        (value == enumReadOnlyHandling.ReadOnlyOffline && !IsCommunicationSet))
                        ? HANDLING.READONLY
                        : HANDLING.READWRITE;
            }
        }

        /// <summary>
        /// Gets/sets a value whether this variable can be loaded from the database
        /// </summary>
        public bool SupportExternalDefaultValue { get; set; }

        /// <summary>
        /// Gets the name of this variable
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets/sets a value whether this parameter's offline value is to be reset to its default value upon releasing communication
        /// </summary>
        public bool ResetOfflineValueOnDisconnect { get; set; }

        /// <summary>
        /// The unit of the value. No unit conversion are supported, so it will not work if different units are used on the UI and inside DTM.
        /// </summary>
        public string Unit
        {
            get => m_Unit;
            set
            {
                // Only the offline object takes the unit; the online object is never updated here.
                // Set it before CreateGenericDataObject so the offline object is built with it.
                m_Unit = value;

                // Offline variable
                if (GenericDataObject != null)
                    GenericDataObject.Unit = value;
            }
        }

        /// <summary>
        /// Gets/sets the offline value of the data with the dotnet type of the data object
        /// </summary>
        public object ValueObject
        {
            // Requires CreateGenericDataObject to have run; before that the offline object is
            // null.
            get => GenericDataObject.Value;

            set => GenericDataObject.Value = value;
        }

        /// <summary>
        /// Gets/sets the online value of the data with the dotnet type of the data object. 
        /// This variable then can be used for online changeable parameters.
        /// </summary>
        public object ValueObjectOnline
        {
            get
            {
                // Reads return null and writes are ignored when the business object has no online
                // variables.
                return GenericDataObjectOnline == null ? null : GenericDataObjectOnline.Value;
            }

            set
            {
                if (GenericDataObjectOnline != null)
                {
                    GenericDataObjectOnline.Value = value;
                }
            }
        }

        /// <summary>
        /// This function can be called to force a different text on export dialog.
        /// </summary>
        public virtual string ExportValueString
        {
            get => ValueString;
            set => ValueString = value;
        }

        /// <summary>
        /// Gets/sets the value of the data as string
        /// </summary>
        public virtual string ValueString
        {
            get
            {
                // Floats are formatted with the invariant culture, so 1.5 gives "1.5" on every
                // system. Before creation the result is empty.
                var returnval = "";
                if (GenericDataObject != null)
                    returnval = GenericDataObject.DataType == DATATYPES.TYPE_FLOAT
                        ? GenericDataObject.Float.ToString(CultureInfo.InvariantCulture)
                        : GenericDataObject.String;
                return returnval;
            }
            set
            {
                if (GenericDataObject.DataType == DATATYPES.TYPE_FLOAT)
                {
                    // Text that does not convert to a float is swallowed, so the stored value
                    // stays as it was.
                    try
                    {
                        GenericDataObject.Value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // if not a float, 0.0 is within the GenericDataObject and will not be set
                    }
                }
                else
                {
                    GenericDataObject.Value = value;
                }
            }
        }

        #region ToShort

        /// <summary>
        /// Converts the given object to a short
        /// </summary>
        /// <param name="data">object that represents a short</param>
        /// <returns>converted value or 0</returns>
        public static short ToShort(object data)
        {
            var returnvalue = (short)0;

            if (data is string)
            {
                // A string must be only digits after trimming, so "-5" or "1.5" gives 0. "70000"
                // passes the pattern, overflows Int16 and also gives 0.
                if (Regex.IsMatch(((string)data).Trim(), "^[0-9]+$"))
                {
                    try
                    {
                        returnvalue = Convert.ToInt16(data, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        returnvalue = 0;
                    }
                }
            }
            else
            {
                // Other types go through Convert, so 3.7 becomes 4, null becomes 0, and 40000
                // overflows to 0.
                try
                {
                    returnvalue = Convert.ToInt16(data, CultureInfo.InvariantCulture);
                }
                catch
                {
                    returnvalue = 0;
                }
            }

            return returnvalue;
        }
        #endregion

        #region ToUShort

        /// <summary>
        /// Converts the given object for an unsigned short
        /// </summary>
        /// <param name="data">an object</param>
        /// <returns>converted value or 0</returns>
        public static ushort ToUShort(object data)
        {
            var returnvalue = (ushort)0;

            if (data is string)
            {
                // Digits only, so a sign is rejected; "70000" overflows UInt16 and gives 0.
                if (Regex.IsMatch(((string)data).Trim(), "^[0-9]+$"))
                {
                    try
                    {
                        returnvalue = Convert.ToUInt16(data, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        returnvalue = 0;
                    }
                }
            }
            else
            {
                try
                {
                    // A negative number such as -1 overflows UInt16 and gives 0.
                    returnvalue = Convert.ToUInt16(data, CultureInfo.InvariantCulture);
                }
                catch
                {
                    returnvalue = 0;
                }
            }

            return returnvalue;
        }
        #endregion
        #endregion
        #region Data Handling Operations

        /// <summary>
        /// Never use this function it is for framework handling
        /// </summary>
        /// <param name="value">state</param>
        internal void SetToBeWrittenState(bool value)
        {
            // Requires the offline object to exist.
            GenericDataObject.Status = value ? OBJECT_STATUS.TO_BE_WRITTEN : OBJECT_STATUS.DEFAULT;
        }

        /// <summary>
        /// Gets the offline or online value of the data with the dotnet type of the data object.
        /// </summary>
        public object GetValue(DATASET dataset)
        {
            // The online dataset requires an online object; unlike ValueObjectOnline, there is no
            // null check here.
            return dataset == DATASET.OFFLINE
                ? GenericDataObject.Value
                : GenericDataObjectOnline.Value;
        }

        /// <summary>
        /// Creates the generic data object depending on the current data propertylist item
        /// </summary>
        /// <param name="bo">The businessobject on which make this objectt</param>
        internal void CreateGenericDataObject(BaseDataItemBo bo)
        {
            // May run only once per item; a second call throws.
            if (GenericDataObject != null)
                throw new InvalidOperationException("GenericDataObject " + Name + " already created");

            GenericDataObject = new CWGenericDataType(Name, DefaultValueObject, Unit, IsPersistent ? PERSISTENT.VALUE : PERSISTENT.NOTHING)
            {
                ExportVariable = m_IsExportVariable
            };

            // This callback can receive changes from either dataset; OnGenericDataObjectChanged
            // tells them apart by DataSet.
            ObjectChanged changed = OnGenericDataObjectChanged;

            // The offline object must be registered under Id before the online counterpart can be
            // fetched by the same Id.
            bo.AddObject(Id, GenericDataObject, changed);

            if (bo.SupportOnlineVariables)
            {
                GenericDataObjectOnline = bo.GetObject(DATASET.ONLINE, Id);
                // A null online default leaves the online object with whatever value the business
                // object gave it.
                if (DefaultValueOnlineObject != null)
                    GenericDataObjectOnline.Value = DefaultValueOnlineObject;
            }

            // Pushes the settings stored before creation onto the new objects. These must run
            // after both objects exist, and the read-only setters use the current
            // IsCommunicationSet.
            IsVisible = m_IsVisible;
            ReadOnlyOffline = m_ReadOnlyOffline;
            ReadOnlyOnline = m_ReadOnlyOnline;

            //Only set when something is given
            if (m_InitialValidEnums != null)
                GenericDataObject.SetValidEnums(m_InitialValidEnums.ToArray());

            // Called last so that overrides see fully configured objects.
            OnInitialized();
        }

        /// <summary>
        /// Notifies this parameter that the communication channel has been opened
        /// </summary>
        public virtual void OnCommunicationSet()
        {
            // Set first so that read-only setters called afterwards, for example from overrides,
            // treat communication as open.
            IsCommunicationSet = true;

            // Offline Variable
            if (GenericDataObject != null)
            {
                // While connected, ReadOnlyOnline is disabled and ReadOnlyOffline is enabled;
                // ReadOnly and ReadWrite keep their current handling.
                if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOnline)
                    GenericDataObject.Handling = HANDLING.READONLY;
                else if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOffline)
                    GenericDataObject.Handling = HANDLING.READWRITE;
            }

            // Online Variable
            if (GenericDataObjectOnline == null) return;
            if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOnline)
                GenericDataObjectOnline.Handling = HANDLING.READONLY;
            else if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOffline)
                GenericDataObjectOnline.Handling = HANDLING.READWRITE;
        }

        /// <summary>
        /// Notifies this parameter that communication has been released
        /// </summary>
        public virtual void OnCommunicationReleased()
        {
            // Reverses OnCommunicationSet: ReadOnlyOnline is enabled again and ReadOnlyOffline is
            // disabled.
            IsCommunicationSet = false;
            if (GenericDataObject != null)
            {
                // Offline Variable
                if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOnline)
                    GenericDataObject.Handling = HANDLING.READWRITE;
                else if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOffline)
                    GenericDataObject.Handling = HANDLING.READONLY;

                // Off by default, so offline values survive a disconnect unless the item asks
                // otherwise.
                if (ResetOfflineValueOnDisconnect)
                    ValueObject = DefaultValueObject;
            }

            if (GenericDataObjectOnline != null)
            {
                // Online Variable
                if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOnline)
                    GenericDataObjectOnline.Handling = HANDLING.READWRITE;
                else if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOffline)
                    GenericDataObjectOnline.Handling = HANDLING.READONLY;

                // On by default; the online value goes back to its online default, which may be
                // null.
                if (ResetOnlineValueOnDisconnect)
                    ValueObjectOnline = DefaultValueOnlineObject;
            }
        }

        /// <summary>
        /// Occurs when the value of Generic Data Object changed
        /// </summary>
        /// <param name="dataobject">the object that changes</param>
        private void OnGenericDataObjectChanged(CWGenericDataType dataobject)
        {
            //test if this is the localobject
            if (dataobject.DataSet == DATASET.OFFLINE)
            {
                // Offline changes are reported with frompersistentdata false. The overridable hook
                // runs before external subscribers.
                OnItemChanged(false);
                OfflineItemChanged?.Invoke(this);
            }
            else
            {
                OnOnlineItemChanged();
                OnlineItemChanged?.Invoke(this);
            }
        }
        #endregion
        #region Functions for Overriding
        protected virtual void OnInitialized()
        {
            // empty for overriding
        }

        /// <summary>
        /// Occurs when the value of the data has changed
        /// </summary>
        /// <param name="frompersistentdata">true if the item has changed while using persistent data (not reliable for downloads)</param>
        public virtual void OnItemChanged(bool frompersistentdata)
        {
            // empty for overriding
        }

        /// <summary>
        /// Occurs when the value of the data has changed on the device
        /// </summary>
        public virtual void OnOnlineItemChanged()
        {
            // empty for overriding
        }

        /// <summary>
        /// occurs when the userinterface item has changed the value
        /// </summary>
        public virtual void OnUIItemChanged()
        {
            // empty for overriding
        }

        /// <summary>
        /// Occurs when the language ist changed
        /// </summary>
        public virtual void OnLanguageChanged()
        {
            // empty for overriding
        }

        /// <summary>
        /// Prepares this parameter for releasing the communication
        /// </summary>
        /// <returns>True</returns>
        public virtual bool PrepareToReleaseCommunication()
        {
            // empty for overriding
            return true;
        }
        #endregion
        #region External Operations

        /// <summary>
        /// Sets the offline or online value of the data with the dotnet type of the data object.
        /// </summary>
        public void SetValue(DATASET dataset, object value)
        {
            if (dataset == DATASET.OFFLINE)
                GenericDataObject.Value = value;
            else
                GenericDataObjectOnline.Value = value;
        }

        /// <summary>
        /// sets the default value of this variable
        /// </summary>
        /// <param name="value">the to set default value</param>
        public virtual void SetDefaultValue(object value)
        {
            // Only string defaults are converted; other values are stored unchanged. Data types
            // not listed here keep the string as is. Requires the offline object to exist.
            if (value is string)
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (GenericDataObject.DataType)
                {
                    case DATATYPES.TYPE_FLOAT:
                        // With a factor set, "2.5" and a factor of 10 give 25.0.
                        value = ToUltraFloat(value.ToString());

                        if (IsDefaultScaleFactorSet)
                            value = DefaultScaleFactor * (float)value;

                        break;
                    case DATATYPES.TYPE_INT:
                        value = ToInt((string)value);
                        break;
                    case DATATYPES.TYPE_BYTE:
                        value = ToByte((string)value);
                        break;
                    case DATATYPES.TYPE_SHORT:
                        value = ToShort(value);
                        break;
                    case DATATYPES.TYPE_USHORT:
                        value = ToUShort(value);
                        break;
                }

            // Both the stored default and the object's init value are replaced, so a later reset
            // on disconnect uses the new default.
            DefaultValueObject = value;

            GenericDataObject.InitValue = value;
        }

        /// <summary>
        ///  sets the possible numeric values of this variable
        /// </summary>
        /// <param name="validenums">all possible values of this variable</param>
        public void SetValidEnums(params int[] validenums)
        {
            // Before creation, values are kept for CreateGenericDataObject; a null or empty list
            // is ignored and keeps any earlier list.
            if (GenericDataObject == null)
            {
                if (validenums != null && validenums.Length != 0)
                    m_InitialValidEnums = new List<int>(validenums);
            }
            else
            {
                // After creation, the values are passed on unchanged, including null or empty
                // ones.
                GenericDataObject.SetValidEnums(validenums);
            }
        }
        #endregion
    }
    /// <summary>
    /// Typed view over DataItem. Every getter unboxes with (T), so the stored object must be
    /// exactly of type T; a null value with a value-type T throws.
    /// </summary>
    public class DataItem<T> : DataItem
    {
        #region Constructor
        public DataItem(int id, string varname, T defaultvalue, bool ispersistent, T defaultvalueonline, bool isExportVariable) :
            base(id, varname, defaultvalue, ispersistent, defaultvalueonline, isExportVariable)
        {
        }

        /// <summary>  Initializes a new instance of the <see cref="DataItem{T}" /> class.</summary>
        /// <param name="id">The unique id.</param>
        /// <param name="varname">The variable name.</param>
        /// <param name="defaultvalue">The default value.</param>
        /// <param name="ispersistent">The is persistent.</param>
        /// <param name="isExportVariable">Set to true if the export variable is not the common value of the DTM.</param>
        public DataItem(int id, string varname, T defaultvalue, bool ispersistent = true, bool isExportVariable = false) :
            base(id, varname, defaultvalue, ispersistent, defaultvalue, isExportVariable)
        {
        }

        /// <summary>
        /// Id and Name come from the enum member, and the online default equals the offline
        /// default.
        /// </summary>
        public DataItem(Enum enumitem, T defaultvalue, bool ispersistent, bool isExportVariable) :
            base(enumitem, defaultvalue, ispersistent, defaultvalue, isExportVariable)
        {
        }

        public DataItem(Enum enumitem, T defaultvalue, bool ispersistent, T defaultvalueonline, bool isExportVariable)
            : base(enumitem, defaultvalue, ispersistent, defaultvalueonline, isExportVariable)
        {
        }
        #endregion
        #region Functions to Implement
        /// <summary>
        /// Gets the default value of this item
        /// </summary>
        public T DefaultValue => (T)DefaultValueObject;

        public T DefaultValueOnline => (T)DefaultValueOnlineObject;

        /// <summary>
        /// Gets/sets the offline value of this item
        /// </summary>
        public T Value
        {
            get => (T)ValueObject;
            set => ValueObject = value;
        }

        /// <summary>
        /// Gets/sets the online value of this item
        /// </summary>
        public T ValueOnline
        {
            get => (T)ValueObjectOnline;
            set => ValueObjectOnline = value;
        }
        #endregion
    }
}
