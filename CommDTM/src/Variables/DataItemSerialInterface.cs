/*
 * An integer data item that holds the selected serial port index and keeps it in step with the
 * ports currently present. On initialization it picks a default port, either the first whose
 * description contains a fixed text or else the first listed. It writes the port list as a combo
 * string into a companion item and starts a USB watch whose callback rebuilds that string. Each
 * value change writes the COM name into a second companion item and the index, as a byte, into the
 * communication module's bus address. Both companion items are fetched from the owning object in
 * the constructor, so they must be registered before this item.
 */
using System;
using System.Collections.Generic;
using CommDTM.Helpers;
using CommDTM.TransactionManager.Infrastructure;
using CommDTM.Variables.BaseClasses;
using FdtBase.BusinessObject;
using FdtBase.General;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.Communication;

namespace CommDTM.Variables
{
	internal sealed class DataItemSerialInterface : DataItem<int>
	{
		private readonly CWBaseComm m_Comm;

		private readonly DtmBo m_Bo;

		private readonly DataItem<string> m_DataItemInterfaceList;

		private readonly DataItem<string> m_DataItemInterfaceName;

		private UsbWatchService m_UsbWatchService;

		/// <summary>
		/// Enumerates the ports again on every read and is true only if one has the current value
		/// as its Index.
		/// </summary>
		public bool IsPortValid
		{
			get
			{
				bool result = false;
				foreach (PortItem p in PortEnumerator.GetAvailablePortList())
				{
					if (p.Index == Value)
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Example: value 3 gives "COM3".
		/// </summary>
		public string PortName => $"COM{Value}";

		public DataItemSerialInterface(Enum variable, Enum serialintefacelistvarialble, Enum serialinterfacename, DtmBo bo)
			: base(variable, 1, ispersistent: true, isExportVariable: false)
		{
			m_Bo = bo;
			m_Comm = bo.DTMModule.CommModule;
			base.IsDeviceVariable = true;
			m_DataItemInterfaceList = bo.GetDataItem<string>(serialintefacelistvarialble);
			m_DataItemInterfaceName = bo.GetDataItem<string>(serialinterfacename);
		}

		protected override bool Dispose(bool disposing)
		{
			// The watcher is stopped and disposed only when disposing, but the reference is
			// cleared in both cases.
			if (disposing && m_UsbWatchService != null)
			{
				m_UsbWatchService.WatchStop();
				m_UsbWatchService.Dispose();
			}
			m_UsbWatchService = null;
			return base.Dispose(disposing);
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			List<PortItem> portList = PortEnumerator.GetAvailablePortList();
			PortItem defaultPort = null;
			foreach (PortItem portItem in portList)
			{
				if (portItem.Description.IndexOf("VIATOR USB HART", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					defaultPort = portItem;
					break;
				}
			}
			// With no ports at all, the default value is left as set by the constructor.
			if (defaultPort == null && portList.Count > 0)
			{
				defaultPort = portList[0];
			}
			if (defaultPort != null)
			{
				SetDefaultValue(defaultPort.Index);
			}
			// The same list object is passed on, and GetComboPortList may append a placeholder
			// entry to it.
			RefreshPortList(portList);
			m_UsbWatchService = new UsbWatchService(UsbChangedCallback);
			m_UsbWatchService.WatchStart();
		}

		public override void OnItemChanged(bool frompersistentdata)
		{
			base.OnItemChanged(frompersistentdata);
			// A restored value other than the default may name a port missing from the current
			// list, so the list is rebuilt to show a placeholder for it.
			if (frompersistentdata && Value != DefaultValue)
			{
				RefreshPortList();
			}
			m_DataItemInterfaceName.Value = PortName;
			// Convert.ToByte throws OverflowException for values outside 0 to 255.
			m_Comm.BusAddress = Convert.ToByte(Value);
		}

		private void RefreshPortList(List<PortItem> portitemlist)
		{
			ReadOnlyOffline = portitemlist.Count > 0 ? enumReadOnlyHandling.ReadWrite : enumReadOnlyHandling.ReadOnly;
			m_DataItemInterfaceList.Value = GetComboPortList(portitemlist);
		}

		/// <summary>
		/// Entries take the form index=name (description) and are joined by "|". A placeholder
		/// entry, built from the current value's port name and a localized label, is appended to
		/// the caller's list in two cases: when ports exist but none matches, or when there are
		/// none. Example: ports 1 and 4 with value 7 give three entries.
		/// </summary>
		private string GetComboPortList(List<PortItem> portitemlist)
		{
			if (portitemlist.Count > 0)
			{
				bool found = false;
				foreach (PortItem p in portitemlist)
				{
					if (p.Index == Value)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					portitemlist.Add(new PortItem(PortItem.GetPortNameFromIndex(Value), ToolFunctions.GetLabel(m_Bo.DTMModule.Resource, OBJID.LabelPortNotAvailable.ToString(), "PORT NOT AVAILABLE", false)));
				}
			}
			else
			{
				portitemlist.Add(new PortItem(PortItem.GetPortNameFromIndex(Value), ToolFunctions.GetLabel(m_Bo.DTMModule.Resource, OBJID.LabelNoPortsAvailable.ToString(), "NO PORTS AVAILABLE", false)));
			}
			List<string> portInfoList = new List<string>();
			foreach (PortItem portitem in portitemlist)
			{
				portInfoList.Add($"{portitem.Index}={portitem.Name} ({portitem.Description})");
			}
			return string.Join("|", portInfoList.ToArray());
		}

		public void RefreshPortList()
		{
			RefreshPortList(PortEnumerator.GetAvailablePortList());
		}

		private void UsbChangedCallback()
		{
			List<PortItem> portList = PortEnumerator.GetAvailablePortList();
			ReadOnlyOffline = portList.Count > 0 ? enumReadOnlyHandling.ReadWrite : enumReadOnlyHandling.ReadOnly;
			string list = GetComboPortList(portList);
			// Writes only when the string differs, ignoring case, so a USB event that leaves the
			// ports unchanged causes no update.
			if (!m_DataItemInterfaceList.Value.Equals(list, StringComparison.OrdinalIgnoreCase))
			{
				m_DataItemInterfaceList.Value = list;
			}
		}
	}
}
