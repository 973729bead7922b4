using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;
using CommDTM.Helpers;
using FdtFrame;
using GenericBase.BaseClasses;
using GenericBase.FdtStateMachine;
using HartMaster.Client;
using Jigfdt.Fdt100;

namespace CommDTM.Communication.Tests
{
    /// <summary>
    /// The frame stand-in on its STA thread with the DTM started in it, the stand-in modem plugged at COM1, and the
    /// frame's requests on the DTM's channel with the documents the DTM answers.
    /// </summary>
    internal static class FrameSession
    {
        internal const string Hart = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">{0}</FDT>";

        internal static void Run(Action<Frame> job)
        {
            var frame = FrameThread.Start();
            try
            {
                if (!frame.Ui(() => frame.Start(null)))
                {
                    throw new InvalidOperationException("The DTM did not start.");
                }
                job(frame);
            }
            finally
            {
                FrameThread.Stop(frame);
            }
        }

        /// <summary>Makes a request and returns the document of the callback that answers it, null when none came.</summary>
        internal static string Request(Frame frame, string name, Func<string, bool> call, string answer, int timeout = 60000)
        {
            var mark = frame.Mark();
            var invokeId = frame.NewInvokeId();
            return frame.Request(name, () => call(invokeId), answer + invokeId, timeout) ? Call(frame, mark, answer + invokeId) : null;
        }

        internal static string Connect(Frame frame, int address)
        {
            return Request(frame, "ConnectRequest", id => frame.Channel<IFdtCommunication>().ConnectRequest(frame, id, Frame.HartProtocolId,
                string.Format(Hart, "<ConnectRequest fdt:tag=\"\"><ShortAddress shortAddress=\"" + address + "\"/></ConnectRequest>")), "OnConnectResponse(");
        }

        internal static string Transaction(Frame frame, int command)
        {
            return Request(frame, "TransactionRequest", id => frame.Channel<IFdtCommunication>().TransactionRequest(id, string.Format(Hart,
                "<DataExchangeRequest commandNumber=\"" + command + "\" communicationReference=\"" + frame.CommunicationReference
                + "\"><fdt:CommunicationData byteArray=\"\"/></DataExchangeRequest>")), "OnTransactionResponse(");
        }

        /// <summary>The document of the first call after mark that starts with prefix (the text from its first '&lt;').</summary>
        internal static string Call(Frame frame, int mark, string prefix)
        {
            lock (frame.calls)
            {
                var call = frame.calls.Skip(mark).FirstOrDefault(c => c.StartsWith(prefix, StringComparison.Ordinal));
                return call == null ? null : call.Substring(Math.Max(0, call.IndexOf('<'))).TrimEnd(')');
            }
        }

        internal static CWBaseDTM Dtm(Frame frame)
        {
            return (CWBaseDTM)frame.Dtm;
        }

        internal static DtmComm Comm(Frame frame)
        {
            return (DtmComm)Dtm(frame).CommModule;
        }

        /// <summary>The HartMaster process that the DTM's master client started.</summary>
        internal static Process Master(Frame frame)
        {
            return (Process)typeof(HartMasterClient).GetField("process", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Comm(frame).MasterClient);
        }

        /// <summary>The last record of the communication log.</summary>
        internal static TransactionLog LastLog(Frame frame)
        {
            return DtmSerialization.Deserialize<TransactionLog>((string)Dtm(frame).BOModule.GetObject(DATASET.OFFLINE, (int)OBJID.VarCommunicationLogList).Value);
        }

        internal static string[] Values(string document, string xpath)
        {
            var xml = new XmlDocument();
            xml.LoadXml(document);
            return xml.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.Value).ToArray();
        }
    }
}
