// Stand-in for the pipe messages and events of the HART master client library. One message layout
// serves both directions: command, success, status, payload length, payload.
using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("HartMaster")]

namespace HartMaster.Client
{
    /// <summary>
    /// Kinds of messages on the pipe between client and master process.
    /// </summary>
    public enum PipeCommand : byte { OpenPort, ClosePort, USER }

    /// <summary>
    /// Outcome of a pipe command.
    /// </summary>
    public enum ErrorCode { Success, CommunicationError, ResponseCodeError, PolledDeviceOffline }

    /// <summary>
    /// One answer of the master process. For USER the payload is the whole slave frame from the
    /// delimiter on, without preambles.
    /// </summary>
    public class HartMasterMessageEventArgs : EventArgs
    {
        public PipeCommand Command { get; set; }
        public bool Success { get; set; }
        public ErrorCode Status { get; set; }
        public byte[] Payload { get; set; } = new byte[0];

        internal void WriteTo(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write((byte)Command);
            writer.Write(Success);
            writer.Write((int)Status);
            writer.Write(Payload.Length);
            writer.Write(Payload);
            writer.Flush();
        }

        /// <summary>
        /// Reads one message; null when the pipe is closed, broken or disposed.
        /// </summary>
        internal static HartMasterMessageEventArgs ReadFrom(Stream stream)
        {
            var reader = new BinaryReader(stream);
            try
            {
                var message = new HartMasterMessageEventArgs
                {
                    Command = (PipeCommand)reader.ReadByte(),
                    Success = reader.ReadBoolean(),
                    Status = (ErrorCode)reader.ReadInt32()
                };
                message.Payload = reader.ReadBytes(reader.ReadInt32());
                return message;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Raised when the master process ends without Dispose having been called.
    /// </summary>
    public class HartMasterProcessExitedEventArgs : EventArgs
    {
        public HartMasterProcessExitedEventArgs(int exitCode)
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; private set; }
    }

    /// <summary>
    /// Thrown when HART data does not meet its rules.
    /// </summary>
    public class DataValidationException : Exception
    {
        public DataValidationException(string message) : base(message)
        {
        }
    }
}
