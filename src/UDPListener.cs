using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QuaraRix.Shared
{
    /// <summary>
    /// bytes is one received datagram's payload; the sender address is not passed on.
    /// </summary>
    public class UDPListenerMessageArgs : EventArgs
    {
        public byte[] bytes;

        public UDPListenerMessageArgs(byte[] bytes)
        {
            this.bytes = bytes;
        }
    }

    /// <summary>
    /// Allows to listen for incoming data on a specific UDP Port
    /// </summary>
    public class UDPListener
    {
        // We hold multiple instances of the UDPListener for each port separately
        // so each port can only have one instance
        // This is mainly to support Drivers listening to return data
        // to allow multiple connections to the same driver from different ShowElements
        // Since UDPListener cannot support two listeners for the same port, they need
        // to share the same instance
        private static Dictionary<int, UDPListener> instances = new Dictionary<int, UDPListener>();
        /// <summary>
        /// Guards the instances map in Get; any caller can lock on it.
        /// </summary>
        public static object instanceLock = new object();

        private int port;
        private string localIp;
        private object mutexLock = new object();
        /// <summary>
        /// Number of Open calls not yet matched by Close; the socket and thread live while it is
        /// above zero.
        /// </summary>
        private volatile int listening;
        private Thread listeningThread;

        /// <summary>
        /// One shared instance per port. localIp only matters on the first request for a port;
        /// later calls get the existing instance whatever IP they pass. The IP is still checked
        /// first and throws ArgumentException if not found.
        /// </summary>
        public static UDPListener Get(int port, string localIp = null)
        {
            if (localIp != null)
                if (SharedUtil.Networking.FindIPAddress(localIp) == null)
                    throw new ArgumentException("Invalid Local IP");

            lock (instanceLock)
            {
                if (instances.ContainsKey(port))
                    return instances[port];
                UDPListener newListener = new UDPListener(port, localIp);
                instances[port] = newListener;
                return newListener;
            }
        }

        public UdpClient Client { get; private set; }

        public event EventHandler<UDPListenerMessageArgs> NewMessageReceived;

        private UDPListener(int port, string localIp = null)
        {
            this.port = port;
            this.localIp = localIp;
            listening = 0;
        }

        public void Open()
        {
            lock (mutexLock)
            {
                // Only the first Open binds the socket and starts the thread; later ones just
                // count up.
                if (listening == 0)
                {
                    listeningThread = new Thread(ListenForUdpPackets);
                    listeningThread.IsBackground = true;
                    listening++;

                    try
                    {
                        if (localIp != null)
                        {
                            Client = new UdpClient();
                            // Binds to one local address; UdpClient(port) below listens on all of
                            // them.
                            Client.Client.Bind(new IPEndPoint(IPAddress.Parse(localIp), port));
                        }
                        else
                            Client = new UdpClient(port);
                    }
                    catch
                    {
                        // this means the port is open by someone else
                        listening--;
                        throw new Exception("Could not open UDP port " + port.ToString());
                    }

                    // Started after Client is set, because the loop exits at once when Client is
                    // null.
                    listeningThread.Start();
                    return;
                }

                listening++;
            }
        }

        public void Close()
        {
            lock (mutexLock)
            {
                listening--;
                // Only the last Close stops the thread and socket; errors while closing are
                // ignored.
                if (listening == 0)
                {
                    listeningThread.Abort();
                    try
                    {
                        Client?.Close();
                    }
                    catch
                    {

                    }
                    Client = null;
                }
            }
        }

        public void ListenForUdpPackets()
        {
            try
            {
                if (Client != null)
                {
                    IPEndPoint ep = null;
                    try
                    {
                        while (listening > 0)
                        {
                            // Handlers run on this background thread. A handler that throws, or a
                            // receive error, is written out and the loop goes on; after the last
                            // Close the error ends the loop.
                            try
                            {
                                byte[] bytes = Client.Receive(ref ep);

                                NewMessageReceived?.Invoke(this, new UDPListenerMessageArgs(bytes));
                            }
                            catch (Exception ex) when (listening > 0)
                            {
                                Console.WriteLine("Error in UDPListener: " + ex.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error in UDPListener: " + ex.ToString());
                    }
                }
            }
            catch
            {
                // this happens when we abort and exception is thrown
                Console.WriteLine("Error in UDPListener: thread catch -> abort");
            }
        }
    }
}
