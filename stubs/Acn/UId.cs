// Stand-in for Acn.Rdm.UId of the Acn Art-Net library (not served by NuGet here):
// the RDM unique id, a manufacturer id and a device id.
namespace Acn.Rdm
{
    public class UId
    {
        public UId(ushort manufacturerId, uint deviceId)
        {
            ManufacturerId = manufacturerId;
            DeviceId = deviceId;
        }

        public ushort ManufacturerId { get; }

        public uint DeviceId { get; }
    }
}
