// Stand-in for the WMI service (System.Management), which Mono does not have: only the members the DTM calls.
// The serial-port query (Win32_SerialPort) is answered from the serial device map
// HKLM\HARDWARE\DEVICEMAP\SERIALCOMM, each port described by its driver's device description, and the event
// watcher polls that map within the query's interval, raising __InstanceCreationEvent for each port that appears
// and __InstanceDeletionEvent for each one that goes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementPath
    {
        public string ClassName { get; internal set; }
    }

    /// <summary>
    /// A WMI object: its class and its properties by name; a property it lacks reads as null.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementBaseObject(string className)
        {
            ClassPath = new ManagementPath { ClassName = className };
        }

        public ManagementPath ClassPath { get; }

        public object this[string propertyName]
        {
            get { return properties.TryGetValue(propertyName, out var value) ? value : null; }
            internal set { properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className) : base(className)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string scope, string queryString)
        {
        }

        /// <summary>
        /// One Win32_SerialPort per entry of the serial device map: DeviceID is its COM name.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var ports = new List<ManagementObject>();
            foreach (var entry in SerialDeviceMap.Read())
            {
                var port = new ManagementObject("Win32_SerialPort");
                port["DeviceID"] = entry.Value;
                port["Description"] = SerialDeviceMap.Description(entry.Key);
                ports.Add(port);
            }
            return new ManagementObjectCollection(ports);
        }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }
    }

    public class WqlEventQuery
    {
        public string EventClassName { get; set; }
        public TimeSpan WithinInterval { get; set; }
        public string Condition { get; set; }
    }

    public class ManagementOptions
    {
        public static readonly TimeSpan InfiniteTimeout = TimeSpan.MaxValue;

        public TimeSpan Timeout { get; set; } = InfiniteTimeout;
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Polls the serial device map every WithinInterval of the query (one second if none is set) and
    /// raises EventArrived on a pool thread for each device that was added or removed since the last look.
    /// </summary>
    public class ManagementEventWatcher : IDisposable
    {
        private readonly object sync = new object();
        private readonly TimeSpan interval;
        private Timer timer;
        private Dictionary<string, string> known;

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            interval = query.WithinInterval > TimeSpan.Zero ? query.WithinInterval : TimeSpan.FromSeconds(1);
        }

        public ManagementOptions Options { get; } = new ManagementOptions();

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            lock (sync)
            {
                Stop();
                known = SerialDeviceMap.Read();
                timer = new Timer(Poll, null, interval, interval);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll(object state)
        {
            Dictionary<string, string> before;
            Dictionary<string, string> now = SerialDeviceMap.Read();
            lock (sync)
            {
                if (timer == null)
                {
                    return;
                }
                before = known;
                known = now;
            }
            // An entry is a device with its COM name: a renamed port goes and comes back.
            foreach (var added in now.Where(entry => !before.Contains(entry)))
            {
                Raise("__InstanceCreationEvent");
            }
            foreach (var removed in before.Where(entry => !now.Contains(entry)))
            {
                Raise("__InstanceDeletionEvent");
            }
        }

        private void Raise(string eventClass)
        {
            EventArrived?.Invoke(this, new EventArrivedEventArgs(new ManagementBaseObject(eventClass)));
        }
    }

    /// <summary>
    /// HKLM\HARDWARE\DEVICEMAP\SERIALCOMM: device path (e.g. \Device\HartModem0) to COM name (e.g. COM1).
    /// </summary>
    internal static class SerialDeviceMap
    {
        public static Dictionary<string, string> Read()
        {
            var map = new Dictionary<string, string>();
            using (var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                foreach (var device in key?.GetValueNames() ?? new string[0])
                {
                    if (key.GetValue(device) is string port)
                    {
                        map[device] = port;
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// \Device\HartModem0 is instance 0 of the driver service HartModem; its Enum value names the device
        /// whose DeviceDesc describes it. Without those keys the device's own name is its description.
        /// </summary>
        public static string Description(string devicePath)
        {
            string device = devicePath.Substring(devicePath.LastIndexOf('\\') + 1);
            string service = device.TrimEnd("0123456789".ToCharArray());
            string instance = device.Length > service.Length ? device.Substring(service.Length) : "0";
            string instancePath;
            using (var serviceEnum = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + service + @"\Enum"))
            {
                instancePath = serviceEnum?.GetValue(instance) as string;
            }
            if (instancePath == null)
            {
                return device;
            }
            using (var deviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + instancePath))
            {
                return deviceKey?.GetValue("DeviceDesc") as string ?? device;
            }
        }
    }
}
