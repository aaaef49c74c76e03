// Stand-in for Acn.ArtNet.Sockets.ArtNetSocket of the Acn Art-Net library (not served by
// NuGet here): a UDP socket that Open binds to a local address on the Art-Net port with
// broadcast on. Connect, Connected, Disconnect, Close and Dispose are the Socket's own.
using System.Net;
using System.Net.Sockets;
using Acn.Rdm;

namespace Acn.ArtNet.Sockets
{
    public class ArtNetSocket : Socket
    {
        public const int Port = 6454;

        public ArtNetSocket(UId rdmId)
            : base(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
        {
            RdmId = rdmId;
        }

        public UId RdmId { get; }

        public bool PortOpen { get; private set; }

        public void Open(IPAddress localIp, IPAddress subnetMask)
        {
            EnableBroadcast = true;
            Bind(new IPEndPoint(localIp, Port));
            PortOpen = true;
        }
    }
}
