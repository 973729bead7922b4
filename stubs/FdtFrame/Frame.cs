// Stand-in for the FDT frame application that hosts the DTM. A hidden window on the frame's STA thread, whose message
// loop runs the DTM's jobs. It implements the frame-side FDT interfaces by printing each call the DTM makes ("<- "),
// keeps the topology (the DTM and its child stand-ins), the dataset locks, the open control windows and the one
// connection the frame itself opens on the DTM's channel, and runs the start-up sequence.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

namespace FdtFrame
{
    internal sealed class Frame : Form, IFdtContainer, IDtmEvents, IDtmScanEvents, IFdtTopology, IFdtActiveX, IFdtCommunicationEvents
    {
        internal const string DtmProgId = "LORVINOR.HART.CommDTM.DtmMain";
        internal const string SystemTag = "CommDTM1";
        internal const string HartProtocolId = "036D1498-387B-11D4-86E1-00E0987270B9";
        private const int Timeout = 60000;
        private const string UserInfo = "<FDT xmlns=\"x-schema:FDTUserInformationSchema.xml\"><FDTUserInformation userName=\"frame\" userLevel=\"planningEngineer\" administrator=\"1\" loginTime=\"{0:s}\" projectName=\"FdtFrame\"/></FDT>";

        internal readonly List<string> calls = new List<string>();
        private readonly HashSet<string> locks = new HashSet<string>();
        private readonly Dictionary<string, ChildDtm> children = new Dictionary<string, ChildDtm>();
        internal readonly Dictionary<string, Form> windows = new Dictionary<string, Form>();
        private int lastInvokeId;

        internal IDtm Dtm { get; private set; }

        /// <summary>The communicationReference of the frame's open connection, from its ConnectResponse.</summary>
        internal string CommunicationReference { get; private set; }

        internal Frame()
        {
            ShowInTaskbar = false;
            CreateHandle();
        }

        #region call log and waiting

        internal void Print(string call, params object[] args)
        {
            var line = call + "(" + string.Join(", ", args) + ")";
            lock (calls)
            {
                Console.WriteLine("<- " + line);
                calls.Add(line);
                Monitor.PulseAll(calls);
            }
        }

        internal int Mark()
        {
            lock (calls)
            {
                return calls.Count;
            }
        }

        /// <summary>Waits until a call starting with prefix was printed after mark.</summary>
        internal bool WaitFor(int mark, string prefix, int timeout = Timeout)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (calls)
            {
                while (!calls.Skip(mark).Any(c => c.StartsWith(prefix, StringComparison.Ordinal)))
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(calls, left))
                    {
                        Console.WriteLine("(no " + prefix + " within " + timeout / 1000 + " s)");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Runs a call on the frame's thread, as COM does for an STA object.</summary>
        internal T Ui<T>(Func<T> call)
        {
            return InvokeRequired ? (T)Invoke(call) : call();
        }

        internal string NewInvokeId()
        {
            return "frame-" + Interlocked.Increment(ref lastInvokeId);
        }

        internal static string FunctionCall(string functionId)
        {
            return "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"" + SecurityElement.Escape(functionId) + "\"/></FDT>";
        }

        private static void Answer(string call, object result)
        {
            Console.WriteLine("-> " + call + ": " + result);
        }

        #endregion

        #region start-up and release

        /// <summary>
        /// Creates the DTM and takes it to its running state: a new instance (InitNew, Environment, GetInformation,
        /// InitNew with its first device type) or one loaded from a file (Load, Environment), then Config and
        /// SetCommunication.
        /// </summary>
        internal bool Start(string file)
        {
            Dtm = (IDtm)Activator.CreateInstance(Program.FindProgId(DtmProgId));
            Answer("create " + DtmProgId, Dtm.GetType().FullName);
            if (file == null)
            {
                ((UCOMIPersistStreamInit)Dtm).InitNew();
            }
            else
            {
                ((UCOMIPersistPropertyBag)Dtm).Load(new FileBag(this, file), null);
            }
            var ok = Dtm.Environment(SystemTag, this);
            Answer("Environment", ok);
            if (ok && file == null)
            {
                var information = ((IDtmInformation)Dtm).GetInformation();
                Answer("GetInformation", information);
                var deviceType = DeviceTypeName(information);
                ok = Dtm.InitNew("<FDT xmlns=\"x-schema:DTMInitSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType><fdt:VersionInformation name=\""
                    + SecurityElement.Escape(deviceType) + "\"/></fdt:DtmDeviceType></FDT>");
                Answer("InitNew " + deviceType, ok);
            }
            ok = ok && Dtm.Config(string.Format(UserInfo, DateTime.Now));
            Answer("Config", ok);
            ok = ok && Dtm.SetCommunication(null);
            Answer("SetCommunication", ok);
            return ok;
        }

        /// <summary>The name of the first device type in the DTM's information document.</summary>
        private static string DeviceTypeName(string information)
        {
            var document = new XmlDocument();
            document.LoadXml(information);
            var name = document.SelectSingleNode("//*[local-name()='DtmDeviceType']/*[local-name()='VersionInformation']/@name");
            return name == null ? "" : name.Value;
        }

        /// <summary>Takes the DTM out of its communication and releases it, as a frame does when it closes the project.</summary>
        internal void Release()
        {
            if (Dtm == null)
            {
                return;
            }
            Request("PrepareToReleaseCommunication", () => Dtm.PrepareToReleaseCommunication(), "OnPreparedToReleaseCommunication(");
            Answer("ReleaseCommunication", Ui(() => Dtm.ReleaseCommunication()));
            Request("PrepareToRelease", () => Dtm.PrepareToRelease(), "OnPreparedToRelease(");
            Dtm = null;
        }

        /// <summary>Makes a call on the frame's thread and, when it is accepted, waits for the callback that answers it (if one is named).</summary>
        internal bool Request(string name, Func<bool> call, string answer, int timeout = Timeout)
        {
            var mark = Mark();
            var ok = Ui(() =>
            {
                var accepted = call();
                Answer(name, accepted);
                return accepted;
            });
            return ok && (answer == null || WaitFor(mark, answer, timeout));
        }

        #endregion

        #region control windows

        /// <summary>Asks the DTM for the control of a function, creates it by ProgId, shows it in a window and Inits it.</summary>
        internal bool OpenWindow(string invokeId, string functionCall)
        {
            var progId = ((IDtmActiveXInformation)Dtm).GetActiveXProgId(functionCall);
            Answer("GetActiveXProgId", progId);
            if (string.IsNullOrEmpty(progId))
            {
                return false;
            }
            var control = (Control)Activator.CreateInstance(Program.FindProgId(progId));
            var window = new Form { Text = progId, ClientSize = control.Size };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            window.FormClosing += (sender, e) => e.Cancel = CloseWindow(invokeId);
            windows[invokeId] = window;
            window.Show();
            var ok = ((IDtmActiveXControl)control).Init(invokeId, functionCall, Dtm);
            Answer("Init " + invokeId, ok);
            if (!ok)
            {
                windows.Remove(invokeId);
                window.Dispose();
            }
            return ok;
        }

        /// <summary>Asks the control to release; the DTM answers with OnApplicationClosed, which closes the window.</summary>
        internal bool CloseWindow(string invokeId)
        {
            Form window;
            return windows.TryGetValue(invokeId, out window) && ((IDtmActiveXControl)window.Controls[0]).PrepareToRelease();
        }

        internal bool Screenshot(string invokeId, string file)
        {
            var window = windows[invokeId];
            using (var bitmap = new Bitmap(window.ClientSize.Width, window.ClientSize.Height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(window.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
                bitmap.Save(file, ImageFormat.Png);
            }
            return true;
        }

        #endregion

        #region child DTMs

        /// <summary>Adds a child DTM stand-in below the DTM's channel, if the channel accepts it.</summary>
        internal bool AddChild(string tag, string address)
        {
            children[tag] = new ChildDtm(this, tag, address);
            var topology = Channel<IFdtChannelSubTopology>();
            var ok = topology.ValidateAddChild(tag);
            Answer("ValidateAddChild", ok);
            if (ok)
            {
                topology.OnAddChild(tag);
            }
            else
            {
                children.Remove(tag);
            }
            return ok;
        }

        internal bool RemoveChild(string tag)
        {
            var topology = Channel<IFdtChannelSubTopology>();
            var ok = topology.ValidateRemoveChild(tag);
            Answer("ValidateRemoveChild", ok);
            if (ok)
            {
                topology.OnRemoveChild(tag);
                children.Remove(tag);
            }
            return ok;
        }

        /// <summary>The DTM's one channel, "Channel", as the FDT interface T.</summary>
        internal T Channel<T>() where T : class
        {
            object name = "Channel";
            return ((IDtmChannel)Dtm).GetChannels().get_Item(ref name) as T;
        }

        #endregion

        #region IFdtContainer

        public string GetXmlSchemaPath()
        {
            Print("GetXmlSchemaPath");
            return System.IO.Path.Combine(Program.Folder, "Schemas");
        }

        public bool LockDataSet(string systemTag)
        {
            Print("LockDataSet", systemTag);
            return locks.Add(systemTag);
        }

        public bool UnlockDataSet(string systemTag)
        {
            Print("UnlockDataSet", systemTag);
            return locks.Remove(systemTag);
        }

        /// <summary>
        /// Answers true without storing anything, whereas a frame given SaveRequest goes on to save
        /// the DTM's persistent data.
        /// </summary>
        public bool SaveRequest(string systemTag)
        {
            Print("SaveRequest", systemTag);
            return true;
        }

        #endregion

        #region IDtmEvents, IDtmScanEvents

        public void OnApplicationClosed(string invokeId)
        {
            Print("OnApplicationClosed", invokeId);
            Form window;
            if (windows.TryGetValue(invokeId, out window))
            {
                windows.Remove(invokeId);
                BeginInvoke((Action)window.Dispose);
            }
        }

        public void OnDownloadFinished(string invokeId, bool success)
        {
            Print("OnDownloadFinished", invokeId, success);
        }

        public void OnErrorMessage(string systemTag, string errorMessage)
        {
            Print("OnErrorMessage", systemTag, errorMessage);
        }

        public void OnFunctionChanged(string systemTag)
        {
            Print("OnFunctionChanged", systemTag);
        }

        public void OnInvokedFunctionFinished(string invokeId, bool success)
        {
            Print("OnInvokedFunctionFinished", invokeId, success);
        }

        public void OnOnlineStateChanged(string systemTag, bool onlineState)
        {
            Print("OnOnlineStateChanged", systemTag, onlineState);
        }

        public void OnParameterChanged(string systemTag, string parameter)
        {
            Print("OnParameterChanged", systemTag, parameter);
        }

        public void OnPreparedToRelease(string systemTag)
        {
            Print("OnPreparedToRelease", systemTag);
        }

        public void OnPreparedToReleaseCommunication(string systemTag)
        {
            Print("OnPreparedToReleaseCommunication", systemTag);
        }

        public void OnProgress(string systemTag, string title, short percent, bool show)
        {
            Print("OnProgress", systemTag, title, percent, show);
        }

        void IDtmEvents.OnScanResponse(string invokeId, string response)
        {
            Print("OnScanResponse", invokeId, response);
        }

        void IDtmScanEvents.OnScanResponse(string invokeId, string response)
        {
            Print("IDtmScanEvents.OnScanResponse", invokeId, response);
        }

        public void OnUploadFinished(string invokeId, bool success)
        {
            Print("OnUploadFinished", invokeId, success);
        }

        #endregion

        #region IFdtTopology

        /// <summary>
        /// Creates no DTM and returns an empty string, whereas a frame creates a child DTM below
        /// the given channel path.
        /// </summary>
        public string CreateChild(string deviceInfo, string channelPath)
        {
            Print("CreateChild", deviceInfo, channelPath);
            return "";
        }

        /// <summary>
        /// DeleteChild and MoveChild change nothing and always answer false.
        /// </summary>
        public bool DeleteChild(string systemTag, string channelPath)
        {
            Print("DeleteChild", systemTag, channelPath);
            return false;
        }

        public bool MoveChild(string systemTag, string destinationPath)
        {
            Print("MoveChild", systemTag, destinationPath);
            return false;
        }

        public string GetParentNodes(string systemTag)
        {
            Print("GetParentNodes", systemTag);
            return "<FDT><DtmParentList><DtmSystemTagList>" + (children.ContainsKey(systemTag) ? "<DtmSystemTag systemTag=\"" + SystemTag + "\"/>" : "") + "</DtmSystemTagList></DtmParentList></FDT>";
        }

        public string GetChildNodes(string systemTag, string channelPath)
        {
            Print("GetChildNodes", systemTag, channelPath);
            var list = systemTag == SystemTag ? children.Keys.Select(tag => "<DtmSystemTag systemTag=\"" + SecurityElement.Escape(tag) + "\"/>") : new string[0];
            return "<FDT><DtmChildList><DtmSystemTagList>" + string.Concat(list) + "</DtmSystemTagList></DtmChildList></FDT>";
        }

        public IDtm GetDtmForSystemTag(string systemTag)
        {
            Print("GetDtmForSystemTag", systemTag);
            ChildDtm child;
            return systemTag == SystemTag ? Dtm : children.TryGetValue(systemTag, out child) ? child : null;
        }

        public bool ReleaseDtmForSystemTag(string systemTag)
        {
            Print("ReleaseDtmForSystemTag", systemTag);
            return systemTag == SystemTag || children.ContainsKey(systemTag);
        }

        /// <summary>
        /// Returns an empty string in place of the XML list of installed DTMs that a frame returns.
        /// </summary>
        public string GetDtmInfoList()
        {
            Print("GetDtmInfoList");
            return "";
        }

        #endregion

        #region IFdtActiveX

        public bool OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            Print("OpenActiveXControlRequest", systemTag, functionCall);
            BeginInvoke((Func<string, string, bool>)OpenWindow, NewInvokeId(), functionCall);
            return true;
        }

        public void CloseActiveXControlRequest(string invokeId)
        {
            Print("CloseActiveXControlRequest", invokeId);
            BeginInvoke((Func<string, bool>)CloseWindow, invokeId);
        }

        #endregion

        #region IFdtCommunicationEvents (the frame's own connection)

        public void OnConnectResponse(string invokeId, string response)
        {
            var reference = Regex.Match(response ?? "", "communicationReference=\"([^\"]*)\"");
            if (reference.Success)
            {
                CommunicationReference = reference.Groups[1].Value;
            }
            Print("OnConnectResponse", invokeId, response);
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
            CommunicationReference = null;
            Print("OnDisconnectResponse", invokeId, response);
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
            Print("OnTransactionResponse", invokeId, response);
        }

        public void OnAbort(string communicationReference)
        {
            if (communicationReference == CommunicationReference)
            {
                CommunicationReference = null;
            }
            Print("OnAbort", communicationReference);
        }

        #endregion
    }
}
