/*
 * Shares one Art-Net socket per local IP address among its users and counts the users of each
 * address. SocketUp opens the socket for the first user and raises the count for later ones.
 * GetSocket only looks up a socket that is already up. SocketDown lowers the count, and when it
 * reaches zero it disconnects, closes and disposes the socket. All three methods take one static
 * lock, which keeps the two dictionaries in step across threads. Each SocketUp that returns a
 * socket should be matched by one SocketDown.
 */
using Acn.ArtNet.Sockets;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Acn.Rdm;

namespace QuaraRix.Shared
{
    public class ArtNetSocketPool
    {
        /// <summary>
        /// Users per address. After the last SocketDown the count is 0, so the next SocketUp opens
        /// a fresh socket.
        /// </summary>
        private static Dictionary<IPAddress, int> ipCount = new Dictionary<IPAddress, int>();
        /// <summary>
        /// After the last release the address key stays here with a null value. The count, not this
        /// entry, decides whether a socket is live.
        /// </summary>
        private static Dictionary<IPAddress, Acn.ArtNet.Sockets.ArtNetSocket> sockets = new Dictionary<IPAddress, Acn.ArtNet.Sockets.ArtNetSocket>();
        private static object lockPool = new Object();

        /// <summary>
        /// Private constructor: the pool is used only through its static methods.
        /// </summary>
        private ArtNetSocketPool() { }

        public static ArtNetSocket GetSocket(System.Net.IPAddress ip)
        {
            lock (lockPool)
            {
                // the driver does not open the socket --> don't auto-open
                if (ipCount.ContainsKey(ip) && ipCount[ip] > 0)
                {
                    return sockets[ip];
                }
                return null;
            }
        }

        /// <summary>
        /// On first use for ip, opens a socket and sets the count to 1. Later calls return the same
        /// socket and add one to the count. Returns null for a null ip or when opening throws; the
        /// socket is then disposed and the error logged.
        /// Connect runs only when remoteIP is given and remotePort is positive.
        /// </summary>
        public static ArtNetSocket SocketUp(IPAddress ip, IPAddress remoteIP = null, int remotePort = -1)
        {
            if (ip == null)
            {
                return null;
            }

            lock (lockPool)
            {
                if (ipCount.ContainsKey(ip) && ipCount[ip] > 0)
                {
                    ipCount[ip]++;
                    return sockets[ip];
                }

                try
                {
                    sockets[ip] = new ArtNetSocket(new UId(0x01b3, 0x00000001));
                    sockets[ip].Open(ip, new IPAddress(new byte[] { 255, 0, 0, 0 }));
                    if (remoteIP != null && remotePort > 0)
                    {
                        sockets[ip].Connect(remoteIP, remotePort);
                    }

                    // The count is set only after Open and Connect succeed, so a failed attempt
                    // leaves it unchanged and the next call tries again.
                    ipCount[ip] = 1;
                    return sockets[ip];
                }
                catch (Exception e)
                {
                    sockets.TryGetValue(ip, out var failed);
                    failed?.Dispose();
                    SCLogger.Log(LogLevel.Error, "ArtNetSocketPool", "Error opening socket: " + e.Message);
                    return null;
                }
            }
        }

        public static void SocketDown(ArtNetSocket socket)
        {
            lock (lockPool)
            {
                IPAddress id = null;
                // Finds the address by comparing the stored socket references. A socket that did
                // not come from this pool leaves id null, and nothing changes.
                foreach (var ip in sockets.Keys)
                {
                    if (sockets[ip] == socket)
                    {
                        id = ip;
                    }
                }
                if (id != null)
                {
                    ipCount[id]--;
                    // At zero, disconnect and close are each tried only when needed and their
                    // errors are only logged, so Dispose and the null reset still run.
                    if (ipCount[id] == 0)
                    {
                        if (sockets[id].Connected)
                        {
                            try
                            {
                                sockets[id].Disconnect(false);
                            }
                            catch
                            {
                                SCLogger.Log(LogLevel.Error, "ArtNetSocketPool", "Error disconnecting socket");
                            }
                        }
                        if (sockets[id].PortOpen)
                        {
                            try
                            {
                                sockets[id].Close();
                            }
                            catch
                            {
                                SCLogger.Log(LogLevel.Error, "ArtNetSocketPool", "Error closing socket");
                            }
                        }
                        sockets[id].Dispose();
                        sockets[id] = null;
                    }
                }
            }
        }
    }
}
