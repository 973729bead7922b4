// Stand-in for an FDT frame application (there is no COM here): FdtFrame.exe [commands-file], run in the folder of
// the DTM's assemblies. It resolves ProgIds from the [ProgId] attributes of the assemblies beside it, creates
// LORVINOR.HART.CommDTM.DtmMain on its STA thread and takes it through the start-up sequence, then reads commands,
// one a line, from the file or standard input, runs each on the frame's thread and prints the DTM's answer ("-> ")
// and the calls the DTM makes back on the frame ("<- "). The commands are listed in Usage.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using Microsoft.Win32;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FdtFrame.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CommDTM.Communication.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CommDTM.Jobs.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CommDTM.Windows.Tests")]

namespace FdtFrame
{
    internal static class Program
    {
        private const string Usage = "commands: register | info | params | set <variable> <number> | functions | doc [functionId] | invoke <functionId> | setcomm | private on|off"
            + " | open <functionId> [png-file] | shot <png-file> | press <button> | connect <pollingAddress> | transaction <command> [hex data] | disconnect | scan | scan121 [first last] | cancelscan"
            + " | addchild <tag> <address> | removechild <tag> | save <file> | load <file> | plug <n> | unplug <n> | release | quit";
        private const string DeviceMapKey = @"HARDWARE\DEVICEMAP\SERIALCOMM";
        internal static readonly string Folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        private static List<Type> comClasses;
        private static string scanId;
        /// <summary>The window of the last open command, which shot takes a picture of and press clicks a button in.</summary>
        private static string openWindow;
        /// <summary>The wait for the answer to a scan, done before the next command unless that is cancelscan.</summary>
        private static Func<bool> scanAnswer;

        [STAThread]
        private static int Main(string[] args)
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => Console.WriteLine("(exception on the frame's thread: " + e.Exception + ")");
            var frame = new Frame();
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            new Thread(() => ReadCommands(frame, input)) { IsBackground = true }.Start();
            Application.Run();
            return 0;
        }

        private static void ReadCommands(Frame frame, TextReader input)
        {
            try
            {
                frame.Ui(() => frame.Start(null));
            }
            catch (Exception e)
            {
                Console.WriteLine("(start-up failed: " + Inner(e) + ")");
            }
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (scanAnswer != null && words[0] != "cancelscan")
                {
                    scanAnswer();
                    scanAnswer = null;
                }
                Console.WriteLine("> " + line.Trim());
                if (words[0] == "quit")
                {
                    break;
                }
                try
                {
                    Run(frame, words);
                }
                catch (Exception e)
                {
                    Console.WriteLine("(" + words[0] + " failed: " + Inner(e) + ")");
                }
            }
            if (scanAnswer != null)
            {
                scanAnswer();
            }
            try
            {
                frame.Release();
            }
            catch (Exception e)
            {
                Console.WriteLine("(release failed: " + Inner(e) + ")");
            }
            Console.Out.Flush();
            Environment.Exit(0);
        }

        internal static void Run(Frame frame, string[] words)
        {
            Func<int, string> arg = i => i < words.Length ? words[i] : null;
            var dtm = frame.Dtm;
            var invokeId = frame.NewInvokeId();
            const string hart = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">{0}</FDT>";
            switch (words[0])
            {
                case "register":
                    frame.Ui(Register);
                    break;
                case "info":
                    Answer(frame.Ui(() => ((IDtmInformation)dtm).GetInformation()));
                    break;
                case "params":
                    Answer(frame.Ui(() => ((IDtmParameter)dtm).GetParameters("FDT")));
                    break;
                case "set":
                    Answer(frame.Ui(() => ((IDtmParameter)dtm).SetParameters("FDT", "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmDevice fdt:tag=\"\"><ExportedVariables><fdt:DtmVariables name=\"OfflineParameter\"><fdt:DtmVariable name=\""
                        + System.Security.SecurityElement.Escape(arg(1)) + "\"><fdt:Value><fdt:Variant dataType=\"int\"><fdt:NumberData number=\"" + int.Parse(arg(2)) + "\"/></fdt:Variant></fdt:Value></fdt:DtmVariable></fdt:DtmVariables></ExportedVariables></DtmDevice></FDT>")));
                    break;
                case "functions":
                    Answer(frame.Ui(() => dtm.GetFunctions("")));
                    break;
                case "doc":
                    Answer(frame.Ui(() => ((IDtmDocumentation)dtm).GetDocumentation(Frame.FunctionCall(arg(1) ?? "100"))));
                    break;
                case "invoke":
                    frame.Request("InvokeFunctionRequest", () => dtm.InvokeFunctionRequest(invokeId, Frame.FunctionCall(arg(1))), "OnInvokedFunctionFinished(" + invokeId);
                    break;
                case "setcomm":
                    Answer(frame.Ui(() => dtm.SetCommunication(null)));
                    break;
                case "private":
                    Answer(frame.Ui(() => dtm.PrivateDialogEnabled(arg(1) == "on")));
                    break;
                case "open":
                    openWindow = invokeId;
                    if (frame.Ui(() => frame.OpenWindow(invokeId, Frame.FunctionCall(arg(1)))) && arg(2) != null)
                    {
                        Thread.Sleep(2000);
                        frame.Ui(() => frame.Screenshot(invokeId, arg(2)));
                        frame.Request("PrepareToRelease " + invokeId, () => frame.CloseWindow(invokeId), "OnApplicationClosed(" + invokeId);
                    }
                    break;
                case "shot":
                    Thread.Sleep(1000);
                    frame.Ui(() => frame.Screenshot(openWindow, arg(1)));
                    break;
                case "press":
                    Thread.Sleep(1000);
                    frame.Ui(() =>
                    {
                        ((Button)frame.windows[openWindow].Controls.Find(arg(1), true)[0]).PerformClick();
                        return true;
                    });
                    break;
                case "connect":
                    frame.Request("ConnectRequest", () => frame.Channel<IFdtCommunication>().ConnectRequest(frame, invokeId, Frame.HartProtocolId,
                        string.Format(hart, "<ConnectRequest fdt:tag=\"\"><ShortAddress shortAddress=\"" + byte.Parse(arg(1)) + "\"/></ConnectRequest>")), "OnConnectResponse(" + invokeId);
                    break;
                case "transaction":
                    frame.Request("TransactionRequest", () => frame.Channel<IFdtCommunication>().TransactionRequest(invokeId, string.Format(hart,
                        "<DataExchangeRequest commandNumber=\"" + byte.Parse(arg(1)) + "\" communicationReference=\"" + frame.CommunicationReference
                        + "\"><fdt:CommunicationData byteArray=\"" + (arg(2) ?? "") + "\"/></DataExchangeRequest>")), "OnTransactionResponse(" + invokeId);
                    break;
                case "disconnect":
                    frame.Request("DisconnectRequest", () => frame.Channel<IFdtCommunication>().DisconnectRequest(invokeId,
                        string.Format(hart, "<DisconnectRequest communicationReference=\"" + frame.CommunicationReference + "\"/>")), "OnDisconnectResponse(" + invokeId);
                    break;
                case "scan":
                    Scan(frame, invokeId, "OnScanResponse(", () => frame.Channel<IFdtChannelSubTopology>().ScanRequest(invokeId));
                    break;
                case "scan121":
                    var range = arg(2) == null
                        ? "<ScanMode fdt:busCategory=\"" + Frame.HartProtocolId + "\" scanMode=\"allAddresses\"/>"
                        : "<BusAddressRanges fdt:busCategory=\"" + Frame.HartProtocolId + "\"><BusAddressRange busAddressBegin=\"" + byte.Parse(arg(1)) + "\" busAddressEnd=\"" + byte.Parse(arg(2)) + "\"/></BusAddressRanges>";
                    Scan(frame, invokeId, "IDtmScanEvents.OnScanResponse(", () => frame.Channel<IFdtChannelScan>().ScanRequest(invokeId,
                        "<FDT xmlns=\"x-schema:FDTTopologyScanRequestSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + range + "</FDT>"));
                    break;
                case "cancelscan":
                    Answer(frame.Ui(() => frame.Channel<IFdtChannelScan>().CancelAction(scanId)));
                    break;
                case "addchild":
                    frame.Ui(() => frame.AddChild(arg(1), arg(2)));
                    break;
                case "removechild":
                    frame.Ui(() => frame.RemoveChild(arg(1)));
                    break;
                case "save":
                    frame.Ui(() =>
                    {
                        ((UCOMIPersistPropertyBag)dtm).Save(new FileBag(frame, Path.GetFullPath(arg(1))), true, true);
                        return true;
                    });
                    break;
                case "load":
                    frame.Release();
                    frame.Ui(() => frame.Start(Path.GetFullPath(arg(1))));
                    break;
                case "plug":
                    using (var plug = Process.Start(new ProcessStartInfo(Path.Combine(Folder, "HartMaster.exe"), "plug COM" + int.Parse(arg(1))) { UseShellExecute = false }))
                    {
                        plug.WaitForExit();
                    }
                    break;
                case "unplug":
                    Unplug("COM" + int.Parse(arg(1)));
                    break;
                case "release":
                    frame.Release();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        /// <summary>Starts a scan; its answer is waited for before the next command, so that a cancelscan right after it can still cancel it.</summary>
        private static void Scan(Frame frame, string invokeId, string answer, Func<bool> request)
        {
            var mark = frame.Mark();
            if (frame.Request("ScanRequest", request, null))
            {
                scanId = invokeId;
                scanAnswer = () => frame.WaitFor(mark, answer + invokeId, 600000);
            }
        }

        /// <summary>The exception thrown on the frame's thread; mono's Control.Invoke wraps it.</summary>
        private static Exception Inner(Exception e)
        {
            return e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        }

        private static void Answer(object result)
        {
            Console.WriteLine("-> " + result);
        }

        /// <summary>Takes the stand-in modem's port out of the serial device map, as its driver does when it is unplugged.</summary>
        private static void Unplug(string portName)
        {
            using (var map = Registry.LocalMachine.OpenSubKey(DeviceMapKey, true))
            {
                foreach (var name in map == null ? new string[0] : map.GetValueNames().Where(n => string.Equals(map.GetValue(n) as string, portName, StringComparison.OrdinalIgnoreCase)))
                {
                    map.DeleteValue(name);
                    Console.WriteLine("HART modem unplugged from " + portName);
                }
            }
        }

        #region ProgIds and registration

        /// <summary>The classes with a [ProgId] in the assemblies beside the frame.</summary>
        private static List<Type> ComClasses
        {
            get
            {
                if (comClasses == null)
                {
                    comClasses = new List<Type>();
                    foreach (var file in Directory.GetFiles(Folder, "*.dll"))
                    {
                        Type[] types;
                        try
                        {
                            types = Assembly.LoadFrom(file).GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types;
                        }
                        catch (BadImageFormatException)
                        {
                            continue;
                        }
                        // Only classes that carry an explicit [ProgId] are collected here,
                        // whatever their visibility. Regasm also registers public COM-visible
                        // classes that have no such attribute, using their full name as the
                        // ProgId. It also skips classes that are not public or that lack a public
                        // default constructor.
                        comClasses.AddRange(types.Where(t => t != null && ProgIdOf(t) != null));
                    }
                }
                return comClasses;
            }
        }

        private static string ProgIdOf(Type type)
        {
            try
            {
                var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false);
                return progId == null ? null : progId.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static Type FindProgId(string progId)
        {
            var type = ComClasses.FirstOrDefault(t => ProgIdOf(t) == progId);
            if (type == null)
            {
                throw new TypeLoadException("No class with ProgId " + progId + " in " + Folder);
            }
            return type;
        }

        /// <summary>
        /// What regasm does for each class with a ProgId: its CLSID and ProgId keys, then the first [ComRegisterFunction]
        /// method found from the class up its base classes. Prints the keys afterwards.
        /// </summary>
        private static bool Register()
        {
            // Windows has this key; the DTM's registration adds its categories below it.
            Registry.ClassesRoot.CreateSubKey("Component Categories").Close();
            foreach (var type in ComClasses)
            {
                var clsid = type.GUID.ToString("B").ToUpperInvariant();
                var progId = ProgIdOf(type);
                using (var key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
                {
                    key.SetValue("", type.FullName);
                    // Unlike regasm, no RuntimeVersion value and no assembly-version subkey are
                    // written under InprocServer32. CodeBase is always written here, whereas
                    // regasm adds it only when run with /codebase.
                    using (var server = key.CreateSubKey("InprocServer32"))
                    {
                        server.SetValue("", "mscoree.dll");
                        server.SetValue("ThreadingModel", "Both");
                        server.SetValue("Class", type.FullName);
                        server.SetValue("Assembly", type.Assembly.FullName);
                        server.SetValue("CodeBase", new Uri(type.Assembly.Location).AbsoluteUri);
                    }
                    using (var name = key.CreateSubKey("ProgId"))
                    {
                        name.SetValue("", progId);
                    }
                    key.CreateSubKey(@"Implemented Categories\{62C8FE65-4EBB-45E7-B440-6E39B2CDBF29}").Close();
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(progId))
                {
                    key.SetValue("", type.FullName);
                    using (var id = key.CreateSubKey("CLSID"))
                    {
                        id.SetValue("", clsid);
                    }
                }
                var register = RegisterFunction(type);
                if (register != null)
                {
                    Console.WriteLine("-> " + register.DeclaringType.FullName + "." + register.Name + " for " + type.FullName);
                    try
                    {
                        register.Invoke(null, new object[] { register.GetParameters()[0].ParameterType == typeof(Type) ? (object)type : @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\CLSID\" + clsid });
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.WriteLine("(registration failed: " + Inner(e) + ")");
                    }
                }
                ShowKey(Registry.ClassesRoot, @"CLSID\" + clsid, "");
                ShowKey(Registry.ClassesRoot, progId, "");
            }
            ShowKey(Registry.ClassesRoot, "Component Categories", "");
            return true;
        }

        private static MethodInfo RegisterFunction(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.IsDefined(typeof(ComRegisterFunctionAttribute), false));
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static void ShowKey(RegistryKey parent, string name, string indent)
        {
            using (var key = parent.OpenSubKey(name))
            {
                Console.WriteLine(indent + name);
                foreach (var value in key.GetValueNames())
                {
                    Console.WriteLine(indent + "  " + (value.Length == 0 ? "(default)" : value) + " = " + key.GetValue(value));
                }
                foreach (var sub in key.GetSubKeyNames())
                {
                    ShowKey(key, sub, indent + "  ");
                }
            }
        }

        #endregion
    }
}
