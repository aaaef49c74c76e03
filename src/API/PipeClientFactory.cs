/*
 * Opens a client connection to a named pipe, retrying until the server accepts it, and wraps the
 * connected stream in a typed reader/writer. Connect calls CreateAndConnectPipe, which builds an
 * in/out, asynchronous, write-through client stream and then loops in ConnectWithRetry. The
 * wrapper receives the stream only after it is connected.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using QuaraRix.Shared.API.IO;
using QuaraRix.Shared.API.Native;

namespace QuaraRix.Shared.API
{
    internal static class PipeClientFactory
    {
        /// <summary>
        /// Connect to a named pipe as a client
        /// </summary>
        /// <typeparam name="TRead">Reads from server to client</typeparam>
        /// <typeparam name="TWrite">Writes from client to server</typeparam>
        /// <param name="pipeName">Pipe name of the server</param>
        /// <param name="serverName">Pipe server name</param>
        public static PipeStreamWrapper<TRead, TWrite> Connect<TRead, TWrite>(string pipeName, string serverName)
            where TRead : class
            where TWrite : class
        {
            var pipe = CreateAndConnectPipe(pipeName, serverName);
            return new PipeStreamWrapper<TRead, TWrite>(pipe);
        }

        public static NamedPipeClientStream CreateAndConnectPipe(string pipeName, string serverName)
        {
            var pipe = CreatePipe(pipeName, serverName);
            // For serverName "." and pipeName "x", the string passed in is \\.\pipe\x. This path
            // is used only by the availability wait; the stream itself is built from the separate
            // server and pipe names.
            var fullPath = Path.GetFullPath("\\\\" + serverName + "\\pipe\\" + pipeName);
            ConnectWithRetry(pipe, fullPath);
            return pipe;
        }

        private static NamedPipeClientStream CreatePipe(string pipeName, string serverName)
        {
            return new NamedPipeClientStream(serverName, pipeName,
                PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
        }

        /// <summary>
        /// There is no retry limit, so the method returns only after a Connect succeeds. A Connect
        /// timeout starts another round, while any other exception from Connect leaves the method.
        /// </summary>
        private static void ConnectWithRetry(NamedPipeClientStream pipe, string fullPath)
        {
            bool success = false;
            // The event is never set, so WaitOne serves only as a 100 ms pause between failed
            // availability checks.
            ManualResetEvent mre = new ManualResetEvent(false);
            while (!success)
            {
                if (!Kernel32.WaitNamedPipe(fullPath, uint.MaxValue))
                {
                    // Sleep in a STA-compatible manner
                    mre.WaitOne(100);
                }
                else
                {
                    try
                    {
                        pipe.Connect(15000);
                        success = true;
                    }
                    catch (TimeoutException)
                    {
                        success = false;
                    }
                }
            }
            mre.Dispose();
        }
    }
}
