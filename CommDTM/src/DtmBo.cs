/*
 * Holds the dataset of a HART communication DTM and reacts to values written from its windows.
 * OnInitializeDataset registers the interface, serial and protocol settings, status and error
 * objects, child lists, address-assignment objects and a print menu. WriteGUIValue then lets the
 * base class store each write and, on success, starts follow-up work chosen by object id. Address
 * scans and address changes run through an InternalChild on the module's channel. They set the
 * assignment state to Scanning or WritingDeviceAddress, and their callbacks write the resulting
 * list and return the state to Idle. Child DTMs are reached through the topology by system tag,
 * and their parameter XML is edited in place.
 */
namespace CommDTM
{
    using CommDTM.Helpers;
    using CommDTM.TransactionManager.HART;
    using CommDTM.Variables;
    using CommDTM.Variables.BaseClasses;
    using FdtBase.BusinessObject;
    using FdtBase.DeviceDescription;
    using FdtBase.Printing;
    using GenericBase.BaseClasses;
    using GenericBase.BaseClasses.Xml;
    using GenericBase.DataBase;
    using GenericBase.FdtStateMachine;
    using GenericBase.Tracer;
    using Jigfdt.Fdt100;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Xml;

    /// <summary>
    /// Business object behind the DTM's dataset, hidden from COM clients. It owns the two child
    /// collections and passes user-facing error text to the delegate given to the constructor.
    /// </summary>
    [ComVisible(false)]
    public class DtmBo : BaseDataItemBo
    {
        #region variables

        /// <summary>
        /// Child device list. AddChildToDeviceList, RemoveChildFromDeviceList and SetChildAddress
        /// edit it, and it is refreshed when the address-assignment window opens while online. It
        /// adds its own dataset object under VarChildrenList.
        /// </summary>
        private readonly DtmChildCollection varChildrenList;
        /// <summary>
        /// Second collection, registered under VarChildrenAddresses. A GUI write to that id is
        /// deserialized into system tag and address pairs, and WriteGUIValue applies them one child
        /// at a time.
        /// </summary>
        private readonly DtmChildCollection varChildrenAddresses;

        /// <summary>
        /// Signature of the callback that receives a message to show the user.
        /// </summary>
        public delegate void delOnErrorMessage(string message);

        /// <summary>
        /// Set once in the constructor. SetDeviceAddress calls it when writing a new polling
        /// address fails, either with plain text or with the HART response code in hex.
        /// </summary>
        private readonly delOnErrorMessage onErrorMessageAction;

        /// <summary>
        /// dtm information object
        /// </summary>
        private readonly DtmInfo dtmInfo = new DtmInfo();

        #endregion variables

        #region constructor

        /// <summary>
        /// Initializes a new instance of the Dtm() class.
        /// </summary>
        public DtmBo(string datapath, delOnErrorMessage errorMessageAction)
            : base(datapath, false, true)
        {
            // The collections are created here but add their dataset objects only later, in
            // OnInitializeDataset.
            this.varChildrenList = new DtmChildCollection(this, OBJID.VarChildrenList);

            this.varChildrenAddresses = new DtmChildCollection(this, OBJID.VarChildrenAddresses);

            this.onErrorMessageAction = errorMessageAction;
        }

        #endregion constructor

        #region Dataset

        /// <summary>
        /// Get the Devicedescriptor
        /// </summary>
        protected override DeviceDescriptorList GetDeviceDescriptorList()
        {
            // Builds the description list from the tracer and the data path handed to the
            // constructor.
            return new DeviceDescription.CommDTMDeviceDescriptorList(Tracer, this.DataPath);
        }

        /// <summary>
        /// Create the dataset
        /// </summary>
        protected override void OnInitializeDataset(DeviceDescriptor devdesc)
        {
            // Any exception while building the dataset is only traced, not rethrown. Objects added
            // before the failure remain, the rest are missing, and TraceOut is skipped.
            try
            {
                this.Tracer.TraceIn();

                // The base dataset is created first, and everything below is added on top of it.
                base.OnInitializeDataset(devdesc);

                //Private Dialog enable 
                this.AddObjectInt((int)OBJID.VarPrivateDialogsEnabled, 0, string.Empty, PERSISTENT.NOTHING, true, null, false);

                //Communication Enabled 
                this.AddObjectInt((int)OBJID.VarConnected, 0, string.Empty, PERSISTENT.NOTHING, true, null, false);

                //Communication Interface 
                this.AddDataItem(new DataItem<int>(OBJID.VarCommunicationInterface, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
                // Choices are stored as index=text pairs joined by '|'. Here that gives 0=HART
                // Modem|1=HART Multiplexer Modem|2=Extended HART Modem.
                this.AddDataItem(new DataItem<string>(OBJID.VarCommunicationInterfaceList, CreateCommInterfaceList(), false, false));

                //serial Interface
                this.AddDataItem(new DataItem<string>(OBJID.VarSerialInterfaceList, string.Empty, false, false));
                // Filled from the selected port's PortName when the communication interface is
                // written, and printed instead of the raw selection.
                this.AddDataItem(new DataItem<string>(OBJID.VarSerialInterfaceDes, string.Empty, false, false));
                // The serial-interface item receives the ids of the port list and port description
                // items so it can refer to them.
                this.AddDataItem(new DataItemSerialInterface(OBJID.VarSerialInterface, OBJID.VarSerialInterfaceList, OBJID.VarSerialInterfaceDes, this));

                //Communication settings 
                //Master Type
                this.AddDataItem(new DataItem<int>(OBJID.VarMasterType, 1, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                //Preamble Count
                this.AddDataItem(new DataItem<int>(OBJID.VarPreambleCount, 5, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                //Retries 
                this.AddDataItem(new DataItem<int>(OBJID.VarRetries, 3, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
                
                //Address Scan start
                this.AddDataItem(new DataItem<int>(OBJID.VarScanStartAddress, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
                // Scan start and stop both offer 0 to 60, which is 61 entries (0=0|1=1|...|60=60),
                // and both default to 0.
                this.AddDataItem(new DataItem<string>(OBJID.VarScanStartAddressList, CreateNumberList(0, 60), false, true));

                //Address Scan stop
                this.AddDataItem(new DataItem<int>(OBJID.VarScanStopAddress, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
                this.AddDataItem(new DataItem<string>(OBJID.VarScanStopAddressList, CreateNumberList(0, 60), false, true));

                //Communication Timeout + timeput unit 
                this.AddDataItem(new DataItem<int>(OBJID.VarCommunicationTimeout, 2, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
                // The timeout list starts at 1, so it offers 60 entries from 1=1 to 60=60; the
                // default 2 lies inside that range.
                this.AddDataItem(new DataItem<string>(OBJID.VarCommunicationTimeoutList, CreateNumberList(1, 60), false, true));

                //Baud Rate 
                this.AddDataItem(new DataItem<int>(OBJID.VarBaudRate, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                //RTS
                this.AddDataItem(new DataItem<int>(OBJID.VarRts, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });
             
                //Nr. of stopbits 
                this.AddDataItem(new DataItem<int>(OBJID.VarNumofStopBits, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                //DTR 
                this.AddDataItem(new DataItem<int>(OBJID.VarDtr, 0, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                //Parity
                this.AddDataItem(new DataItem<int>(OBJID.VarParity, 1, true, true) { ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline });

                this.AddDataItem(new DataItem<string>(OBJID.LabelCommunicationTimeoutUnit, string.Empty, false, false));

                this.AddDataItem(new DataItem<string>(OBJID.LabelAddressScan, string.Empty, false, false));

                this.AddDataItem(new DataItem<string>(OBJID.LabelHartProtocoll, string.Empty, false, false));

                //DeviceName
                this.AddObjectInt((int)OBJID.VarDtmName, devdesc.DeviceName, string.Empty, PERSISTENT.NOTHING, true, null, false);

                //DevicePicture
                this.AddObjectInt((int)OBJID.VarDevicePicture, devdesc.DevicePicture, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // Tag and long tag start empty and, like every object added here with
                // PERSISTENT.NOTHING, are passed that persistence setting.
                this.AddObjectInt((int)OBJID.DT_Tag, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                this.AddObjectInt((int)OBJID.DT_Long_Tag, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // Version, build date, install folder and manufacturer are fixed when the dataset
                // is created. The date uses ToShortDateString, so its format follows the current
                // culture.
                this.AddObjectInt((int)OBJID.VarDtmVersion, this.dtmInfo.CDEVDTM_VERSION, string.Empty, PERSISTENT.NOTHING, true, null, false);

                this.AddObjectInt((int)OBJID.VarDtmBuildDate, this.dtmInfo.CDEV_DATE.ToShortDateString(), string.Empty, PERSISTENT.NOTHING, true, null, false);

                // The install path is the folder of the assembly that defines this object's
                // runtime type, so a subclass in another assembly reports that assembly's folder.
                this.AddObjectInt((int)OBJID.VarDtmInstallPath, Path.GetDirectoryName(Assembly.GetAssembly(this.GetType()).Location), string.Empty, PERSISTENT.NOTHING, true, null, false);

                this.AddObjectInt((int)OBJID.VarDtmManufacturer, this.dtmInfo.CDEV_COMPANY, string.Empty, PERSISTENT.NOTHING, true, null, false);

                this.AddObjectInt((int)OBJID.ProjectTagModemAddress, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // The error, response code, response status, device status, message and process
                // variable objects are all registered with ReadOnlyOnline.
                this.AddObjectInt((int)OBJID.VarError, 0, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarComplError, 0, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarCommandResponseCode, 0, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarCommandResponseStatus, 0, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarDeviceStatus, 0, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarCommandErrorMessage, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                this.AddObjectInt((int)OBJID.VarProcessVariables, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, enumReadOnlyHandling.ReadOnlyOnline, false);

                // Each collection adds its own object.
                this.varChildrenList.InitializeDataset();

                this.varChildrenAddresses.InitializeDataset();

                this.AddObjectInt((int)OBJID.DeviceAddressAssignmentAddressScanWarningResult, 0, string.Empty, PERSISTENT.NOTHING, true, null, false);

                //cal locking
                this.AddObjectInt((int)OBJID.VarLock, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // The assignment list and state objects are registered by their own variable
                // classes. SetDeviceAddress and RefresheDeviceAddressAssignementList read and
                // write them through those same classes.
                CommDTM.Variables.VarDeviceAddressAssignmentList.Init(this);

                CommDTM.Variables.VarDeviceAddressAssignmentState.Init(this);

                // Written by the device address list (refresh request, new address) and by each
                // transaction (communication log record).
                this.AddObjectInt((int)OBJID.VarDeviceAddressAssignmentListRefresh, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // Receives a serialized AddressAssignment, which WriteGUIValue hands to
                // SetDeviceAddress.
                this.AddObjectInt((int)OBJID.VarDeviceAddressAssignmentNewAddress, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                this.AddObjectInt((int)OBJID.VarCommunicationLogList, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // The menus the windows write under (SetWriteMenu, WriteVariable); a write under a name the dataset lacks fails.
                this.AddObjectInt((int)OBJID.MenuConfiguration, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);
                this.AddObjectInt((int)OBJID.MenuDeviceAddressAssignmentList, string.Empty, string.Empty, PERSISTENT.NOTHING, true, null, false);

                // Print
                PrintRootMenu root = new PrintRootMenu(this.Tracer, OBJID.MenuConfigurationExtModem.ToString());
                // The root is registered before its children are attached. The 13 variables below
                // are printed in the order they are added.
                this.AddPrintMenu(root);
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarCommunicationInterface.ToString()));
                // The port description is printed rather than the port index.
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarSerialInterfaceDes.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarBaudRate.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarNumofStopBits.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarRts.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarDtr.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarParity.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarMasterType.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarPreambleCount.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarRetries.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarScanStartAddress.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarScanStopAddress.ToString()));
                root.AddSubNode(new PrintVariable(this.Tracer, OBJID.VarCommunicationTimeout.ToString()));

                this.Tracer.TraceOut();
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }

        /// <summary>
        /// Get the variable name for an id
        /// </summary>
        /// <param name="var">variable id</param>
        /// <returns>variable name</returns>
        protected override string GetVariableName(int var)
        {
            // Returns the OBJID enum name, so OBJID.VarRetries gives "VarRetries". An id with no
            // enum member yields its digits, for example "12345".
            return ((OBJID)var).ToString();
        }

        #endregion Dataset

        #region event handler

        /// <summary>
        /// dtm is initialized (only models standard channel)
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // State changes are watched only after base initialization. OnStateChange uses them to
            // hook ActiveX events once the DTM goes online.
            this.DTMModule.Delegates.DelegateStateChanged += this.OnStateChange;
        }

        /// <summary>
        /// write value from GUI
        /// </summary>
        /// <param name="enDataSet">dataset</param>
        /// <param name="ObjectId">object id</param>
        /// <param name="Value">new value (as string if all checks are done)</param>
        /// <returns>ok</returns>
        public override bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
        {
            // The base class handles and stores the value first. The follow-up actions below run
            // only when it reports success, and its result is returned unchanged.
            bool result = base.WriteGUIValue(enDataSet, ObjectId, Value);

            if (result)
            {
                switch (ObjectId)
                {
                    case (int)OBJID.VarDeviceAddressAssignmentListRefresh:
                        // Starts a bus scan that rebuilds the assignment list when the scan
                        // answers.
                        this.RefresheDeviceAddressAssignementList();
                        break;

                    case (int)OBJID.VarChildrenAddresses:
                        // The value must be a string here. Each deserialized entry updates both
                        // the child list and the child DTM's slave address through
                        // SetChildAddress.
                        foreach (var item in DtmChildCollection.Deserialize((string)Value))
                        {
                            this.SetChildAddress(item.SystemTag, item.Address);
                        }

                        break;

                    case (int)OBJID.VarCommunicationInterface:
                        // The description is the name of the chosen serial port, e.g. "COM2".
                        this.GetObject(DATASET.OFFLINE, (int)OBJID.VarSerialInterfaceDes).Value = ((DataItemSerialInterface)this.GetDataItem(OBJID.VarSerialInterface)).PortName;
                        break;

                    case (int)OBJID.VarDeviceAddressAssignmentNewAddress:
                        this.SetDeviceAddress(Value);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a new polling address to one device and, on success, updates that entry in the
        /// assignment list. It does nothing when the value deserializes to null or carries no new
        /// address.
        /// </summary>
        private void SetDeviceAddress(object Value)
        {
            AddressAssignment assignmentItem = AddressAssignment.Deserialize(Value);

            if (assignmentItem != null)
            {
                if (assignmentItem.DeviceNewAddress.HasValue)
                {
                    // The state stays WritingDeviceAddress until the callback sets it back to
                    // Idle, which happens on every path including failures.
                    CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.WritingDeviceAddress);

                    // A new address outside 0 to 255 makes Convert.ToByte throw before any command
                    // is sent.
                    byte deviceNewAddress = Convert.ToByte(assignmentItem.DeviceNewAddress, System.Globalization.CultureInfo.InvariantCulture);
                    byte deviceAddress = assignmentItem.DeviceAddress;

                    // A temporary child on the channel named by the module sends the command. The
                    // module must be a DtmMain and that channel a DtmChannel, or the casts throw.
                    InternalChild scanDevice = new InternalChild(
                        (DtmChannel)this.DTMModule.Channel(((DtmMain)this.DTMModule).ChannelName));

                    // The callback reports the transport error and the device's response code
                    // separately. A fresh Guid string is passed as the first argument of each
                    // request.
                    scanDevice.ExecuteSetPollingAddress(Guid.NewGuid().ToString(), deviceAddress, deviceNewAddress, delegate(GenericBase.BaseClasses.COMMUNICATION_ERROR error, byte responseCode)
                    {
                        if (error != COMMUNICATION_ERROR.NONE)
                        {
                            this.onErrorMessageAction("Cannot set device address");

                            CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.Idle);

                            return;
                        }
                        else
                        {
                            // A nonzero response code counts as failure and is shown in two-digit
                            // hex, so code 9 becomes "0x09".
                            if (responseCode != (byte)0)
                            {
                                this.onErrorMessageAction(string.Format("Cannot set device address, Communication error 0x{0:X2}", responseCode));

                                CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.Idle);

                                return;
                            }
                        }

                        // Every entry is copied, and only the one whose Id matches the edited
                        // assignment gets the new address. After a rescan every Id is new, so an
                        // assignment taken from the earlier list matches nothing and the list is
                        // written back with no address changed.
                        IEnumerable<AddressAssignment> newAssignmentList = CommDTM.Variables.VarDeviceAddressAssignmentList.GetValue(this)
                                    .Select(x =>
                                    {
                                        if (x.Id == assignmentItem.Id)
                                        {
                                            return new AddressAssignment(x) { DeviceAddress = deviceNewAddress };
                                        }
                                        return new AddressAssignment(x);
                                    });

                        // Select is lazy, so the copies are actually made here by ToList before
                        // the list is written.
                        CommDTM.Variables.VarDeviceAddressAssignmentList.WriteValue(this, newAssignmentList.ToList());

                        CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.Idle);
                    });
                }
            }
        }

        /// <summary>
        /// Scans the bus and replaces the whole assignment list with the devices that answered.
        /// </summary>
        private void RefresheDeviceAddressAssignementList()
        {
            CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.Scanning);

            // Uses the same casts as SetDeviceAddress, with the same requirement on the module and
            // channel types.
            InternalChild scanDevice = new InternalChild((DtmChannel)this.DTMModule.Channel(((DtmMain)this.DTMModule).ChannelName));

            scanDevice.ExecuteScan(Guid.NewGuid().ToString(), null, delegate(List<HARTScanResponseItem> responseList)
            {
                // Devices reporting a HART major revision above 6 take
                // ManufacturerIdentificationCode, and older ones take ManufacturerId; revision 7
                // uses the former and 5 the latter. The chosen value is read through .Value, so it
                // must be present. Each entry gets a new Guid as Id, which SetDeviceAddress later
                // matches, and starts with no new address.
                IEnumerable<AddressAssignment> deviceAddressAssignments = responseList
                    .Select(x => new AddressAssignment
                    { 
                        Id = Guid.NewGuid().ToString(),
                        Vendor = (x.CMD0response.HartProtocolMajorRevisionNumber > 6 ? x.CMD0response.ManufacturerIdentificationCode : x.CMD0response.ManufacturerId).Value,
                        DeviceAddress = x.Address,
                        DeviceNewAddress = null,
                        DeviceTag = x.CMD13response.Tag,
                        DeviceLongAddress = x.CMD0response.LongAddress
                    });

                // The previous list is replaced as a whole, so an empty response list produces an
                // empty assignment list.
                CommDTM.Variables.VarDeviceAddressAssignmentList.WriteValue(this, deviceAddressAssignments.ToList());

                CommDTM.Variables.VarDeviceAddressAssignmentState.WriteValue(this, DeviceAddressAssignmentState.Idle);
            });
        }

        /// <summary>
        /// the state has changed
        /// </summary>
        /// <param name="oldState">former state</param>
        /// <param name="newState">new state</param>
        private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            // Only a transition into ONLINE registers the ActiveX handler; all other transitions
            // do nothing here.
            if (newState == FDT_STATE.ONLINE)
            {
                this.DTMModule.ActiveX.AddDelegate(this.OnActiveXChange);
            }
        }

        /// <summary>
        /// activeX has been closed or opened
        /// </summary>
        /// <param name="bOpened">activeX opened (or closed)</param>
        /// <param name="functionId">function id</param>
        /// <param name="instanceId">instance id</param>
        /// <param name="nInstances">number of instances</param>
        private void OnActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances)
        {
            // Only the address assignment list function matters here. The child list is refreshed when it opens,
            // while functions are recalculated on both open and close.
            if (functionId == DtmGuid.CFUNCID_ADDRESSASSIGNMENT_LIST)
            {
                if (bOpened)
                {
                    this.varChildrenList.UpdateChildDeviceList();
                }

                this.DTMModule.RecalculateFunctions(true);
            }
        }

        /// <summary>
        /// Communication has been set
        /// </summary>
        protected override void OnCommunicationSet()
        {
            base.OnCommunicationSet();

            // The connected flag lives in the offline dataset and is set after the base class has
            // handled the new communication. OnCommunicationReleased clears it the same way.
            this.GetObject(DATASET.OFFLINE, (int)OBJID.VarConnected).Value = 1;
        }

        /// <summary>
        /// Communication has been released
        /// </summary>
        protected override void OnCommunicationReleased()
        {
            base.OnCommunicationReleased();

            this.GetObject(DATASET.OFFLINE, (int)OBJID.VarConnected).Value = 0;
        }

        /// <summary>
        /// Updates the address kept in the child list, then writes the same address into the child
        /// DTM's parameter XML as the slaveAddress attribute.
        /// </summary>
        public void SetChildAddress(string systemtag, string address)
        {
            IDtm dtm = null;
            this.varChildrenList.SetChildAddress(systemtag, address);

            try
            {
                // A failing topology lookup is only traced, so dtm stays null and the parameter
                // edit below is skipped.
                dtm = this.DTMModule.Topology.GetDtmForSystemTag(systemtag);
            }
            catch (Exception e)
            {
                this.Tracer.Exception(TRACE_MODULE.DTM1, e);
            }

            IDtmParameter parameter = dtm as IDtmParameter;
            if (parameter != null)
            {
                XmlNamespaceManager nsmgr;
                // The XPath below uses the prefix x, which the namespace manager from LoadXml must
                // map; otherwise SelectSingleNode throws.
                var xml = LoadXml(parameter.GetParameters("."), out nsmgr);

                var node = xml.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress/@slaveAddress", nsmgr);
                // If the child's XML has no slaveAddress attribute, the parameters are written
                // back unchanged.
                if (node != null)
                {
                    node.Value = address;
                }

                parameter.SetParameters(".", xml.OuterXml);
            }

            // The release call is reached whether or not the lookup succeeded.
            this.DTMModule.Topology.ReleaseDtmForSystemTag(systemtag);
        }

        /// <summary>
        /// creates comm Interface list
        /// </summary>
        /// \xrefitem sw_design "Design" "Design Description"
        private static string CreateCommInterfaceList()
        {
            List<string> items = new List<string>();
            items.Add("HART Modem");
            items.Add("HART Multiplexer Modem");
            items.Add("Extended HART Modem");

            HashSet<string> filter = new HashSet<string>();

            // Each name is prefixed with its position, so index 1 gives "1=HART Multiplexer
            // Modem". The Where clause keeps entries whose text part is not in the filter set.
            var result = items.Select((item, idx) => string.Format("{0}={1}", idx, item))
                .Where(item => !filter.Contains(item.Split('=')[1])).ToArray();

            return string.Join("|", result);
        }

        /// <summary>
        /// Builds index=text pairs in which both sides are the number. For startValue 1 and
        /// endValue 3 the result is "1=1|2=2|3=3", and a start above the end gives an empty string.
        /// </summary>
        private static string CreateNumberList(int startValue, int endValue)
        {
            List<string> items = new List<string>();

            for (var i = startValue; i <= endValue; i++)
            {
                items.Add(string.Format("{0}={1}", i, i));
            }

            return string.Join("|", items.ToArray());
        }

        /// <summary>
        /// Enable offline private dialog
        /// </summary>
        internal void SetPrivateDialogEnabled(bool enabled)
        {
            // Stored as 1 or 0 in the offline dataset.
            this.GetObject(DATASET.OFFLINE, (int)OBJID.VarPrivateDialogsEnabled).Value = enabled ? 1 : 0;
        }

        /// <summary>
        /// Add child to device list
        /// </summary>
        internal void AddChildToDeviceList(string childsystemtag)
        {
            // This method and RemoveChildFromDeviceList only edit the child collection; neither
            // contacts the child DTM.
            this.varChildrenList.AddChild(childsystemtag);
        }

        /// <summary>
        /// Remove child from device list
        /// </summary>
        internal void RemoveChildFromDeviceList(string childsystemtag)
        {
            this.varChildrenList.RemoveChild(childsystemtag);
        }

        /// <summary>
        /// Load xml string to xml document without dtd processing
        /// </summary>
        /// <param name="xml">xml string</param>
        /// <returns>document</returns>
        internal static XmlDocument LoadXml(string xml)
        {
            // Resolvers are null on both the document and the reader, and ProhibitDtd makes any
            // DOCTYPE raise an XmlException, so no external resource is loaded.
            XmlDocument result = new XmlDocument() { XmlResolver = null };

            XmlReaderSettings settings = new XmlReaderSettings() { XmlResolver = null, ProhibitDtd = true };

            using (StringReader stringReader = new StringReader(xml))
            using (XmlReader reader = XmlReader.Create(stringReader, settings))
            {
                // The reader and string reader are disposed when the using blocks end, after the
                // document has been filled.
                result.Load(reader);
                return result;
            }
        }

        /// <summary>
        /// Load xml string to xml document without dtd processing
        /// </summary>
        /// <param name="xml">xml string</param>
        /// <param name="nsmgr">namespace manager</param>
        /// <returns>document</returns>
        internal static XmlDocument LoadXml(string xml, out XmlNamespaceManager nsmgr)
        {
            var result = LoadXml(xml);
            // The manager shares the document's name table and is passed with the root element to
            // InitializeXMLNSManager. XPath prefixes then resolve against that setup.
            nsmgr = new XmlNamespaceManager(result.NameTable);
            BaseFunctions.InitializeXMLNSManager(ref nsmgr, result.DocumentElement);

            return result;
        }

        /// <summary>
        /// address_tag changed
        /// </summary>
        /// <param name="uDataType">value</param>
        public void OnProjectTagChanged(CWGenericDataType uDataType)
        {
            // The new tag string goes straight into the module parameters, and
            // OnParameterChanged(true) is raised right after.
            this.DTMModule.Parameter.Tag = uDataType.String;
            this.DTMModule.OnParameterChanged(true);
        }

        /// <summary>
        /// Updates from the GUI to all children
        /// the updated data are encoded as an XML Document 
        /// The attributes of the device are encoded as attributes in the 
        /// Node "Device"
        /// </summary>
        /// <param name="uDataType">Data</param>
        public void OnAddressDataUpdateChanged(CWGenericDataType uDataType)
        {
            // Each Device element must carry systemtag, newTag and newAddress attributes, which
            // are read without checks. Because //Device uses no prefix, only elements without a
            // namespace are matched, at any depth.
            var xml_Data = LoadXml(uDataType.String);

            var nodes = xml_Data.SelectNodes("//Device");
            foreach (XmlNode node in nodes)
            {
                string systemTag = node.Attributes["systemtag"].Value;
                // Unknown tags return null and are skipped without a release call; found children
                // are released after the edit.
                IDtm dtmChild = this.DTMModule.Topology.GetDtmForSystemTag(systemTag);
                if (dtmChild != null)
                {
                    if (dtmChild is IDtmParameter)
                    {
                        var parameter = dtmChild as IDtmParameter;
                        // The child's FDT parameters are wrapped so that tag and slave address can
                        // be set, then written back as inner XML.
                        var Param = new XmlParameters(parameter.GetParameters("FDT"), this.DTMModule.Tracer, this.DTMModule.XMLSchemaPath, this.DTMModule.DtmDataPath);
                        Param.FDTTag = node.Attributes["newTag"].Value;
                        Param.SlaveAddress = node.Attributes["newAddress"].Value;

                        parameter.SetParameters("FDT", Param.XmlDocument.InnerXml);
                    }

                    this.DTMModule.Topology.ReleaseDtmForSystemTag(systemTag);
                }
            }
        }

        #endregion event handler
    }
}
