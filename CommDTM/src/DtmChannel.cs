using CommDTM.Extensions;
using CommDTM.TransactionManager.HART;
using CommDTM.TransactionManager.Infrastructure;
using FdtBase.Job;
using GenericBase;
using GenericBase.BaseClasses.Xml;
using GenericBase.BusinessObject;
using GenericBase.Channel;
using GenericBase.Communication;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;
using JobManagement;
using Jigfdt.Fdt100;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Xml;

namespace CommDTM
{
    /// <summary>
    /// Summary description for Channel.
    /// </summary>
    [ComVisible(true)]
    public class DtmChannel : GenericBase.Channel.CWChannel, IFdtChannelScan, IFdtChannelSubTopology2
    {
        private readonly OnTransactionResponseDelegate m_OnTransactionResponseDelegate;
        #region IFdtChannelScan (explicit interface implementation)
        bool IFdtChannelScan.ScanRequest(string invokeId, string request)
        {
            return base.ScanRequest(invokeId, request);
        }

        bool IFdtChannelScan.CancelAction(string invokeId)
        {
            return base.CancelAction(invokeId);
        }
        #endregion IFdtChannelScan (explicit interface implementation)

        public DtmChannel
            (
            string ChannelName,
            CWBaseDTM DTMModule,
            CWBaseComm CommunicationModule,
            CWBaseBusinessObject BOModule,
            string[] supportedProtocols
            )
            : base(ChannelName, DTMModule, CommunicationModule, BOModule, false, supportedProtocols)
        {
            SetXMLConverter = new HartXMLConverter();
            XMLConverter.InitializeComponents(CommModule, this);
            m_OnTransactionResponseDelegate = OnTransactionResponse;
        }

        protected override bool HandleIFdtCommunication_ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            return DTMModule.JobManager.QueueJob(new AsyncJob((int)TransactionManager.Jobs.JobType.Connect, TransactionManager.Jobs.JobType.Connect.ToString(),
                (asyncJob, sync) =>
                {
                    base.HandleIFdtCommunication_ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame);
                    return true;
                }));
        }

        protected override bool HandleIFdtCommunication_DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            return DTMModule.JobManager.QueueJob(new AsyncJob((int)TransactionManager.Jobs.JobType.Disconnect, TransactionManager.Jobs.JobType.Disconnect.ToString(),
                (asyncJob, sync) =>
                {
                    base.HandleIFdtCommunication_DisconnectRequest(invokeId, fieldbusFrame);
                    return true;
                }));
        }

        protected override bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            if (bResult == false)
            {
                return base.Handle_OnConnectResponse(bResult, CInfo);
            }

            var hartCinfo = new HartConnectInfo(CInfo) {
                // preamble used in DL connection
                PreambleCount = (byte)((DtmComm) CommModule).MasterClient.PortOptions.PreambleCount,

                // master role used in DL connection
                PrimaryMaster = ((DtmComm) CommModule).MasterClient.PortOptions.Role == HartMaster.Client.MasterRole.Primary,
            };

            // pull initial device data
            if (hartCinfo.LongAddress == null)
            {
                var TInfo = new HARTTransactionInfo(this, hartCinfo.OriginInvokeId, hartCinfo.CommRef, 0, hartCinfo);
                return ((DtmComm) CommModule).TransactionRequest(TInfo, OnContinue_Handle_OnConnectResponse);
            }
            else
            {
                return base.Handle_OnConnectResponse(true, hartCinfo);
            }
        }

        private void OnContinue_Handle_OnConnectResponse(BaseTransactionInfo data)
        {
            var tdata = (HARTTransactionInfo)data;
            var baseConnect = (HartConnectInfo) tdata.ContextInfo;

            if (tdata.CommError != GenericBase.BaseClasses.COMMUNICATION_ERROR.NONE)
            {
                baseConnect.SetCommunicationError(tdata.CommError);
                base.Handle_OnConnectResponse(false, baseConnect);
                return;
            }

            var cmd0 = new HartCmd0();
            if (cmd0.ParseResponse(tdata))
            {
                baseConnect.LongAddress = cmd0.LongAddress;
                base.Handle_OnConnectResponse(true, baseConnect);
            }
            else
            {
                baseConnect.SetCommunicationError(GenericBase.BaseClasses.COMMUNICATION_ERROR.DTM_SPECIFIC);
                base.Handle_OnConnectResponse(false, baseConnect);
            }
        }

        protected override bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
        {
            bool bResult = false;
            try
            {
                Tracer.TraceIn();

                var hartTInfo = XMLConverter.ConvertTransactionRequest(this, invokeId, fieldbusFrame) as HARTTransactionInfo;
                if (hartTInfo != null)
                {
                    hartTInfo.ContextInfo = GetCommInfo(hartTInfo.CommRef);
                    if (hartTInfo.ContextInfo != null)
                    {
                        bResult = ((DtmComm) CommModule).TransactionRequest(hartTInfo, m_OnTransactionResponseDelegate);
                    }
                    else
                    {
                        Tracer.Assert(false, "Invalid communication reference in HandleIFdtCommunication_TransactionRequest!");
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                bResult = false;
                Tracer.Exception(TRACE_MODULE.COMMUNICATION, ex);
            }

            return bResult;
        }

        protected override bool HandleIFdtChannelSubTopology_OnAddChild(string childsystemTag)
        {
            ((DtmBo) BOModule).AddChildToDeviceList(childsystemTag);
            return true;
        }

        protected override bool HandleIFdtChannelSubTopology_OnRemoveChild(string childsystemTag)
        {
            ((DtmBo)BOModule).RemoveChildFromDeviceList(childsystemTag);
            return base.HandleIFdtChannelSubTopology_OnRemoveChild(childsystemTag);
        }

        protected override bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId)
        {
            child = new InternalChild(this);
            child.ExecuteScan(invokeId);
            return true;
        }

        /// <summary>
        /// retrieves a string of the pattern <DeviceList><Device><BusAddressList><BusAddress busAddress="0" /> from the attribute tag of the attached DeviceDtms and fills ist internally
        /// </summary>
        /// <param name="dtmDeviceList"></param>
        /// <returns>the device list with updated addresses</returns>
        public string SetChildrenAdresses(string dtmDeviceList)
        {
            string _xmlDeviceList = null;
            //* Device/BusAddressList/@fdt:busAddress node evaluation
            XmlNodeList busAdresses = null;
            try
            {
                var xseek = new XmlSeeker(dtmDeviceList);
                busAdresses = xseek
                  .SelectNodes(_DeviceListBusAddressPath);
            }
            catch { }

            if (busAdresses != null)
            {
                foreach (XmlElement busAddress in busAdresses)
                {
                    if (busAddress != null)
                    {
                        var addressNode = busAddress.Attributes.GetNamedItem(_DeviceListBusAddressAttribute);
                        var systemTagNode = busAddress.ParentNode.ParentNode.Attributes.GetNamedItem(_DeviceListSystemTagAttribute);
                        if (addressNode != null && systemTagNode != null)
                        {
                            ((DtmBo) BOModule).SetChildAddress(systemTagNode.Value, addressNode.Value);
                        }
                    }
                }
                _xmlDeviceList = dtmDeviceList;
            }

            return _xmlDeviceList;
        }

        protected override bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request)
        {
            child = new InternalChild(this);
            child.ExecuteScan(invokeId, request);
            return true;
        }

        protected override bool HandleIFdtChannelScan_CancelAction(string invokeId)
        {
            if (child == null || child.Disposed)
            {
                return false;
            }

            child.Aborted = true;

            return true;
        }

        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            try
            {
                Tracer.TraceIn();
                BaseConnectInfo cInfo = null;

                if (TInfo != null)
                {
                    cInfo = GetCommInfo(TInfo.CommRef);
                    if (cInfo == null)
                    {
                        TInfo = null;
                    }
                }
                if (TInfo != null)
                {
                    if (XMLConverter.ConvertTransactionResponse(TInfo))
                    {
#if (DEBUG )
                        TInfo.Trace("DtmChannel.OnTransactionResponse", 0);
#endif

                        cInfo.Callback.OnTransactionResponse(TInfo.InvokeID, TInfo.FieldbusFrameResponse);
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.COMMUNICATION, ex);
            }
        }

        InternalChild child;


        private const string _DeviceListBusAddressPath = @"//x:FDT/x:DeviceList/x:Device/x:BusAddressList/x:BusAddress";
        private const string _DeviceListBusAddressAttribute = @"fdt:busAddress";
        private const string _DeviceListSystemTagAttribute = @"fdt:systemTag";

    }
}
