/*
 * Keeps a registry of DataItem objects for a business object and passes lifecycle events on to
 * them. AddDataItem binds an item to this object and indexes it in an ordered list and in lookup
 * tables by Id and by Name, and the GetDataItem overloads read those tables. The communication,
 * persistent-load and release overrides run the base behavior first and then notify each
 * registered item in registration order. OnInitialized hooks the module's language-changed
 * delegate, and WriteGUIValue flags device variables before the base write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FdtBase.BusinessObject;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.DataBase;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;

namespace CommDTM.Variables.BaseClasses
{
	[ComVisible(false)]
	public abstract class BaseDataItemBo : BaseBo
	{
		/// <summary>
		/// Holds the delegate instance that OnInitialized combines into the module's
		/// language-changed chain.
		/// </summary>
		private DelegateLanguageChanged m_DlgtLanguageChanged;

		/// <summary>
		/// Filled only by AddDataItem; Dictionary.Add throws ArgumentException on a repeated Id, so
		/// Ids must be unique.
		/// </summary>
		private readonly Dictionary<int, DataItem> m_DataItemIdList = new Dictionary<int, DataItem>();

		/// <summary>
		/// Same rule as the Id table: names must be unique and non-null.
		/// </summary>
		private readonly Dictionary<string, DataItem> m_DataItemNameList = new Dictionary<string, DataItem>();

		/// <summary>
		/// Registration order; every notification loop in this class walks this list.
		/// </summary>
		public List<DataItem> DataItemList { get; } = new List<DataItem>();


		/// <summary>
		/// Builds a new list on each call, so callers can change it without touching DataItemList,
		/// though the items themselves are shared.
		/// </summary>
		public virtual List<DataItem> ExportDataItemList => new List<DataItem>(DataItemList);

		internal bool SupportOnlineVariables => base.SupportOnlineVariables;

		protected BaseDataItemBo(string datapath)
			: this(datapath, supportonlinevariables: false, observeuifunctions: false)
		{
		}

		protected BaseDataItemBo(string datapath, bool supportonlinevariables, bool observeuifunctions)
			: base(datapath, supportonlinevariables, observeuifunctions)
		{
		}

		private void DTM_LanguageChange(int languageid)
		{
			foreach (DataItem dataItem in DataItemList)
			{
				dataItem.OnLanguageChanged();
			}
		}

		protected override void OnCommunicationSet()
		{
			base.OnCommunicationSet();
			foreach (DataItem dataItem in DataItemList)
			{
				dataItem.OnCommunicationSet();
			}
		}

		protected override void OnCommunicationReleased()
		{
			try
			{
				base.Tracer.TraceIn();
				base.OnCommunicationReleased();
				foreach (DataItem dataItem in DataItemList)
				{
					dataItem.OnCommunicationReleased();
				}
				base.Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				base.Tracer.Exception(TRACE_MODULE.DTM1, ex);
			}
		}

		/// <summary>
		/// Stops at the first item that refuses and returns false, and with no items returns true.
		/// Example: answers true, false, true give false after two calls, and the third item is
		/// never asked. An exception is traced and gives false.
		/// </summary>
		internal bool PrepareToReleaseCommunication()
		{
			bool result = false;
			try
			{
				base.Tracer.TraceIn();
				if (DataItemList.Count > 0)
				{
					foreach (DataItem dataItem in DataItemList)
					{
						result = dataItem.PrepareToReleaseCommunication();
						if (!result)
						{
							break;
						}
					}
				}
				else
				{
					result = true;
				}
				base.Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				base.Tracer.Exception(TRACE_MODULE.DTM1, ex);
			}
			return result;
		}

		public DataItem GetDataItem(Enum enumitem)
		{
			// The enum member's integer value is the Id looked up, so a member with value 5 finds
			// the item with Id 5.
			return GetDataItem(Convert.ToInt32(enumitem, System.Globalization.CultureInfo.InvariantCulture));
		}

		public DataItem<T> GetDataItem<T>(Enum enumitem)
		{
			return GetDataItem<T>(Convert.ToInt32(enumitem, System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns null when no item has this Id.
		/// </summary>
		public DataItem GetDataItem(int id)
		{
			m_DataItemIdList.TryGetValue(id, out var item);
			return item;
		}

		public DataItem<T> GetDataItem<T>(int id)
		{
			// Null both for an unknown Id and for an item whose value type is not T.
			return GetDataItem(id) as DataItem<T>;
		}

		public DataItem GetDataItem(string name)
		{
			m_DataItemNameList.TryGetValue(name, out var item);
			return item;
		}

		public DataItem<T> GetDataItem<T>(string name)
		{
			return GetDataItem(name) as DataItem<T>;
		}

		/// <summary>
		/// Binds the item to this object before indexing it, so lookups only ever return items
		/// already bound.
		/// </summary>
		public void AddDataItem(DataItem item)
		{
			item.CreateGenericDataObject(this);
			DataItemList.Add(item);
			m_DataItemIdList.Add(item.Id, item);
			m_DataItemNameList.Add(item.Name, item);
		}

		/// <summary>
		/// Items get OnItemChanged(false), meaning not from persistent data, and only after that
		/// does OnInitializeFinished run. Any exception is traced and swallowed.
		/// </summary>
		public override void InitializeDataSet(string DeviceName)
		{
			try
			{
				base.Tracer.TraceIn();
				base.InitializeDataSet(DeviceName);
				foreach (DataItem dataItem in DataItemList)
				{
					dataItem.OnItemChanged(false);
				}
				OnInitializeFinished();
				base.Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				base.Tracer.Exception(TRACE_MODULE.DTM1, ex);
			}
		}

		protected override void OnInitialized()
		{
			try
			{
				base.Tracer.TraceIn();
				base.OnInitialized();
				m_DlgtLanguageChanged = DTM_LanguageChange;
				// Combine keeps any other handlers already in the module's chain.
				base.DTMModule.Delegates.DelegateLanguageChanged = (DelegateLanguageChanged)System.Delegate.Combine(base.DTMModule.Delegates.DelegateLanguageChanged, m_DlgtLanguageChanged);
				base.Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				base.Tracer.Exception(TRACE_MODULE.DTM1, ex);
			}
		}

		protected override void OnRelease()
		{
			base.OnRelease();
			foreach (DataItem dataItem in DataItemList)
			{
				dataItem.Dispose();
			}
		}

		public override void LoadPersistentData(Hashtable dict)
		{
			base.LoadPersistentData(dict);
			foreach (DataItem dataItem in DataItemList)
			{
				// Unlike InitializeDataSet, items are told the change came from persistent data.
				dataItem.OnItemChanged(true);
			}
		}

		/// <summary>
		/// An unknown ObjectId skips both item steps but is still passed to the base. The item's
		/// OnUIItemChanged runs whether or not the write succeeded. Exceptions are traced and
		/// return false.
		/// </summary>
		public override bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
		{
			bool writingsuceeded = false;
			try
			{
				base.Tracer.TraceIn();
				DataItem item = GetDataItem(ObjectId);
				if (item != null && item.IsDeviceVariable)
				{
					item.SetToBeWrittenState(value: true);
				}
				writingsuceeded = base.WriteGUIValue(enDataSet, ObjectId, Value);
				if (item != null)
				{
					item.OnUIItemChanged();
				}
				base.Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				base.Tracer.Exception(TRACE_MODULE.DTM1, ex);
				writingsuceeded = false;
			}
			return writingsuceeded;
		}
	}
}
