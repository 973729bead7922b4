/*
 * Wraps the frame's IFdtTopology for one DTM module and forwards child creation, deletion, moves
 * and parent or child queries to it. Failures are caught and turned into default results.
 * GetDtmForSystemTag and ReleaseDtmForSystemTag share a reference-counted cache of other DTMs
 * keyed by system tag, guarded by a Monitor on the table's SyncRoot, so repeated lookups of one
 * tag hold one frame reference until the last release. The protocol checks read a DTM's FDT
 * parameter XML for bus categories. Release empties the cache and drops the topology and module,
 * after which the methods guarded by the topology check return their defaults.
 */
using System;
using System.Xml;
using System.Collections;
using Jigfdt.Fdt100;

using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;

namespace GenericBase.FdtStateMachine
{
    public class PacTopology
    {
        #region [Variables]
            /// <summary>
            /// Stays null when the container does not implement IFdtTopology; the guarded methods
            /// then skip the frame call and return their default.
            /// </summary>
            private IFdtTopology _FdtTopology = null;
            private CWBaseDTM _DTMModule;
            /// <summary>
            /// Maps system tag to LinkedDTM. Every read and write takes the lock on its SyncRoot,
            /// and Release sets it to null.
            /// </summary>
            private Hashtable _LinkedDTMs = null;
        #endregion

        #region [Constructor]
            /// <summary>
            /// A container without IFdtTopology still produces a usable object whose topology calls
            /// just return defaults.
            /// </summary>
            internal PacTopology(CWBaseDTM DTMModule, IFdtContainer pContainer)
            {
                if(pContainer is IFdtTopology)
                {
                    _FdtTopology = (IFdtTopology)pContainer;
                }
                this._DTMModule = DTMModule;
                _LinkedDTMs = new Hashtable();
            }

            /// <summary>
            /// Releases each cached DTM through the module's Topology, traces but ignores failures,
            /// and clears the container's DTM either way. Call it last, because it nulls the cache,
            /// topology and module.
            /// </summary>
            internal void Release()
            {
                // Captured before the try so Monitor.Exit receives the same object even after
                // _LinkedDTMs is set to null inside the lock.
                object LinkedDtmObject = _LinkedDTMs.SyncRoot;
                System.Threading.Monitor.Enter(LinkedDtmObject);
                try
                {
                    // Iterating a clone lets the table change during the loop without breaking the
                    // enumerator.
                    Hashtable LinkedDtmList = (Hashtable)_LinkedDTMs.Clone();
                    foreach (DictionaryEntry entry in LinkedDtmList)
                    {
                        LinkedDTM Container = (LinkedDTM)entry.Value;
                        try
                        {
                            _DTMModule.Topology.ReleaseDtmForSystemTag((string)entry.Key);
                        }
                        catch (Exception ex)
                        {
                            _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, ex);
                            //I cant do anything about it.
                        }
                        Container.DTM = null;
                    }
                    LinkedDtmList.Clear();
                    _LinkedDTMs.Clear();
                    _LinkedDTMs = null;
                }
                finally
                {
                    System.Threading.Monitor.Exit(LinkedDtmObject);
                }

                _FdtTopology = null;
                _DTMModule = null;
            }
            #endregion
      
        #region [Public Methods]
        /// <summary>
        /// Builds the document handed to the frame: an XML declaration, then an FDT root carrying
        /// the default, fdt and dtminfo namespace declarations, then whatever devInfo writes under
        /// that root. Returns the frame's answer, or "" when there is no topology or any step
        /// throws, in which case the exception is traced.
        /// </summary>
        public string CreateChild(DeviceTypeInfo devInfo, string ChannelPath)
        {
            XmlElement xmlElementParent;
            XmlElement xmlElementType;
            XmlDeclaration xmldecl;


            XmlDocument deviceInfo = new XmlDocument();
            string strSelectedDtm = "";

            if (_FdtTopology != null)
            {
                try 
                {
                    xmldecl = deviceInfo.CreateXmlDeclaration("1.0", "", "");
                    deviceInfo.AppendChild(xmldecl);

                    xmlElementParent = deviceInfo.CreateElement("FDT");
                    xmlElementParent.SetAttribute("xmlns", "x-schema:DTMInitSchema.xml");
                    xmlElementParent.SetAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");
                    xmlElementParent.SetAttribute("xmlns:dtminfo", "x-schema:DTMInformationSchema.xml");
                    xmlElementType = (XmlElement)deviceInfo.AppendChild(xmlElementParent);
                    devInfo.GetDeviceTypeInfo(deviceInfo, xmlElementType);

                    strSelectedDtm = _FdtTopology.CreateChild(deviceInfo.InnerXml, ChannelPath);
                }
                catch(Exception PrimaryException)
                {
                    // Trace
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, PrimaryException);
                  }
            }
            return strSelectedDtm;
        }        

        /// <summary>
        /// Same as the other overload, but devInfo is sent as ready-made XML. Returns "" when there
        /// is no topology or the call fails.
        /// </summary>
        public string CreateChild(string devInfo, string ChannelPath)
        {
            string strSelectedDtm = "";

            if (_FdtTopology != null)
            {
                try
                {
                    strSelectedDtm = _FdtTopology.CreateChild(devInfo, ChannelPath);                    
                }
                catch(Exception PrimaryException)
                {
                    // Trace
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, PrimaryException);
                }
            }
            return strSelectedDtm;
        }

        /// <summary>
        /// Returns false when there is no topology or the frame throws; the exception is neither
        /// traced nor rethrown.
        /// </summary>
        public bool DeleteChild(string DTMSystemTag , string ChannelPath)
        {
            bool bRetVal = false;

            if (_FdtTopology != null){ 
                try
                {
                    bRetVal = _FdtTopology.DeleteChild(DTMSystemTag , ChannelPath);    
                }
                catch(Exception err)
                {
                    string strtracetemp = err.Message; 
                }

            }
            return bRetVal;
        }

        /// <summary>
        /// Same failure handling as DeleteChild: false, with the exception swallowed.
        /// </summary>
        public bool MoveChild(string SystemTag ,string DestinationPath)
        {
            bool bRetVal = false;

            if (_FdtTopology != null){ 
                try
                {
                    bRetVal = _FdtTopology.MoveChild(SystemTag , DestinationPath);    
                }
                catch(Exception err)
                {
                    string strtracetemp = err.Message;
                }

            }
            return bRetVal;
        }

        /// <summary>
        /// Returns true whenever the frame supplied parent XML, even if no primary parent is found
        /// in it, and PrimaryParent then keeps the caller's value. A frame exception is traced and
        /// yields false.
        /// </summary>
        public bool GetParentNodes(string SystemTag, ref string PrimaryParent, ref string[] SystemTagList)
        {
            bool bRetVal = false;
            string strXML = null;
            if (_FdtTopology != null)
            {
                try
                {
                    strXML = _FdtTopology.GetParentNodes(SystemTag);
                }
                catch(Exception PrimaryException)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                }
                if (strXML != null)
                {
                    bRetVal = true;
                    XmlSeeker seekXML = new XmlSeeker(strXML);

                    // Primary Parents can occur two ways
                    // 1.) The Device has a set number of Input Electrical ports
                    //     The DtmPrimaryParentSystemTag then links to the Gateway that has the matching Input ports
                    // 2.) The Device has user selectable Input ports such as a Multiplexer
                    //     The DtmSystemTagList is then used to indicate the device that the user selected as the default master
                    //     This is indicated by the order of occurance in the DtmSystemTagList.  So the first DtmSystemTag 
                    //     in the DtmSystemTagList will be the Primary Parent

                    XmlNode PrimaryParentNode = seekXML.SelectSingleNode("//x:FDT/x:DtmParentList/x:DtmPrimaryParentSystemTag/@systemTag");
                    if (PrimaryParentNode != null)
                    {
                        PrimaryParent = PrimaryParentNode.Value;
                    }
                    else
                    {
                        // XPath positions start at 1, so [1] picks the first DtmSystemTag in the
                        // list.
                        PrimaryParentNode = seekXML.SelectSingleNode("//x:FDT/x:DtmParentList/x:DtmSystemTagList/x:DtmSystemTag[1]/@systemTag");
                        if (PrimaryParentNode != null)
                        {
                            PrimaryParent = PrimaryParentNode.Value;
                        }
                    }

                }
            }
            return bRetVal;
        }
        
        /// <summary>
        /// Replaces SystemTagList with one entry per DtmSystemTag under DtmChildList, in document
        /// order, and returns true; no matches give a zero-length array. Frame exceptions are
        /// traced and give false. LoadXml runs outside the try, so malformed XML throws
        /// XmlException to the caller.
        /// </summary>
        public bool GetChildNodes(string SystemTag, string ChannelPath , ref string [] SystemTagList)
        {
            bool bRetVal = false;
            string strXML = null;
            if (_FdtTopology != null)
            {
                try
                {
                    strXML = _FdtTopology.GetChildNodes(SystemTag , ChannelPath);
                }
                catch(Exception PrimaryException)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                }
                if (strXML != null)
                {
                    bRetVal = true;
                    
                    // Load it into the DOM and get the system tag list nodes
                    XmlDocument deviceInfo = new XmlDocument();
                    deviceInfo.LoadXml(strXML);

                    XmlNodeList list;
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(deviceInfo.NameTable);
                    // Must run before SelectNodes, which resolves the x prefix through nsmgr.
                    BaseFunctions.InitializeXMLNSManager(ref nsmgr, deviceInfo.DocumentElement);

                    list = deviceInfo.SelectNodes("//x:FDT/x:DtmChildList/x:DtmSystemTagList/x:DtmSystemTag", nsmgr);
                    SystemTagList = new string[list.Count];

                    int iIndex = 0;
                    foreach(XmlElement xmlSystemNode in list)
                    {
                        SystemTagList[iIndex] = xmlSystemNode.GetAttribute("systemTag");
                        iIndex++;
                    }
                }
            }
            return bRetVal;
        }

       
        #endregion // Public Methods

        /// <summary>
        /// Each successful call adds one reference that needs a matching ReleaseDtmForSystemTag.
        /// The first call for a tag fetches from the frame and caches it with count 1, and a second
        /// call returns the cached DTM and raises the count to 2. Returns null when there is no
        /// topology or the frame call fails.
        /// </summary>
        public IDtm GetDtmForSystemTag(string systemTag)
        {
            IDtm dtm = null;

            if (_FdtTopology != null)
            {
                System.Object LinkedDtmObject = _LinkedDTMs.SyncRoot;
                System.Threading.Monitor.Enter(LinkedDtmObject);
                try
                {
                    if (_LinkedDTMs.Contains(systemTag))
                    {
                        LinkedDTM container = (LinkedDTM)_LinkedDTMs[systemTag];
                        container.ReferenceCount = container.ReferenceCount + 1;
                        dtm = container.DTM;
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(LinkedDtmObject);
                }
                // The frame is called outside the lock, so another thread may cache the same tag
                // meanwhile; the re-check below covers that.
                if (dtm == null)
                {
                    try
                    {
                        dtm = _FdtTopology.GetDtmForSystemTag(systemTag);
                    }
                    catch (Exception PrimaryException)
                    {
                        _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                    }
                    if (dtm != null)
                    {
                        LinkedDtmObject = _LinkedDTMs.SyncRoot;
                        System.Threading.Monitor.Enter(LinkedDtmObject);
                        try
                        {
                            // Another caller cached this tag while the lock was free. The extra
                            // frame reference just obtained is released, and the existing entry
                            // counts one more reference, rather than adding a duplicate key that
                            // Hashtable.Add would reject.
                            if (_LinkedDTMs.Contains((object)systemTag))
                            {
                                try
                                {
                                    //We release the inner one. 
                                    _FdtTopology.ReleaseDtmForSystemTag(systemTag);
                                }
                                catch (Exception ex)
                                {
                                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, ex);
                                }
                                LinkedDTM container = (LinkedDTM)_LinkedDTMs[systemTag];
                                container.ReferenceCount = container.ReferenceCount + 1;
                            }
                            else {
                                _LinkedDTMs.Add(systemTag, new LinkedDTM(dtm));
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(LinkedDtmObject);
                        }
                    }
                }
            }
            return dtm;
        }

        /// <summary>
        /// Drops one reference to a cached tag. A count of 2 becomes 1 and returns true without
        /// contacting the frame. At count 1 the frame release runs, its result is returned, and the
        /// entry is removed even if that release throws. A tag not in the cache, or no topology,
        /// gives false.
        /// </summary>
        public bool ReleaseDtmForSystemTag(string systemTag)
        {
            bool success = false;

            if (_FdtTopology != null)
            {
                object LinkedDtmObject = _LinkedDTMs.SyncRoot;
                System.Threading.Monitor.Enter(LinkedDtmObject);
                try
                {
                    if (_LinkedDTMs.Contains(systemTag))
                    {
                        LinkedDTM container = (LinkedDTM)_LinkedDTMs[systemTag];
                        if (container.ReferenceCount == 1)
                        {
                            try
                            {
                                success = _FdtTopology.ReleaseDtmForSystemTag(systemTag);
                            }
                            catch (Exception ex)
                            {
                                _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, ex);
                            }                            
                            container.DTM = null;
                            _LinkedDTMs.Remove(systemTag);
                        }
                        else
                        {
                            container.ReferenceCount = container.ReferenceCount - 1;
                            success = true;
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(LinkedDtmObject);
                }
            }
            return success;
        }

        /// <summary>
        /// Takes this module's primary parent from GetParentNodes and checks it with
        /// DTMSupportsProtocol; an empty parent tag gives false.
        /// </summary>
        public bool DTMParentSupportsProtocol(string strProtocolId, bool bAsSupported)
        {
            bool bRetVal = false;
            string strParentSystemTag = "";
            string [] strChildren = null;

            GetParentNodes(_DTMModule.SystemTag, ref strParentSystemTag , ref strChildren);
            if (strParentSystemTag != "")
            {
                bRetVal = DTMSupportsProtocol(strParentSystemTag, strProtocolId , bAsSupported);
            }
            return bRetVal;
        }


        /// <summary>
        /// Fetches the DTM straight from the frame, bypassing the reference cache. It reads the
        /// DTM's FDT parameter XML and scans BusCategory entries whose busCategory matches
        /// strProtocolId ignoring case. A match typed "supported" when bAsSupported is true, or
        /// "required" when it is false, sets true and stops the scan. A match with no
        /// CommunicationTypeEntry also sets true, but the scan continues. Example: "profibus"
        /// against a busCategory of "PROFIBUS" marked required, with bAsSupported false, gives
        /// true.
        /// </summary>
        public bool DTMSupportsProtocol(string strDtmSystemTag, string strProtocolId, bool bAsSupported)
        {
            bool bRetVal = false;

            if (_FdtTopology != null)
            {
                IDtmParameter commdtm = null;
                try
                {
                    IDtm dtm = _FdtTopology.GetDtmForSystemTag(strDtmSystemTag);
                    if (dtm is IDtmParameter)
                    {
                        commdtm = (IDtmParameter)dtm;
                    }
                }
                catch (Exception PrimaryException)
                {
                    _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                }
                if (commdtm != null)
                {
                    try
                    {
                        XmlSeeker seekXML = new XmlSeeker(commdtm.GetParameters("FDT"));

                        XmlNodeList busCategories = seekXML.SelectNodes("//x:FDT/fdt:DtmDeviceType/fdt:BusCategories/fdt:BusCategory");
                                                                         
                        strProtocolId = strProtocolId.ToUpper();

                        foreach (XmlNode xmlEle in busCategories)
                        {
                            XmlNode nodebusCategory = xmlEle.Attributes.GetNamedItem("busCategory");
                            XmlNode nodeCommunicationType = seekXML.SelectSingleNode("//x:FDT/fdt:DtmDeviceType/fdt:BusCategories/fdt:BusCategory[@busCategory='" + nodebusCategory.InnerText + "']/fdt:CommunicationTypeEntry/@communicationType");
                        
                            if (nodebusCategory.Value.ToUpper() == strProtocolId)
                            {
                                if (nodeCommunicationType != null)
                                {
                                    // && binds tighter than ||, so this reads as (wanted supported
                                    // and typed supported) or (wanted required and typed
                                    // required).
                                    if (bAsSupported && nodeCommunicationType.Value == "supported" ||
                                        !bAsSupported && nodeCommunicationType.Value == "required")
                                    {
                                        bRetVal = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    bRetVal = true;
                                }
                            }
                        }
                    }
                    catch(Exception PrimaryException)                    
                    {
                        _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                    }

                    try
                    {
                        // Releases the frame reference taken above; it is separate from the
                        // counted references held in _LinkedDTMs.
                        _FdtTopology.ReleaseDtmForSystemTag(strDtmSystemTag);
                    }
                    catch (Exception PrimaryException)
                    {
                        _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.GENERICBASE, PrimaryException);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Any exception from the frame call is traced and "" is returned.
        /// </summary>
        public string GetDtmInfoList()
        {
            string strRetVal = "";
            try
            {
                strRetVal = _FdtTopology.GetDtmInfoList();
            }
            catch (Exception PrimaryException)
            {
                _DTMModule.Tracer.Exception(Tracer.TRACE_MODULE.FDT, PrimaryException);
            }
            return strRetVal;
        }

        /// <summary>
        /// Cache entry holding the DTM and how many GetDtmForSystemTag calls still hold it. The
        /// count starts at 1 for the call that created the entry.
        /// </summary>
        private class LinkedDTM
        {

            public int ReferenceCount { get; set; }


            public IDtm DTM { get; set; }

            public LinkedDTM(IDtm pDTM)
            {
                ReferenceCount = 1;
                DTM = pDTM;
            }
        }
    }
}
