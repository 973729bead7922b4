// Stand-in for the HART master client library: starts the master process HartMaster.exe, connects to
// its pipe, asks it to open the modem's serial port and passes HART frames and answers.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace HartMaster.Client
{
    /// <summary>
    /// Where the master process is and how it logs.
    /// </summary>
    public class HartMasterClientOptions
    {
        public string ExecutablePath { get; set; }
        public string WorkingDirectory { get; set; }
        public int PipeConnectTimeoutMilliseconds { get; set; } = 5000;
        public bool ShowWindow { get; set; }
        public string LogFilePath { get; set; }
        public int Verbosity { get; set; }
    }

    /// <summary>
    /// Connection to one master process. Answers arrive as MessageReceived on a reader thread.
    /// </summary>
    public interface IHartMasterClient : IDisposable
    {
        HartPortSettings PortOptions { get; }

        event EventHandler<HartMasterMessageEventArgs> MessageReceived;

        event EventHandler<HartMasterProcessExitedEventArgs> ProcessExited;

        void OpenPort(HartPortSettings settings);

        void ClosePort();

        void SendHartFrame(byte[] frame);
    }

    public class HartMasterClient : IHartMasterClient
    {
        private readonly HartMasterClientOptions options;
        private readonly object sendLock = new object();
        private Process process;
        private NamedPipeClientStream pipe;
        private volatile bool disposed;

        public HartMasterClient(HartMasterClientOptions options)
        {
            this.options = options;
        }

        public HartPortSettings PortOptions { get; private set; } = new HartPortSettings();

        public event EventHandler<HartMasterMessageEventArgs> MessageReceived;

        public event EventHandler<HartMasterProcessExitedEventArgs> ProcessExited;

        /// <summary>
        /// Starts the master process on first use, then asks it to open the port. The answer comes
        /// as MessageReceived with PipeCommand.OpenPort.
        /// </summary>
        public void OpenPort(HartPortSettings settings)
        {
            if (pipe == null)
            {
                StartMaster();
            }

            PortOptions = settings;
            Send(PipeCommand.OpenPort, settings.ToBytes());
        }

        /// <summary>
        /// Asks the master to close the port; does nothing when no master is connected.
        /// </summary>
        public void ClosePort()
        {
            try
            {
                Send(PipeCommand.ClosePort, new byte[0]);
            }
            catch (InvalidOperationException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Sends one HART request frame without preambles; the master answers with one USER message.
        /// </summary>
        public void SendHartFrame(byte[] frame)
        {
            Send(PipeCommand.USER, frame);
        }

        /// <summary>
        /// Closes the pipe and ends the master process without raising ProcessExited.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            pipe?.Dispose();
            pipe = null;
            if (process != null)
            {
                if (!process.WaitForExit(2000))
                {
                    process.Kill();
                }
                process.Dispose();
                process = null;
            }
        }

        private void StartMaster()
        {
            var pipeName = "HartMaster_" + Guid.NewGuid().ToString("N");
            var arguments = string.Format(CultureInfo.InvariantCulture, "-pipe {0} -verbosity {1}", pipeName, options.Verbosity);
            if (!string.IsNullOrEmpty(options.LogFilePath))
            {
                arguments += " -log \"" + options.LogFilePath + "\"";
            }
            if (options.ShowWindow)
            {
                arguments += " -window";
            }

            process = new Process
            {
                StartInfo = new ProcessStartInfo(options.ExecutablePath, arguments)
                {
                    WorkingDirectory = options.WorkingDirectory,
                    UseShellExecute = false,
                    CreateNoWindow = !options.ShowWindow
                },
                EnableRaisingEvents = true
            };
            process.Exited += (s, e) =>
            {
                if (!disposed)
                {
                    ProcessExited?.Invoke(this, new HartMasterProcessExitedEventArgs(((Process)s).ExitCode));
                }
            };
            process.Start();

            var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            client.Connect(options.PipeConnectTimeoutMilliseconds);
            pipe = client;
            new Thread(() => ReadMessages(client)) { IsBackground = true, Name = "HartMaster reader" }.Start();
        }

        private void ReadMessages(Stream stream)
        {
            HartMasterMessageEventArgs message;
            while ((message = HartMasterMessageEventArgs.ReadFrom(stream)) != null)
            {
                MessageReceived?.Invoke(this, message);
            }
        }

        private void Send(PipeCommand command, byte[] payload)
        {
            lock (sendLock)
            {
                if (pipe == null)
                {
                    throw new InvalidOperationException("HartMaster is not connected.");
                }
                new HartMasterMessageEventArgs { Command = command, Payload = payload }.WriteTo(pipe);
            }
        }
    }
}
