/*
 * Watches WMI for Win32_PnPDevice instances being created or deleted and calls the supplied
 * callback for each one. The constructor only builds the query and subscribes the handler; events
 * flow after WatchStart. WatchStop or Dispose then stop and dispose the watcher.
 */
using System;
using System.Management;

namespace CommDTM.Helpers
{
    public class UsbWatchService : IDisposable
    {
        private readonly ManagementEventWatcher _moWatcher;
        private readonly Action _UsbChangedCallback;
        private bool disposedValue;

        public UsbWatchService(Action usbchangedcallback)
        {
            _UsbChangedCallback = usbchangedcallback;
            // __InstanceOperationEvent also matches modifications, which the handler ignores.
            // WithinInterval makes WMI poll every 3 seconds, so a plug or unplug can be reported
            // up to that long afterwards.
            WqlEventQuery mgQuery = new WqlEventQuery
            {
                EventClassName = "__InstanceOperationEvent",
                WithinInterval = new TimeSpan(0, 0, 3),
                Condition = "TargetInstance ISA 'Win32_PnPDevice'"
            };

            ManagementScope mgScope = new ManagementScope(@"root\CIMV2");
            // The watcher is set never to time out while waiting for events.
            _moWatcher = new ManagementEventWatcher(mgScope, mgQuery)
            {
                Options = { Timeout = ManagementOptions.InfiniteTimeout }
            };

            _moWatcher.EventArrived += DeviceChangedEvent;
        }

        /// <summary>
        /// Start watching USB devices
        /// </summary>
        public void WatchStart()
        {
            _moWatcher.Start();
        }

        /// <summary>
        /// Stop The Service
        /// </summary>
        public void WatchStop()
        {
            // Stopping and disposing are wrapped separately, so a failed Stop still lets Dispose
            // run.
            if (_moWatcher != null)
            {
                try
                {
                    _moWatcher.Stop();
                    _moWatcher.EventArrived -= DeviceChangedEvent;
                }
                catch (Exception)
                {
                    // unable to stop ManagementEventWatcher
                }

                try
                {
                    _moWatcher.Dispose();
                }
                catch (Exception)
                {
                    // unable to dispose ManagementEventWatcher
                }
            }
        }

        private void DeviceChangedEvent(object sender, EventArrivedEventArgs e)
        {
            string newEventClassPath = e.NewEvent.ClassPath.ClassName;
            // Creation and deletion both call the same callback with no arguments, so the caller
            // cannot tell which happened. ManagementEventWatcher raises this event on its own
            // thread, not on the thread that called WatchStart.
            switch (newEventClassPath)
            {
                case "__InstanceDeletionEvent":
                    // device disconnected
                    _UsbChangedCallback.Invoke();
                    break;

                case "__InstanceCreationEvent":
                    // device connected
                    _UsbChangedCallback.Invoke();
                    break;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // WatchStop does not set disposedValue, so Dispose after WatchStop repeats Stop and
            // Dispose, and any exception from these is swallowed.
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        _moWatcher.Stop();
                    }
                    catch { }

                    try
                    {
                        _moWatcher.Dispose();
                    }
                    catch { }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
