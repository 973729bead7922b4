/*
 * Manages up to two data sets of generic data objects, online and offline, for one business
 * object, and routes reads, writes, GUI validation, enable and visibility state, persistence, XML
 * export and import, and documentation text through them. A subclass installs the sets with
 * SetDataSet, and only then does AddObject or AddObjectInternal store anything: the online set
 * gets a copy of each object and the offline set gets the caller's instance under the same id.
 * Offline objects marked PERSISTENT.VALUE or ALL get change callbacks that call
 * DTMModule.Parameter.SetTransientValidModified, and OnRelease removes them again. Persisted and
 * exported entries are matched by object name.
 */
using System;
using System.Collections;              // for hashtable
using System.Resources;                // for Resource Writer
using System.Runtime.InteropServices;
using GenericBase.BaseClasses;
using GenericBase.DataBase;
using GenericBase.Tracer;
using GenericBase.BaseClasses.Xml;
using System.Xml;
using JobManagement;

 
namespace GenericBase.BusinessObject
{
	[ComVisible(false)]
	public abstract class CWCustomBusinessObject : CWBaseBusinessObject
	{
		/// <summary>
		/// Persistence keys are this prefix, then the integer value of the DATASET member, then "_"
		/// and the object name. For a set whose integer value is 1 and a variable named Speed, the
		/// key is _MAIN_1_Speed, and PERSISTENT.ALL adds _MAIN_1_Speed_VALIDITY,
		/// _MAIN_1_Speed_HANDLING and _MAIN_1_Speed_UNIT. LoadPersistentData and SavePersistentData
		/// must build keys the same way.
		/// </summary>
		const string CMAINPERSISTPREFIX = "_MAIN_";   // prefix for persistent records

		//Data Sets 
		private readonly CWBaseDataSet[] m_DataSet;

        //Data Access
        ICWBinaryDataAccessMgr _BinaryDataAccessManager;
        /// <summary>
        /// The manager is created on the first read of the property, and the same instance is
        /// returned after that.
        /// </summary>
        public ICWBinaryDataAccessMgr BinaryDataAccessManager
        {
            get
            {
                if (_BinaryDataAccessManager == null)
                    _BinaryDataAccessManager = new CWBinaryAccessMgr();
                return _BinaryDataAccessManager;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
		public CWCustomBusinessObject()
		{
			// One slot per DATASET member, indexed by its integer value. Both slots stay null
			// until SetDataSet fills them, so objects added before then are stored nowhere.
			m_DataSet = new CWBaseDataSet[2];
		}
        /// <summary>
        /// Business Logic Destructor 
        /// </summary>
		protected override void OnRelease()
		{
			// Removes the same delegate combinations that the add methods attach, chosen by
			// MakePersistent in the same way. Fresh delegate instances are built here, and .NET
			// delegates for the same method on the same target compare equal.
			for(int i=0; i<m_DataSet.Length; i++)
			{
				if(m_DataSet[i] != null)
				{					
					foreach (DictionaryEntry objectEntry in m_DataSet[i].DataHashTable)
					{
						CWGenericDataType objectData = (CWGenericDataType)objectEntry.Value;
						if(objectData.MakePersistent == PERSISTENT.VALUE)
						{
							objectData.RemoveValueDelegate(new ValueChanged(OnDatasetChanged));
						}
						else if(objectData.MakePersistent == PERSISTENT.ALL)
						{
							objectData.RemoveValueDelegate(new ValueChanged(OnDatasetChanged));
							objectData.RemoveUnitDelegate(new UnitChanged(OnDatasetUnitChanged));
							objectData.RemoveHandlingDelegate(new HandlingChanged(OnDatasetHandlingChanged));
							objectData.RemoveValidityDelegate(new ValidityChanged(OnDatasetValidityChanged));
						}
					}
				}
			}
		}

        /// <summary>
        /// Get DataSet
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <returns></returns>
		public CWBaseDataSet DataSet(DATASET enDataSet) 
		{ 
			// Returns null for a slot that SetDataSet has not filled. GetValue, SetValue,
			// WriteValue, WriteGUIValue and GetObject call Contains on the result without a null
			// check, so they require that set to be installed.
			return m_DataSet[(int)enDataSet]; 
		}
        /// <summary>
        /// Value Delegate 
        /// </summary>
        /// <param name="newValue"></param>
		internal void OnDatasetChanged(object newValue)
		{
			// This handler and the three below ignore the new value and only flag the parameter
			// state as modified. They are attached only to offline objects whose MakePersistent is
			// VALUE or ALL.
			DTMModule.Parameter.SetTransientValidModified();
		}
        /// <summary>
        /// UnitCallback
        /// </summary>
        /// <param name="newValue"></param>
		internal void OnDatasetUnitChanged(string newValue)
		{
			DTMModule.Parameter.SetTransientValidModified();
		}
        /// <summary>
        /// HandlingCallback
        /// </summary>
        /// <param name="newValue"></param>
		internal void OnDatasetHandlingChanged(HANDLING newValue)
		{
			DTMModule.Parameter.SetTransientValidModified();
		}
        /// <summary>
        /// ValidityCallback
        /// </summary>
        /// <param name="newValue"></param>
		internal void OnDatasetValidityChanged(bool newValue)
		{
			DTMModule.Parameter.SetTransientValidModified();
		}
        /// <summary>
        /// GetValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <returns></returns>
		public override object GetValue(DATASET enDataSet, int ObjectId)
		{
			// Returns the stored data object itself, just as GetObject does, not its Value. An
			// unknown id gives null.
			if(!DataSet(enDataSet).Contains(ObjectId))
			{
				return null;
			}
			else
			{
				return DataSet(enDataSet)[ObjectId];
			}
		}
        /// <summary>
        /// SetValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
		public override bool SetValue(DATASET enDataSet, int ObjectId, object Value)
		{
			bool bReturn = false;

			if(DataSet(enDataSet).Contains(ObjectId))
			{
				// SetValue assigns InitValue, while WriteValue and WriteGUIValue assign Value. All
				// three return false, and change nothing, when the id is absent.
				DataSet(enDataSet)[ObjectId].InitValue = Value;
				bReturn = true;
			}
			return bReturn;
		}
        /// <summary>
        /// WriteValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
		public override bool WriteValue(DATASET enDataSet, int ObjectId, object Value)
		{
			bool bReturn = false;

			if(DataSet(enDataSet).Contains(ObjectId))
			{
				DataSet(enDataSet)[ObjectId].Value = Value;
				bReturn = true;
			}
			return bReturn;
		}
        /// <summary>
        /// StartObserveValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
		public override void StartObserveValue(DATASET enDataSet, int ObjectId)
		{
        }
        /// <summary>
        /// StopObserveValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
		public override void StopObserveValue(DATASET enDataSet, int ObjectId)
		{
		}

        /// <summary>
        /// PreValidateGUIValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
		public override bool PreValidateGUIValue(DATASET enDataSet, int ObjectId,ref object Value)
		{
			// Turns a GUI value into the stored form and then validates it, and the converted
			// value goes back to the caller through ref. A numeric value is divided by
			// ScalingFactor and converted to the object's type. For example, with TYPE_INT and
			// factor 0.1, an input of 12.5 gives 125, since Convert.ToInt32 rounds to the nearest
			// integer. Data types not listed in the switch keep the value unscaled. The method
			// returns false when the id is unknown.
			bool bReturn = false;
			CWGenericDataType objectData = GetObject(enDataSet, ObjectId);
			if(objectData != null)
			{
				if(objectData.ScalingFactor != null)
				{                    
					switch(objectData.DataType)
					{
						case DATATYPES.TYPE_BYTE:
							Value = Convert.ToByte(Convert.ToSingle(Value)/Convert.ToSingle(objectData.ScalingFactor));
							break;					
						case DATATYPES.TYPE_INT:
							Value = Convert.ToInt32(Convert.ToSingle(Value)/Convert.ToSingle(objectData.ScalingFactor));
							break;
						case DATATYPES.TYPE_USHORT:
							Value = Convert.ToUInt16(Convert.ToSingle(Value)/Convert.ToSingle(objectData.ScalingFactor));
							break;
						case DATATYPES.TYPE_SHORT:
							Value = Convert.ToInt16(Convert.ToSingle(Value)/Convert.ToSingle(objectData.ScalingFactor));
							break;
						case DATATYPES.TYPE_FLOAT:
							Value = Convert.ToSingle(Value)/Convert.ToSingle(objectData.ScalingFactor);
							break;
					}
				}
                // Strings shorter than PaddingSize are padded on the right: "ab" with size 5 and a
                // space as PaddingChar becomes "ab   ". Strings of that length or longer are not
                // cut.
                if ((objectData.DataType == DATATYPES.TYPE_STRING) && (objectData.PaddingSize > 0))
                {
                    string PaddedValue = Convert.ToString(Value);
                    if (PaddedValue != null)
                    {
                        if (PaddedValue.Length < objectData.PaddingSize)
                        {
                            Value = PaddedValue.PadRight(objectData.PaddingSize, objectData.PaddingChar);
                        }
                    }
                }
				// Validation sees the scaled and padded value, not the raw GUI input.
				bReturn = ValidateGUIValue(enDataSet, ObjectId,Value);
			}
			return bReturn;
		}
        /// <summary>
        /// ValidateGUIValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
		public override bool ValidateGUIValue(DATASET enDataSet, int ObjectId,object Value)
		{
			// GetObject returns null for an unknown id and its result is used directly here, so
			// callers must pass an existing id. PreValidateGUIValue only calls this after its own
			// null check.
			return GetObject(enDataSet, ObjectId).ValidateValue(Value);
		}
        /// <summary>
        /// WriteGUIValue
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
		public override bool WriteGUIValue(DATASET enDataSet, int ObjectId,object Value)
		{
			bool bReturn = false;

			// Does no scaling, padding or validation itself. Those steps happen only in
			// PreValidateGUIValue.
			if(DataSet(enDataSet).Contains(ObjectId))
			{
				DataSet(enDataSet)[ObjectId].Value = Value;
				bReturn = true;
			}
			return bReturn;
		}
        /// <summary>
        /// StartMenu
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <returns></returns>

		public override bool StartMenu(DATASET enDataSet, int ObjectId)
		{
			// This hook and the three menu hooks below accept every request by returning true,
			// without touching the data sets.
			return true;
		}

        /// <summary>
        /// ExitMenu
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <returns></returns>

		public override bool ExitMenu(DATASET enDataSet, int ObjectId)
		{
			return true;
		}

        /// <summary>
        /// EnterMenuObject
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="MenuId"></param>
        /// <param name="ValueId"></param>
        /// <returns></returns>
		public override bool EnterMenuObject(DATASET enDataSet, int MenuId, int ValueId)
		{
			return true;
		}
        /// <summary>
        /// ExitMenuObject
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="MenuId"></param>
        /// <param name="ValueId"></param>
        /// <returns></returns>
		public override bool ExitMenuObject(DATASET enDataSet, int MenuId, int ValueId)
		{
			return true;
		}
        /// <summary>
        /// GetObject
        /// </summary>
        /// <param name="enDataSet"></param>
        /// <param name="ObjectId"></param>
        /// <returns></returns>
		public override CWGenericDataType GetObject(DATASET enDataSet, int ObjectId)
		{
			// Returns null when the id is not in the chosen set.
			if(!DataSet(enDataSet).Contains(ObjectId))
			{
				return null;
			}
			else
			{
				return DataSet(enDataSet)[ObjectId];
			}
		}
        /// <summary>
        /// AddObject
        /// </summary>
        /// <param name="NewId"></param>
        /// <param name="data"></param>
        /// <param name="ChangeCallBack"></param>
        /// <returns></returns>

		public override bool AddObject(int NewId, CWGenericDataType data, ObjectChanged ChangeCallBack)
		{
			// Public callers must use positive ids. Zero is what the id lookups return for "not
			// found", and negative ids are used for internal objects such as -1 and -3 in
			// InitializeDataSet, which go through AddObjectInternal directly.
			if (NewId <= 0)
			{
                throw new Exception("ID must be greater than 0");
			}
			return this.AddObjectInternal(NewId, data, ChangeCallBack);
		}
        /// <summary>
        /// AddObjectInternal
        /// </summary>
        /// <param name="NewId"></param>
        /// <param name="data"></param>
        /// <param name="ChangeCallBack"></param>
        /// <returns></returns>

		internal bool AddObjectInternal(int NewId, CWGenericDataType data, ObjectChanged ChangeCallBack)
		{
			// Returns true only if both sets exist and both adds succeed. If either slot is empty,
			// the result is false even when the other add worked.
			bool bReturnValue1 = false; 
			bool bReturnValue2 = false;

			if(m_DataSet[(int)DATASET.ONLINE]!=null)
			{
				// The online set gets its own copy, so the two sets do not share one instance. The
				// caller's object goes into the offline set.
				CWGenericDataType newdata = new CWGenericDataType(data);
				newdata.SetDataSet = DATASET.ONLINE;
				bReturnValue1 = m_DataSet[(int)DATASET.ONLINE].AddObject(NewId,newdata,ChangeCallBack);
				// Valid enum items are looked up by the object's name and set after the object is
				// added.
				newdata.SetValidEnums(DTMModule.Resource.GetEnumItems(data.Name));
			}
            
			if(m_DataSet[(int)DATASET.OFFLINE]!=null)
			{
				data.SetDataSet = DATASET.OFFLINE;
				bReturnValue2 = m_DataSet[(int)DATASET.OFFLINE].AddObject(NewId,data,ChangeCallBack);
                // Callbacks go only on the offline object, fetched again by NewId.
                // PERSISTENT.VALUE attaches the value callback only, ALL attaches all four, and
                // NOTHING attaches none.
                if (bReturnValue2)
                {
                    if (m_DataSet[(int)DATASET.OFFLINE][NewId].MakePersistent == PERSISTENT.VALUE)
                    {
                        m_DataSet[(int)DATASET.OFFLINE][NewId].AddValueDelegate(new ValueChanged(OnDatasetChanged));
                    }
                    else if (m_DataSet[(int)DATASET.OFFLINE][NewId].MakePersistent == PERSISTENT.ALL)
                    {
                        m_DataSet[(int)DATASET.OFFLINE][NewId].AddValueDelegate(new ValueChanged(OnDatasetChanged));
                        m_DataSet[(int)DATASET.OFFLINE][NewId].AddUnitDelegate(new UnitChanged(OnDatasetUnitChanged));
                        m_DataSet[(int)DATASET.OFFLINE][NewId].AddHandlingDelegate(new HandlingChanged(OnDatasetHandlingChanged));
                        m_DataSet[(int)DATASET.OFFLINE][NewId].AddValidityDelegate(new ValidityChanged(OnDatasetValidityChanged));

                    }
                    data.SetValidEnums(DTMModule.Resource.GetEnumItems(data.Name));
                }
			}
			return bReturnValue1 && bReturnValue2;
		}

        /// <summary>
        /// Add Object
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ChangeCallBack"></param>
        /// <returns></returns>

		public int AddObject(CWGenericDataType data, ObjectChanged ChangeCallBack)
		{
			// When the online set is present it assigns the id, and the offline set then reuses
			// that id, so ids stay equal in both sets. The offline set assigns the id only if none
			// was assigned yet. The result is 0 when neither set assigned one. As in
			// AddObjectInternal, the online set gets its own copy and the offline object the
			// persistence callbacks.
			int NewId = 0;
            if (m_DataSet[(int)DATASET.ONLINE] != null)
			{
				CWGenericDataType newdata = new CWGenericDataType(data);
				newdata.SetDataSet = DATASET.ONLINE;
				NewId = m_DataSet[(int)DATASET.ONLINE].AddObject(newdata,ChangeCallBack);
				newdata.SetValidEnums(DTMModule.Resource.GetEnumItems(data.Name));
			}
            
            if (m_DataSet[(int)DATASET.OFFLINE] != null)
			{
                if (NewId == 0)
                {
                    NewId = m_DataSet[(int)DATASET.OFFLINE].AddObject(data, ChangeCallBack);
                }
                else
                {
                    // The bool returned by this add is not checked. The returned id is the one the
                    // online set assigned, whatever the offline set does with it.
                    m_DataSet[(int)DATASET.OFFLINE].AddObject(NewId, data, ChangeCallBack);
                }
                data.SetDataSet = DATASET.OFFLINE;
                if (data.MakePersistent == PERSISTENT.VALUE || data.MakePersistent == PERSISTENT.ALL)
                {
                    data.AddValueDelegate(new ValueChanged(OnDatasetChanged));
                }
                if (data.MakePersistent == PERSISTENT.ALL)
                {
                    data.AddUnitDelegate(new UnitChanged(OnDatasetUnitChanged));
                    data.AddHandlingDelegate(new HandlingChanged(OnDatasetHandlingChanged));
                    data.AddValidityDelegate(new ValidityChanged(OnDatasetValidityChanged));
                }
			}

			return NewId;
		}

        /// <summary>
        /// Set Data Set
        /// </summary>
        /// <param name="NewOnlineDataSet"></param>
        /// <param name="NewOfflineDataSet"></param>
        protected void SetDataSet(CWBaseDataSet NewOnlineDataSet, CWBaseDataSet NewOfflineDataSet)
		{
			// Each slot can be filled once: a second non-null set for the same slot throws. A null
			// argument leaves its slot as it is, so a subclass may install the two sets in
			// separate calls.
			if(NewOnlineDataSet != null)
			{
				if(m_DataSet[(int)DATASET.ONLINE] != null)
				{
					throw new Exception("Online Dataset already set");
				}
				m_DataSet[(int)DATASET.ONLINE] = NewOnlineDataSet;
			}

			if(NewOfflineDataSet != null)
			{
				if(m_DataSet[(int)DATASET.OFFLINE] != null)
				{
					throw new Exception("Offline Dataset already set");
				}
				m_DataSet[(int)DATASET.OFFLINE] = NewOfflineDataSet;
			}
		}

        /// <summary>
        /// INitialize Data Set
        /// </summary>
        /// <param name="DtmDeviceName"></param>
		public override void InitializeDataSet(string DtmDeviceName)
		{
			// Adds two internal objects with negative ids, -1 and -3, through AddObjectInternal,
			// which skips the positive-id check. They are PERSISTENT.NOTHING, so they get no
			// callbacks and are not saved. SetUserLevel, LockDataset and UnlockDataset look up
			// these ids in the offline set.
			base.InitializeDataSet(DtmDeviceName);
			this.AddObjectInternal(-1,new CWGenericDataType("__DDC__FDTUserLevel",0,"",PERSISTENT.NOTHING),null);
			this.AddObjectInternal(-3,new CWGenericDataType("__DDC__DATASETLOCKSTATE",0,"",PERSISTENT.NOTHING),null);
		}
		
        /// <summary>
        /// Get ID By Name
        /// </summary>
        /// <param name="VariableName"></param>
        /// <returns></returns>
		public int GetIdByName(string VariableName)
		{
			// The one-argument form always searches the offline set.
			return GetIdByName(DATASET.OFFLINE, VariableName);
		}
        /// <summary>
        /// Get ID BY Name
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="VariableName"></param>
        /// <returns></returns>
		public override int GetIdByName(DATASET dataset, string VariableName)
		{
			// Returns 0 when the set is missing or the name is not found. ImportVariables and the
			// documentation methods treat 0 as "not found".
			int ReturnValue = 0;
			if (DataSet(dataset) != null)
			{
				ReturnValue = DataSet(dataset).GetIdByName(VariableName);
			}
			return ReturnValue;
		}

        /// <summary>
        /// Show Object
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableId"></param>
        /// <returns></returns>

		public override bool ShowObject(DATASET dataSet, int VariableId)
		{
            bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				if(DataSet(dataSet).Contains(VariableId))
				{
					// Refreshes the GUI only for an existing id, and returns false otherwise.
					DataSet(dataSet)[VariableId].UpdateGUI();
					bReturn = true;
				}
			}
			return bReturn;
		}
        /// <summary>
        /// Enable Varibles
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableId"></param>
        /// <returns></returns>
		public bool EnableVariable(DATASET dataSet, int VariableId)
		{
            bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				if(DataSet(dataSet).Contains(VariableId))
				{
					// Enabling sets READWRITE and DisableVariable sets READONLY.
					DataSet(dataSet)[VariableId].Handling = HANDLING.READWRITE;
					bReturn = true;
				}
			}
			return bReturn;		
		}

        /// <summary>
        /// Enable Variables
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableId"></param>
        /// <param name="bEnable"></param>
        /// <returns></returns>

        public bool EnableVariable(DATASET dataSet, int VariableId, bool bEnable)
        {
            // A false bEnable goes to DisableVariable, and true goes to the one-argument
            // EnableVariable.
            if (bEnable == false)
            {
                return DisableVariable(dataSet, VariableId);
            }
            return EnableVariable(dataSet, VariableId);
        }


        /// <summary>
        /// DisableVariable
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableId"></param>
        /// <returns></returns>
        public bool DisableVariable(DATASET dataSet, int VariableId)
		{
			bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				if(DataSet(dataSet).Contains(VariableId))
				{
					DataSet(dataSet)[VariableId].Handling = HANDLING.READONLY;
					bReturn = true;
				}
			}
			return bReturn;		
		}

        /// <summary>
        /// EnableVariableRange
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableIdStart"></param>
        /// <param name="VariableIdEnd"></param>
        /// <returns></returns>
		public bool EnableVariableRange(DATASET dataSet, int VariableIdStart, int VariableIdEnd)
		{
			bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				// Both ends of the range are included, but start must be strictly less than end.
				// For example, 5..7 visits 5, 6 and 7, while 5..5 does nothing and returns false.
				// The result is true if at least one id in the range existed.
				if (VariableIdStart < VariableIdEnd)
				{
					for (int i = VariableIdStart; i <= VariableIdEnd; i++)
					{
						bReturn |= EnableVariable(dataSet,i);
					}
				}
			}
			return bReturn;		
		}
        /// <summary>
        /// DisableVariableRange
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableIdStart"></param>
        /// <param name="VariableIdEnd"></param>
        /// <returns></returns>
		public bool DisableVariableRange(DATASET dataSet, int VariableIdStart, int VariableIdEnd)
		{
			bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				// Follows the same range rules as EnableVariableRange.
				if (VariableIdStart < VariableIdEnd)
				{
					for (int i = VariableIdStart; i <= VariableIdEnd; i++)
					{
						bReturn |= DisableVariable(dataSet,i);
					}
				}
			}
			return bReturn;		
		}
        /// <summary>
        /// ShowVariable
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableId"></param>
        /// <param name="bShow"></param>
        /// <returns></returns>
		public bool ShowVariable(DATASET dataSet, int VariableId, bool bShow)
		{
			bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				if(DataSet(dataSet).Contains(VariableId))
				{
					// Validity serves as the show flag. CreateDocumentation leaves out objects
					// whose Validity is false.
					DataSet(dataSet)[VariableId].Validity =bShow;
					bReturn = true;
				}
			}
			return bReturn;		
		}
        /// <summary>
        /// ShowVariableRange
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="VariableIdStart"></param>
        /// <param name="VariableIdEnd"></param>
        /// <param name="bShow"></param>
        /// <returns></returns>
		public bool ShowVariableRange(DATASET dataSet, int VariableIdStart, int VariableIdEnd,bool bShow)
		{
			bool bReturn = false;
			if (DataSet(dataSet) != null)
			{
				// Follows the same range rules as EnableVariableRange: inclusive ends, start
				// strictly less than end.
				if (VariableIdStart < VariableIdEnd)
				{
					for (int i = VariableIdStart; i <= VariableIdEnd; i++)
					{
						bReturn |= ShowVariable(dataSet,i,bShow);
					}
				}
			}
			return bReturn;		
		}

        /// <summary>
        /// LoadPersistent Data
        /// </summary>
        /// <param name="dict"></param>
        public override void LoadPersistentData(Hashtable dict)
		{
			Hashtable ht;
			CWGenericDataType data;
			string strEntryName;

			// Visits every integer from ONLINE's value to OFFLINE's value. The if inside maps each
			// one to a set, and a missing set is skipped.
			for( int i = (int)DATASET.ONLINE;i <= (int)DATASET.OFFLINE; i++)
			{
				ht = null;
				if(i == (int)DATASET.ONLINE)
				{
					if(DataSet(DATASET.ONLINE) != null)
					{
						ht = DataSet(DATASET.ONLINE).DataHashTable;
					}
				}
				else
				{
					if(DataSet(DATASET.OFFLINE) != null)
					{
						ht = DataSet(DATASET.OFFLINE).DataHashTable;
					}
				}
				if(ht != null)
				{
					foreach (DictionaryEntry objKey in ht)
					{
						data = (CWGenericDataType)objKey.Value;
						strEntryName = CMAINPERSISTPREFIX + i.ToString() + "_" + data.Name;
						// Keys are built exactly as in SavePersistentData. A key missing from dict
						// leaves the current value in place, because GetEntry returns the default
						// passed in. Objects marked NOTHING were never saved, so they get their
						// own current values back. The value is restored through InitValue, not
						// through Value.
						data.InitValue = GetEntry(dict, strEntryName, data.Value);
						data.Validity = (bool)GetEntry(dict, strEntryName + "_VALIDITY",data.Validity);
						// Handling is saved as an int. A boxed int can be unboxed to an int-based
						// enum, so this cast works on the saved entry.
						data.Handling = (HANDLING)GetEntry(dict, strEntryName + "_HANDLING",data.Handling);
						data.Unit = (string)GetEntry(dict, strEntryName + "_UNIT",data.Unit);
					}
				}
			}
		}

        /// <summary>
        /// Save Persistent Data 
        /// </summary>
        /// <param name="resWriter"></param>
		public override void SavePersistentData(ResXResourceWriter resWriter)
		{
			Hashtable ht;
			CWGenericDataType data;
			string strEntryName;

			for( int i = (int)DATASET.ONLINE;i <= (int)DATASET.OFFLINE; i++)
			{
				ht = null;
				if(i == (int)DATASET.ONLINE)
				{
					if(DataSet(DATASET.ONLINE) != null)
					{
						ht = DataSet(DATASET.ONLINE).DataHashTable;
					}
				}
				else
				{
					if(DataSet(DATASET.OFFLINE) != null)
					{
						ht = DataSet(DATASET.OFFLINE).DataHashTable;
					}
				}
				if(ht != null)
				{
					foreach (DictionaryEntry objKey in ht)
					{
						data = (CWGenericDataType)objKey.Value;
						// NOTHING objects are skipped and VALUE writes only the value. ALL also
						// writes validity, handling (as an int) and unit under suffixed keys.
						if(data.MakePersistent != PERSISTENT.NOTHING)
						{
							strEntryName = CMAINPERSISTPREFIX + i.ToString() + "_" + data.Name;
							resWriter.AddResource(strEntryName, data.Value);
							if(data.MakePersistent == PERSISTENT.ALL)
							{
								resWriter.AddResource(strEntryName + "_VALIDITY", data.Validity);
								resWriter.AddResource(strEntryName + "_HANDLING", (int)data.Handling);
								resWriter.AddResource(strEntryName + "_UNIT", data.Unit);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Export Variables 
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="rootNode"></param>
        /// <param name="exportMode"></param>
        /// <returns></returns>
		public override bool ExportVariables(XmlDocument xmlDoc, XmlNode rootNode, EXPORT exportMode)
		{
			// Always returns true. Only the offline set is exported. EXPORT.NOTHING, or a missing
			// offline set, adds nothing to rootNode.
			bool bReturn = true;
			if( (exportMode != EXPORT.NOTHING) &&
				(DataSet(DATASET.OFFLINE) != null) )
			{
				// Export Data from offline dataset 
				XmlElement exportRoot = xmlDoc.CreateElement("ExportedVariables");
				XmlElement parent = xmlDoc.CreateElement("fdt",
					"DtmVariables",
					"x-schema:FDTDataTypesSchema.xml");
				parent.SetAttribute("name","OfflineParameter");
				exportRoot.AppendChild(parent);
				// The ExportedVariables container is attached before filtering, so it is present
				// even when no variable passes the filter.
				rootNode.AppendChild(exportRoot);

				Hashtable ht = DataSet(DATASET.OFFLINE).DataHashTable;
				if(ht != null)
				{
					CWGenericDataType data;
					foreach (DictionaryEntry objKey in ht)
					{
						data = (CWGenericDataType)objKey.Value;
						
						// ALL exports every object, EXPLICIT only those with ExportVariable set,
						// and IMPLICIT only those that are persisted. ImportVariables applies the
						// same filter.
						if( (exportMode == EXPORT.ALL) ||
							( (exportMode == EXPORT.EXPLICIT) && (data.ExportVariable) ) ||
							( (exportMode == EXPORT.IMPLICIT) && (data.MakePersistent != PERSISTENT.NOTHING) ) )
						{
							AddVariable(xmlDoc, parent, data);
						}
					}
				}
				
			}
			return bReturn;
		}

        /// <summary>
        /// Import Variables
        /// </summary>
        /// <param name="xmlSeeker"></param>
        /// <param name="exportMode"></param>
        /// <returns></returns>
		public override bool ImportVariables(XmlSeeker xmlSeeker, EXPORT exportMode)
		{
			bool bReturn = true;
			string strName, strType;

			
			int intId;
			
			XmlNodeList nodeList;


			// Each DtmVariable is matched by its name attribute in the offline set. An unknown
			// name, or a variable the mode does not allow, is reported through the tracer and
			// OnErrorMessage and makes the result false. The loop still goes on with the remaining
			// variables.
			foreach (XmlElement nodeDtmVariable in xmlSeeker.SelectNodes("//x:FDT/x:DtmDevice/x:ExportedVariables/fdt:DtmVariables/fdt:DtmVariable"))
			{
				strName = nodeDtmVariable.GetAttribute("name");

				// ---------  get intId from nodeDtmVariable -------------------------
				intId = DataSet(DATASET.OFFLINE).GetIdByName(strName);
				if( intId != 0)
				{
					CWGenericDataType data = DataSet(DATASET.OFFLINE)[intId];
					if( (exportMode == EXPORT.ALL) ||
						( (exportMode == EXPORT.EXPLICIT) && (data.ExportVariable) ) ||
						( (exportMode == EXPORT.IMPLICIT) && (data.MakePersistent != PERSISTENT.NOTHING) ) )
					{
						nodeList = nodeDtmVariable.GetElementsByTagName("Value",  "x-schema:FDTDataTypesSchema.xml");
						if(nodeList != null && nodeList.Count > 0)
						{
							nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("Variant", "x-schema:FDTDataTypesSchema.xml");
							if(nodeList != null && nodeList.Count > 0)
							{
								strType = ((XmlElement)nodeList[0]).GetAttribute("dataType");
						
								// The XML dataType must match the object's DataType, or the value
								// is skipped without any report. "int" is accepted for both
								// TYPE_INT and TYPE_SHORT, because AddVariable writes shorts as
								// "int".
								if( (strType == "ascii" && data.DataType == DATATYPES.TYPE_STRING) ||
									(strType == "int" && data.DataType == DATATYPES.TYPE_INT) || 
									(strType == "int" && data.DataType == DATATYPES.TYPE_SHORT) ||
									(strType == "unsigned" && data.DataType == DATATYPES.TYPE_USHORT) ||
									(strType == "byte" && data.DataType == DATATYPES.TYPE_BYTE) ||
									(strType == "float" && data.DataType == DATATYPES.TYPE_FLOAT) )
								{
									switch(strType)
									{
										case "ascii":
											nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("StringData", "x-schema:FDTDataTypesSchema.xml");
											if(nodeList != null && nodeList.Count > 0)
											{
												data.String = ((XmlElement)nodeList[0]).GetAttribute("string");
											}
											break;
										case "int":
											nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("NumberData", "x-schema:FDTDataTypesSchema.xml");
											if(nodeList != null && nodeList.Count > 0)
											{
												// For TYPE_SHORT the text is parsed as Int16 and
												// stored through Int, so a value such as 40000
												// throws OverflowException. Convert exceptions are
												// not caught, so a bad number ends the whole import.
												if(data.DataType == DATATYPES.TYPE_INT)
													data.Int = Convert.ToInt32(((XmlElement)nodeList[0]).GetAttribute("number"),10);
												else if(data.DataType == DATATYPES.TYPE_SHORT)
													data.Int = Convert.ToInt16(((XmlElement)nodeList[0]).GetAttribute("number"),10);
											}
											break;
										case "byte":
											nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("NumberData", "x-schema:FDTDataTypesSchema.xml");
											if(nodeList != null && nodeList.Count > 0)
											{
												data.Byte = Convert.ToByte(((XmlElement)nodeList[0]).GetAttribute("number"),10);
											}
											break;
										case "float":
											nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("NumberData", "x-schema:FDTDataTypesSchema.xml");
											if(nodeList != null && nodeList.Count > 0)
											{
												// Both this parse and data.Float.ToString() in
												// AddVariable use the current culture, so a float
												// reads back correctly only under a culture with the
												// same decimal separator.
												data.Float = Convert.ToSingle(((XmlElement)nodeList[0]).GetAttribute("number"));
											}
											break;
										case "unsigned":
											nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("NumberData", "x-schema:FDTDataTypesSchema.xml");
											if(nodeList != null && nodeList.Count > 0)
											{
												data.UShort = Convert.ToUInt16(((XmlElement)nodeList[0]).GetAttribute("number"));
											}
											break;
														
									}
								}		
							}
						}
					}
					else
					{
						if(Tracer.IsEnabled)
						{
							Tracer.Error(TRACE_MODULE.FDT, TRACE_LEVEL.ALWAYS, "SetParameters: The variable " + strName + " cannot be imported/exported!");
						}
						DTMModule.Events.OnErrorMessage("SetParameters: The variable " + strName + " cannot be imported/exported!");
						bReturn = false;
					}
				}
				else
				{
					if(Tracer.IsEnabled)
					{
						Tracer.Error(TRACE_MODULE.FDT, TRACE_LEVEL.ALWAYS, "SetParameters: The variable " + strName + " doesn't exist in the DTM!");
					}
					DTMModule.Events.OnErrorMessage("SetParameters: The variable " + strName + " doesn't exist in the DTM!");
					bReturn = false;
				}				
			}				

			return bReturn;
		}

        /// <summary>
        /// Create Documentation
				/// </summary>
        /// <param name="strModule"></param>
        /// <param name="dataSet"></param>
        /// <returns></returns>
		public override string CreateDocumentation(string strModule, DATASET dataSet)
		{
			// Builds the documentation as an XML fragment string, one DocumentVariables element
			// for each root menu of the module whose object exists and has Validity true. Ids are
			// looked up by name in the offline set, but objects are read from dataSet. This works
			// because AddObject gives an object the same id in both sets.
			string strDocument="";

			for(int i=0;i < DTMModule.Resource.GetRootMenus(strModule).Length; i++)
			{
				int objId = GetIdByName(DTMModule.Resource.GetRootMenus(strModule)[i]);
				if(objId != 0 && GetObject(dataSet,objId).Validity)
				{
					CreateXPMenuDocumentation(strModule,DTMModule.Resource.GetRootMenus(strModule)[i],dataSet,ref strDocument);
				}
			}

			return strDocument;
		}
        /// <summary>
        /// CreateXPMenuDocumentation
        /// </summary>
        /// <param name="strModule"></param>
        /// <param name="strMenu"></param>
        /// <param name="dataSet"></param>
        /// <param name="strDocument"></param>
		private void CreateXPMenuDocumentation(string strModule,string strMenu,DATASET dataSet,ref string strDocument)
		{
			string strDisplay;
			CWGenericDataType objData;

			// The table has two columns: column 0 holds the element name and column 1 its kind,
			// "MENU" or "VAR". Length/2 is the row count, so 3 rows give Length 6 and 3
			// iterations. Rows of any other kind are ignored.
			string[,] strMenuElements = DTMModule.Resource.GetMenuElements(strModule,strMenu);
			strDocument = strDocument + "<DocumentVariables fdt:name=\"" 
				+  BaseFunctions.XmlEscapeString(DTMModule.Resource.GetResourceLabel(strMenu))+ "\">";

			for (int i=0;i < strMenuElements.Length/2;i++)
			{
				if(strMenuElements[i,1] == "MENU")
				{
					int Id1 = GetIdByName(strMenuElements[i,0]);
					if(Id1 == 0)
					{
						continue;
					}
					objData = GetObject(dataSet,Id1);
					
					if(!objData.Validity)
					{
						continue;
					}
					// Submenus are expanded recursively into the same string through ref, so their
					// DocumentVariables elements end up nested inside the parent's.
					CreateXPMenuDocumentation(strModule,strMenuElements[i,0],dataSet,ref strDocument);
				}
				else if(strMenuElements[i,1] == "VAR")
				{
					strDisplay = null;
					int Id2 = GetIdByName(strMenuElements[i,0]);
					if(Id2 == 0)
					{
						continue;
					}
					objData = GetObject(dataSet,Id2);

					if(!objData.Validity)
					{
						continue;
					}
					// For INT and BYTE the display text is first looked up as an enum label for
					// the Int value. When none is found (null), Value.ToString() is used instead.
					if(objData.DataType == DATATYPES.TYPE_INT || 
						objData.DataType == DATATYPES.TYPE_BYTE)
						strDisplay = DTMModule.Resource.GetResourceEnumItem(strMenuElements[i,0],objData.Int);
					if(strDisplay == null)
						strDisplay = objData.Value.ToString();

					// The label, display text and description are each escaped with
					// XmlEscapeString before they go into the attributes.
					strDocument = strDocument + "<DocumentVariable fdt:name=\"" 
						+  BaseFunctions.XmlEscapeString(DTMModule.Resource.GetResourceLabel(strMenuElements[i,0])) 
						+ "\"  fdt:display=\"" 
						+  BaseFunctions.XmlEscapeString(strDisplay)
						+ "\"  fdt:descriptor=\"" 
						+ BaseFunctions.XmlEscapeString(DTMModule.Resource.GetResourceDescription(strMenuElements[i,0])) + "\" >";
					
					// A unit is written as a one-entry enumerator with index 1. An empty or null
					// unit writes no Unit element.
					if(objData.Unit != null && objData.Unit.Length > 0)
					{
						strDocument = strDocument + "<fdt:Unit> <fdt:EnumeratorVariable> <fdt:Variable>"
							+" <fdt:EnumeratorEntry index=\"1\" name=\"" 
							+ BaseFunctions.XmlEscapeString(objData.Unit) 
							+ "\"/></fdt:Variable> </fdt:EnumeratorVariable> </fdt:Unit>";
					}

					strDocument = strDocument + "</DocumentVariable>";
					
				
				}
			}
			strDocument = strDocument + "</DocumentVariables>";
		}


		public override void LockDataset()
		{
			 // Sets the internal -3 object of the offline set to 1, and UnlockDataset sets it to
			 // 0. This needs InitializeDataSet to have run with an offline set installed, since
			 // GetObject returns null otherwise.
			 this.GetObject(DATASET.OFFLINE,-3).Int = 1;
		}

		public override void UnlockDataset()
		{
			 this.GetObject(DATASET.OFFLINE,-3).Int = 0;
		}

        internal override void SetUserLevel(USERLEVEL enLevel)
		{
			// Maps the four known user levels to 0 through 3 in the internal -1 object. Any other
			// level leaves the value unchanged, and a missing object is ignored.
			CWGenericDataType data = GetObject(DATASET.OFFLINE,-1);
			if(data != null)
			{
				switch(enLevel)
				{
					case USERLEVEL.USER_LEVEL_OBSERVER:
						data.Value = 0;
						break;

					case USERLEVEL.USER_LEVEL_OPERATOR:
						data.Value = 1;
						break;

					case USERLEVEL.USER_LEVEL_MAINTENENCE:
						data.Value = 2;
						break;

					case USERLEVEL.USER_LEVEL_PLANNING_ENGINEER:
						data.Value = 3;
						break;

					default:
						break;
				}
			}
		}

        /// <summary>
        /// Add Variable to XML
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xmlElement"></param>
        /// <param name="data"></param>
		private void AddVariable(XmlDocument xmlDoc,XmlElement xmlElement,CWGenericDataType data)
		{
			// Builds the chain DtmVariable > Value > Variant > StringData or NumberData and
			// attaches it to xmlElement. A DataType not listed in the switch attaches nothing, so
			// that variable is left out of the export.
			bool bReturnValue = true;
			XmlElement nodeDtmVariable = xmlDoc.CreateElement("fdt",
				"DtmVariable",
				"x-schema:FDTDataTypesSchema.xml");
			nodeDtmVariable.SetAttribute("name", data.Name);

			
			XmlElement nodeValue = xmlDoc.CreateElement("fdt",
				"Value",
				"x-schema:FDTDataTypesSchema.xml");

			XmlElement nodeVariant = xmlDoc.CreateElement("fdt",
				"Variant",
				"x-schema:FDTDataTypesSchema.xml");

			XmlElement nodeData;

			switch(data.DataType)
			{
				case DATATYPES.TYPE_STRING:
					nodeVariant.SetAttribute("dataType","ascii");
					nodeData = xmlDoc.CreateElement("fdt",
						"StringData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("string",data.String);
					break;

				case DATATYPES.TYPE_BYTE:
					nodeVariant.SetAttribute("dataType","byte");
					nodeData = xmlDoc.CreateElement("fdt",
						"NumberData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("number",data.Byte.ToString());
					break;

				case DATATYPES.TYPE_FLOAT:
					nodeVariant.SetAttribute("dataType","float");
					nodeData = xmlDoc.CreateElement("fdt",
						"NumberData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("number",data.Float.ToString());
					break;

				case DATATYPES.TYPE_INT:
					nodeVariant.SetAttribute("dataType","int");
					nodeData = xmlDoc.CreateElement("fdt",
						"NumberData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("number",data.Int.ToString());
					break;
				case DATATYPES.TYPE_USHORT:
					nodeVariant.SetAttribute("dataType","unsigned");
					nodeData = xmlDoc.CreateElement("fdt",
						"NumberData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("number",data.UShort.ToString());
					break;
				case DATATYPES.TYPE_SHORT:
					// TYPE_SHORT is exported as "int", which ImportVariables accepts back for
					// TYPE_SHORT.
					nodeVariant.SetAttribute("dataType","int");
					nodeData = xmlDoc.CreateElement("fdt",
						"NumberData",
						"x-schema:FDTDataTypesSchema.xml");
					nodeData.SetAttribute("number",data.Short.ToString());
					break;
				default:
					nodeData = null;
					bReturnValue = false;
					break;
			}
			
			if(bReturnValue)
			{
				nodeVariant.AppendChild(nodeData);
				nodeValue.AppendChild(nodeVariant);
				nodeDtmVariable.AppendChild(nodeValue);
				xmlElement.AppendChild(nodeDtmVariable);
			}
			
		}

        /// <summary>
        /// Get Entry
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <param name="defval"></param>
        /// <returns></returns>

		internal object GetEntry(Hashtable dict, string key, object defval)
		{
			// Returns defval only when the key is absent. A key that is present with a null value
			// returns null.
			if(!dict.Contains(key))
				return defval;
			else
				return dict[key];
		}
	}
}
