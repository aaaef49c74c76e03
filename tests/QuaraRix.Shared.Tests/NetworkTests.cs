/*
 * Checks shared UDP and Art-Net sockets and the networking helpers. UDPListener instances are
 * shared per port, and Open and Close are counted, so the socket stays until the last Close.
 * ArtNetSocketPool keeps one socket per address until every SocketUp has a matching SocketDown.
 * The helpers list this machine's IPv4 addresses and look them up, and each control event type
 * maps to the control that raises it.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class NetworkTests
    {
        private static int FreeUdpPort()
        {
            // Binding to port 0 lets the system choose a free port, which is read back before the
            // probe is disposed.
            using (var probe = new UdpClient(0))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        [Fact]
        public void AUdpListenerIsSharedPerPortAndListensUntilTheLastClose()
        {
            int port = FreeUdpPort();
            var listener = UDPListener.Get(port);
            // Get returns the same listener for the same port.
            Assert.Same(listener, UDPListener.Get(port));
            var received = new BlockingCollection<byte[]>();
            // A one-byte message makes this handler throw. The later three-byte message still
            // arrives, so a failing handler does not stop reception.
            listener.NewMessageReceived += (s, a) =>
            {
                received.Add(a.bytes);
                if (a.bytes.Length == 1)
                    throw new InvalidOperationException("a handler fails");
            };

            using (var other = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // With ReuseAddress off and the port already bound, Open must fail.
                // Assert.Throws<Exception> needs that exact type, not a subclass.
                other.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                other.Bind(new IPEndPoint(IPAddress.Any, port));
                Assert.Throws<Exception>(() => listener.Open());
            }
            listener.Open();
            var client = listener.Client;
            // Opening twice keeps the same Client. After one Close it still receives, because each
            // Open needs its own Close.
            listener.Open();
            Assert.Same(client, listener.Client);
            listener.Close();
            using (var sender = new UdpClient())
            {
                sender.Send(new byte[] { 9 }, 1, new IPEndPoint(IPAddress.Loopback, port));
                Assert.True(received.TryTake(out _, 5000));
                sender.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Loopback, port));
            }

            Assert.True(received.TryTake(out var bytes, 5000));
            Assert.Equal(new byte[] { 1, 2, 3 }, bytes);
            // The second Close matches the second Open and drops Client to null.
            listener.Close();
            Assert.Null(listener.Client);
            // An address that is not on this machine gives ArgumentException.
            Assert.Throws<ArgumentException>(() => UDPListener.Get(FreeUdpPort(), "0.0.0.1"));
        }

        [Fact]
        public void ArtNetSocketsAreSharedPerAddressUntilTheLastHolderGoes()
        {
            var ip = IPAddress.Loopback;
            // There is no socket for an address before any SocketUp.
            Assert.Null(ArtNetSocketPool.GetSocket(ip));

            var socket = ArtNetSocketPool.SocketUp(ip);
            Assert.NotNull(socket);
            // Two SocketUp calls return the same socket. After one SocketDown it stays; after the
            // second it is gone, and the next SocketUp makes a new one.
            Assert.Same(socket, ArtNetSocketPool.SocketUp(ip));
            ArtNetSocketPool.SocketDown(socket);
            Assert.Same(socket, ArtNetSocketPool.GetSocket(ip));
            ArtNetSocketPool.SocketDown(socket);
            Assert.Null(ArtNetSocketPool.GetSocket(ip));

            var again = ArtNetSocketPool.SocketUp(ip);
            Assert.NotSame(socket, again);
            ArtNetSocketPool.SocketDown(again);
            // A null address gives null rather than a socket.
            Assert.Null(ArtNetSocketPool.SocketUp(null));
        }

        [Fact]
        public void NetworkingHelpersFindLocalIPv4Addresses()
        {
            Assert.True(SharedUtil.Networking.IsValidIPv4("127.0.0.1"));
            Assert.False(SharedUtil.Networking.IsValidIPv4("::1"));
            Assert.False(SharedUtil.Networking.IsValidIPv4("stage"));
            // Every address listed is IPv4, and FindIPAddress returns it with the same text.
            foreach (var address in SharedUtil.Networking.GetAllComputerIPAddresses())
            {
                Assert.True(SharedUtil.Networking.IsValidIPv4(address));
                Assert.Equal(address, SharedUtil.Networking.FindIPAddress(address).ToString());
            }
            Assert.Null(SharedUtil.Networking.FindIPAddress("0.0.0.1"));
        }

        [Fact]
        public void EventsMapToTheControlTypeThatRaisesThem()
        {
            Assert.Equal(ControlType.Button, SharedUtil.EventControlType(ControlEventType.ButtonPressed));
            Assert.Equal(ControlType.Button, SharedUtil.EventControlType(ControlEventType.ButtonReleased));
            Assert.Equal(ControlType.Fader, SharedUtil.EventControlType(ControlEventType.FaderMoved));
            Assert.Equal(ControlType.Encoder, SharedUtil.EventControlType(ControlEventType.EncoderMoved));
            Assert.Equal(ControlType.Axis, SharedUtil.EventControlType(ControlEventType.AxisMoved));
            Assert.Equal(ControlType.Selector, SharedUtil.EventControlType(ControlEventType.SelectorChanged));
            Assert.Equal(ControlType.Pose, SharedUtil.EventControlType(ControlEventType.PoseUpdate));
            Assert.Equal(ControlType.Signal, SharedUtil.EventControlType(ControlEventType.Signal));
            Assert.Equal(ControlType.TimecodeSync, SharedUtil.EventControlType(ControlEventType.TimecodeSync));
            Assert.Equal(ControlType.DMXSync, SharedUtil.EventControlType(ControlEventType.DMXSync));
            Assert.Equal(ControlType.MIDIData, SharedUtil.EventControlType(ControlEventType.MIDIData));
            // FaderTouch maps to None rather than Fader.
            Assert.Equal(ControlType.None, SharedUtil.EventControlType(ControlEventType.FaderTouch));
        }
    }
}
