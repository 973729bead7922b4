/*
 * Keeps device descriptors keyed by device name, loaded from a device list XML file or taken from
 * descriptors passed in. Loading reads each DEVICE element directly under the first DEVICES
 * element and builds it through the overridable NewDeviceDescriptor. It skips empty or duplicate
 * names, so the first entry with a name wins. A missing or unreadable file gives an empty list,
 * and after disposal the name and lookup methods return null or zero.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using FdtBase.General;
using GenericBase.Tracer;
using System.Runtime.InteropServices;

namespace FdtBase.DeviceDescription
{
    [ComVisible(false)]
    public class DeviceDescriptorList : BaseClass
    {
        private const string CDEVICELISTFILE = "DEVICELIST.XML";
        private Dictionary<string, DeviceDescriptor> m_DeviceList;

        /// <summary>
        /// A null filename falls back to DEVICELIST.XML inside devicelistdir.
        /// </summary>
        public DeviceDescriptorList(CWTracer tracer, string devicelistdir, string filename = null)
            : base(tracer)
        {
            if (filename == null)
            {
                filename = CDEVICELISTFILE;
            }
            this.LoadDeviceList(devicelistdir, filename);
        }
        /// <summary>
        /// Unlike file loading, a duplicate device name here makes Dictionary.Add throw; a null
        /// array gives an empty list.
        /// </summary>
        public DeviceDescriptorList(CWTracer tracer, params DeviceDescriptor[] devdescs)
            : base(tracer)
        {
            this.m_DeviceList = new Dictionary<string, DeviceDescriptor>();
            if (devdescs != null)
            {
                foreach (DeviceDescriptor dd in devdescs)
                {
                    this.m_DeviceList.Add(dd.DeviceName, dd);
                }
            }
        }

        protected override bool Dispose(bool disposing)
        {
            bool retValue = false;
            if (disposing)
            {
                try
                {
                    this.m_DeviceList.Clear();
                    retValue = true;
                }
                catch
                {
                }
            }
            else
            {
                retValue = true;
            }

            if (retValue)
                this.m_DeviceList = null;

            return retValue;
        }
        /// <summary>
        /// Names come out in the dictionary's enumeration order. The result is null after disposal
        /// and an empty array when nothing was loaded.
        /// </summary>
        public string[] GetDeviceNameList()
        {
            string[] names = null;

            if (!this.IsDisposed)
            {
                int i = 0;
                names = new string[this.m_DeviceList.Count];
                foreach (string name in this.m_DeviceList.Keys)
                {
                    names[i++] = name;
                }
            }
            return names;
        }
        /// <summary>
        /// Returns null for an unknown name or after disposal.
        /// </summary>
        public DeviceDescriptor GetDescriptionByName(string devicename)
        {
            DeviceDescriptor devdesc = null;
            if (!this.IsDisposed)
            {
                if (this.m_DeviceList.ContainsKey(devicename))
                {
                    devdesc = this.m_DeviceList[devicename];
                }
            }
            return devdesc;
        }
        internal int Count
        {
            get
            {
                if (this.IsDisposed)
                {
                    return 0;
                }
                else
                {
                    return this.m_DeviceList.Count;
                }
            }
        }
        /// <summary>
        /// Returns a new list on each call, so changing it does not alter the stored descriptors.
        /// </summary>
        public List<DeviceDescriptor> List
        {
            get
            {
                return new List<DeviceDescriptor>(this.m_DeviceList.Values);
            }
        }

        private void LoadDeviceList(string devicelistdir, string filename)
        {
            this.m_DeviceList = new Dictionary<string, DeviceDescriptor>();

            filename = System.IO.Path.Combine(devicelistdir, filename);
            if (System.IO.File.Exists(filename))
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                xmldoc.XmlResolver = null;
                try
                {
                    xmldoc.Load(filename);
                }
                catch (Exception e)
                {
                    // A read or parse failure is traced and leaves the list empty instead of
                    // throwing.
                    xmldoc = null;
                    this.Tracer.Exception(TRACE_MODULE.DTM1, e);
                }
                if (xmldoc != null)
                {
                    // The XPath //DEVICES finds the first DEVICES element at any depth, not only
                    // directly under the root.
                    XmlElement rootelement = (XmlElement)xmldoc.DocumentElement.SelectSingleNode("//DEVICES");
                    if (rootelement != null)
                    {
                        foreach (XmlNode node in rootelement.ChildNodes)
                        {
                            XmlElement element = node as XmlElement;
                            if (element != null && element.Name == "DEVICE")
                            {
                                DeviceDescriptor devdesc = this.NewDeviceDescriptor(element, devicelistdir);
                                // Empty names are dropped, and for duplicates the first entry is
                                // kept.
                                if (devdesc.DeviceName != "" && !this.m_DeviceList.ContainsKey(devdesc.DeviceName))
                                {
                                    this.m_DeviceList.Add(devdesc.DeviceName, devdesc);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Override to create a descriptor subclass; it is called once per DEVICE element during
        /// loading.
        /// </summary>
        protected virtual DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir)
        {
            return new DeviceDescriptor(this.Tracer, element, devicelistdir);
        }
    }
}
