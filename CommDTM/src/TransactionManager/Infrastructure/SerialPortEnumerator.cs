using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Globalization;
using System.Text.RegularExpressions;
using FdtBase.General;

namespace CommDTM.TransactionManager.Infrastructure
{

	/// <summary>
	/// Lists serial ports from the registry, the print-port API and WMI.
	/// </summary>
	public class PortEnumerator
	{
		// ===========================================================================
		// Local variables
		// ===========================================================================

		// String with numbers used by PortEnumeration.GetDeviceNameNumber() function
		private static readonly string _cstrNumbers = "0123456789";

		// Registry key and values for PortEnumeration.GetServiceDescription() function
		private static readonly string _cstrRegKeySerialComm = @"HARDWARE\DEVICEMAP\SERIALCOMM";
		private static readonly string _cstrRegKeyServices = @"SYSTEM\CurrentControlSet\Services";
		private static readonly string _cstrRegSubKeyEnum = "Enum";
		private static readonly string _cstrRegKeyEnum = @"SYSTEM\CurrentControlSet\Enum";
		private static readonly string _cstrRegValDeviceDesc = "DeviceDesc";

		// WMI namespace and query string
		private static readonly string _cstrWmiNamespace = @"root\CIMV2";
		private static readonly string _cstrWmiQuery = "SELECT * FROM Win32_SerialPort";

		/// <summary>
		/// Definition of the Win32 PORT_INFO_2 structure used with EnumPorts.
		/// </summary>
		private struct PORT_INFO_2
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pPortName;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pMonitorName;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pDescription;
			public int fPortType;
			internal uint Reserved;
		};

		// ---------------------------------------------------------------------------
		/// <summary>
		/// Retrieve available serial port information using Win32 <i>EnumPorts</i> function.
		/// </summary>
		/// <returns>An array with available serial port information</returns>
		// ---------------------------------------------------------------------------
		[DllImport("winspool.drv", EntryPoint = "EnumPorts", CharSet=CharSet.Unicode, SetLastError=true)]
		private static extern bool EnumPorts(string pName, uint level, IntPtr lpbPorts, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

		/// <summary>
		/// Uses the usual two-call pattern: ask for the size, allocate, then read. A null server
		/// name means the local machine, and level 2 selects PORT_INFO_2. The list contains every
		/// port known to the spooler, not only COM ports. Win32 failures are thrown as
		/// Win32Exception.
		/// </summary>
		private static PORT_INFO_2[] GetSerialPortsViaEnumPorts()
		{
			PORT_INFO_2[] Result = null;

			IntPtr pPortInfoBuffer = IntPtr.Zero;
			uint pcbNeeded = 0;
			uint DummyPcReturned = 0;

			try
			{
						// Get how much memory is needed
						EnumPorts(null, 2, IntPtr.Zero, 0, ref pcbNeeded, ref DummyPcReturned);

						int lLastErr = Marshal.GetLastWin32Error();
						// The size query is expected to fail with error 122, the Win32
						// insufficient-buffer code. Any other error aborts.
						if (lLastErr != 122)
							throw new Win32Exception(lLastErr);

						// allocate some memory
						pPortInfoBuffer = Marshal.AllocHGlobal((int)pcbNeeded);

						// Now read all data
						if (!EnumPorts(null, 2, pPortInfoBuffer, pcbNeeded, ref pcbNeeded, ref DummyPcReturned))
							throw new Win32Exception(Marshal.GetLastWin32Error());

						// Read PORT_INFO_2 structure list
						IntPtr lPtr = pPortInfoBuffer;
						Result = new PORT_INFO_2[DummyPcReturned];
						for (int i = 0; i < DummyPcReturned; i++)
						{
							// PtrToStructure copies the strings into managed memory, so freeing
							// the buffer in finally leaves Result usable.
							Result[i] = (PORT_INFO_2)Marshal.PtrToStructure(lPtr, typeof(PORT_INFO_2));
							lPtr = (IntPtr)(lPtr.ToInt64() + Marshal.SizeOf(typeof(PORT_INFO_2)));
						}
			}
			finally
			{
				if (pPortInfoBuffer != IntPtr.Zero)
					Marshal.FreeHGlobal(pPortInfoBuffer);
			}
			return Result;
		}
		// ---------------------------------------------------------------------------
		/// <summary>
		/// Get com ports which actually exist in the windows system.
		/// </summary>
		/// ---------------------------------------------------------------------------
		private static int[] GetSerialPorts()
		{
			string cstrPortName = null;

			int[] liComPortList = null;

			CultureInfo _cultureInvariant = CultureInfo.InvariantCulture;
			// *****************************
			//  method one to read com ports from registry
				RegistryKey lRegKey = Registry.LocalMachine.OpenSubKey("Hardware\\Devicemap\\Serialcomm");
				if (lRegKey != null)
				{
					// read all sub key names and write into string array:
					string[] lstraValueNames = lRegKey.GetValueNames();
					if (lstraValueNames.Length > 0)
					{
						int liIndexActualComPort = 0;
						liComPortList = new int[lstraValueNames.Length];

						for (int i = 0; i < lstraValueNames.Length; i++)
						{
							cstrPortName = lRegKey.GetValue(lstraValueNames[i]) as string;
							if (cstrPortName == null)
								continue;

							cstrPortName = cstrPortName.ToUpper(_cultureInvariant);
							ToolFunctions.NextString(ref cstrPortName, "COM");

							liComPortList[liIndexActualComPort] = ToolFunctions.ToInt(cstrPortName);
							// Only numbers greater than zero are kept. The array is then trimmed
							// to the kept count.
							if (liComPortList[liIndexActualComPort] > 0)
								++liIndexActualComPort;
						}
						if (liIndexActualComPort < liComPortList.Length)
						{
							int[] liComPortListTemp = liComPortList;
							liComPortList = new int[liIndexActualComPort];
							for (int i = 0; i < liIndexActualComPort; i++)
								liComPortList[i] = liComPortListTemp[i];
						}
					}
				}

			// *****************************
			// method two to read com ports from registry
			if (liComPortList == null)
			{
				lRegKey = Registry.LocalMachine.OpenSubKey(@"Enum\Root\Ports");
				if (lRegKey != null)
				{
					// read all sub key names and write into string array:
					string[] lstraSubkeyNames = lRegKey.GetSubKeyNames();
					int liIndexActualComPort = 0;
					liComPortList = new int[lstraSubkeyNames.Length];
				
					for (int i = 0; i < lstraSubkeyNames.Length; i++)
					{
						cstrPortName = lRegKey.GetValue("PORTNAME") as string;
						if (cstrPortName == null)
							continue;
						cstrPortName = cstrPortName.ToUpper(_cultureInvariant);
						ToolFunctions.NextString(ref cstrPortName, "COM");
						liComPortList[liIndexActualComPort] = ToolFunctions.ToInt(cstrPortName);
						if (liComPortList[liIndexActualComPort] > 0)
							++liIndexActualComPort;
					}
					if (liIndexActualComPort < liComPortList.Length)
					{
						int[] liComPortListTemp = liComPortList;
						liComPortList = new int[liIndexActualComPort];
						for (int i = 0; i < liIndexActualComPort; i++)
							liComPortList[i] = liComPortListTemp[i];
					}
				}
			}

			// *****************************
			// method three to read com ports with EnumPorts
			if (liComPortList == null)
			{
				PORT_INFO_2[] lPortInfo = GetSerialPortsViaEnumPorts();
				if (lPortInfo != null)
				{
					liComPortList = new int[lPortInfo.Length];

					int liIndexActualComPort = 0;
					for (int i = 0; i < lPortInfo.Length; i++)
					{
						cstrPortName = lPortInfo[i].pPortName.ToUpper(_cultureInvariant);
						ToolFunctions.NextString(ref cstrPortName, "COM");
						// EnumPorts names end in a colon, which is split off before the number is
						// converted.
						liComPortList[liIndexActualComPort] = ToolFunctions.ToInt(ToolFunctions.NextString(ref cstrPortName, ":"));

						if (liComPortList[liIndexActualComPort] > 0)
							++liIndexActualComPort;
					}
					if (liIndexActualComPort < liComPortList.Length)
					{
						int[] liComPortListTemp = liComPortList;
						liComPortList = new int[liIndexActualComPort];
						for (int i = 0; i < liIndexActualComPort; i++)
							liComPortList[i] = liComPortListTemp[i];
					}
				}
			}

			if (liComPortList != null)
				Array.Sort(liComPortList);

			return liComPortList;
		}
		// ---------------------------------------------------------------------------
		// Class member functions
		// ---------------------------------------------------------------------------

		// ---------------------------------------------------------------------------
		/// <summary>
		/// Strip the /Device/ prefix of a device path name.
		/// </summary>
		/// <returns>Device name</returns>
		/// <param name="devicePathName">Device path name</param>
		// ---------------------------------------------------------------------------
		private static string StripDevicePath( string devicePathName ) 
		{
			string result = devicePathName;
			int i = devicePathName.LastIndexOf( '\\' );
			if ( i >= 0 ) 
			{
				try
				{
					result = devicePathName.Substring( i + 1 );
				}
				catch
				{
				}
			}
			return result;
		}

		// ---------------------------------------------------------------------------
		/// <summary>
		/// Get the name and number of a deviceName.
		/// </summary>
		/// <param name="devicePathName">Device path name</param>
		/// <param name="deviceName">Device name without numbers</param>
		/// <param name="deviceNumber">Device number</param>
		// ---------------------------------------------------------------------------
		private static void GetDeviceNameNumber(string devicePathName, out string deviceName, out int deviceNumber )
		{
			deviceName = StripDevicePath( devicePathName );
			deviceNumber = 0;
			int i = deviceName.IndexOfAny( _cstrNumbers.ToCharArray() );
			if ( i >= 0 ) 
			{
				try
				{
					deviceNumber = Convert.ToInt32( deviceName.Substring( i ) , CultureInfo.InvariantCulture);
					deviceName = deviceName.Substring( 0, i );
				}
				catch
				{
				}
			}
		}

		// ---------------------------------------------------------------------------
		/// <summary>
		/// Get the service description.
		/// </summary>
		/// <param name="serviceName">Service name</param>
		/// <param name="deviceNum">Device number</param>
		/// <returns>Description of the service; empty string, if the service was not found</returns>
		// ---------------------------------------------------------------------------
		private static string GetServiceDescription(string serviceName, int deviceNum)
		{
			string result = string.Empty;
			RegistryKey serviceKey;
			serviceKey = Registry.LocalMachine.OpenSubKey(_cstrRegKeyServices).OpenSubKey(serviceName);
			if (serviceKey != null)
			{
				string keyName =
				  serviceKey.OpenSubKey(_cstrRegSubKeyEnum)?.GetValue(String.Format("{0}", deviceNum))?.ToString();
				if (keyName != null)
				{
					RegistryKey key =
					  Registry.LocalMachine.OpenSubKey(_cstrRegKeyEnum).OpenSubKey(keyName);
					result = key?.GetValue(_cstrRegValDeviceDesc)?.ToString() ?? string.Empty;
				}
			}
			return result;
		}

		// ---------------------------------------------------------------------------
		/// <summary>
		/// Get the list of existing com ports in the system
		/// </summary>
		/// <returns>Array list with all existing names od COM ports in the system</returns>
		// ---------------------------------------------------------------------------
		/// the COM names are read from registry:
		/// HARDWARE/DEVICEMAP]/SERIALCOMM/\Device\VCP0	COM4

		private static List<PortItem> GetExistingComPortStrings()
		{
			var alPorts = new List<PortItem>();
			RegistryKey key;
			Hashtable hashRegistry = new Hashtable();
			Hashtable hashDescriptions = new Hashtable();
			// read all device paths and corresponding COM port names
			key = Registry.LocalMachine.OpenSubKey(_cstrRegKeySerialComm);
			if (key != null)
			{
				string[] vn = key.GetValueNames();
				for (int i = 0; i < vn.Length; i++)
				{
					string valueName = vn[i];
					// The key is the COM name and the value is the device path. Two device paths
					// that map to the same COM name make Add throw.
					hashRegistry.Add(key.GetValue(valueName), valueName);
				}
			}
			// read all service names
			ArrayList serviceNames = new ArrayList(Registry.LocalMachine.
			  OpenSubKey(_cstrRegKeyServices).GetSubKeyNames());
			// sort serviceNames for using BinarySearch() function
			serviceNames.Sort();
			// read all service cescriptions for the device paths
			IDictionaryEnumerator valNames = hashRegistry.GetEnumerator();
			while (valNames.MoveNext())
			{
				string serviceName;
				int deviceNum;
				GetDeviceNameNumber(valNames.Value.ToString(), out serviceName, out deviceNum);
				int index = serviceNames.BinarySearch(serviceName);
				if (index < 0)
				{
					// use first service name if name starting with known name
					foreach (string vex in serviceNames)
					{
						// Matches any service whose name contains the device name, not only names
						// that start with it. If none matches, the device name is used as is.
						if (vex.IndexOf(serviceName, StringComparison.InvariantCulture) >= 0)
						{
							serviceName = vex;
							break;
						}
					}
				}
				// get the description for a service name
				string desc = GetServiceDescription(serviceName, 0);
				if (!String.IsNullOrEmpty(desc))
					hashDescriptions.Add(valNames.Key, desc);
				else
					hashDescriptions.Add(valNames.Key, serviceName);

			}
			try
			{
				ManagementObjectSearcher cObjCollectionSearcher = new ManagementObjectSearcher(_cstrWmiNamespace, _cstrWmiQuery);
				ManagementObjectCollection cObjCollection = cObjCollectionSearcher.Get();
				foreach (ManagementObject cManagementObjectInstance in cObjCollection)
				{
					// WMI descriptions override the registry ones and can add ports missing there.
					// A WMI failure is ignored, so the registry results remain.
					hashDescriptions[cManagementObjectInstance["DeviceID"]] = cManagementObjectInstance["Description"];
				}
			}
			catch { }

			valNames = hashDescriptions.GetEnumerator();
			while (valNames.MoveNext())
			{
				alPorts.Add(new PortItem(valNames.Key.ToString(), valNames.Value.ToString()));
			}
			// return all port descriptions
			return alPorts;
		}

		// ---------------------------------------------------------------------------
		// Get the list of existing comm port descriptions in the system
		// ---------------------------------------------------------------------------
		/// <returns>Returns a list of available port names in the system. Returned
		/// strings are not sorted. To sort the list call Sort() method.</returns>
		public static List<PortItem> GetAvailablePortList()
		{
			// read descriptions of ports
			List<PortItem> alPorts = GetExistingComPortStrings();

			// if nothing found, use the older method
			if (alPorts.Count == 0)
			{
				int[] piSerialPorts = GetSerialPorts();
				for (int i = 0; i < piSerialPorts.Length; i++)
					alPorts.Add(new PortItem(piSerialPorts[i]));
			}
			return alPorts;
		}
		// ---------------------------------------------------------------------------

		public static bool GetComPortFromString(string portDesc, out int portNum)
		{
			var r = false;
			var match = Regex.Match(portDesc, @"COM\s*?(\d+)");
			if (match.Success)
			{
				try
				{
					var comNumber = match.Groups[1].Value;
					portNum = Convert.ToInt32(comNumber, CultureInfo.InvariantCulture);
					r = true;
				}
				catch (Exception)
				{
					portNum = -1;
				}
			}
			else
			{
				portNum = -1;
			}

			return r;
		}

	}
	/// <summary>
	/// A port entry. Index is the COM number, or 0 when the name does not start with "COM".
	/// </summary>
	public class PortItem
	{
		internal PortItem(int index)
		{
			this.Index = index;
			this.Name = GetPortNameFromIndex(index);
			this.Description = string.Empty;
		}


		internal PortItem(string name, string desc = "")
		{

			// Example: "COM7" gives 7.
			this.Index = name.StartsWith("COM", StringComparison.InvariantCulture) ? ToolFunctions.ToInt(name.Substring(3)) : 0;
			this.Name = name;
			this.Description = desc;
		}

		/// <summary>
		/// Example: 3 gives "COM3", using invariant culture.
		/// </summary>
		public static string GetPortNameFromIndex(int index) => "COM" + index.ToString(CultureInfo.InvariantCulture);
		public int Index { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }

	}
}
