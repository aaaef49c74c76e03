/*
 * One DMX universe: 512 channel bytes and a start channel index.
 */
namespace QuaraRix.Shared.Messages 
{
    public class DMXUniverseSync
    {
        public byte[] DMXData = new byte[512];

        public int StartChannelIdx;

        public DMXUniverseSync(){ }
    }
}
