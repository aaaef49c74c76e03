/*
 * Writes objects in the frame PipeStreamReader expects: the serialized length as a 4-byte
 * big-endian integer, then the bytes, then a flush. The serializer comes from ExtensibilityPoint
 * when the writer is built.
 */
using System;
using System.IO.Pipes;
using System.Net;
using QuaraRix.Shared.API.IO.Serialization;

namespace QuaraRix.Shared.API.IO
{
    public class PipeStreamWriter<T> where T : class
	{
        private readonly ISerializer _serializer;

        public PipeStreamWriter(PipeStream stream)
		{
			BaseStream = stream;
			_serializer = ExtensibilityPoint.CreateSerializer();
		}

		public PipeStream BaseStream { get; }


      
        public void WriteObject(T obj)
        {
            var objBuffer = Serialize(obj);
            // The length must come before the payload because the reader reads exactly four bytes
            // first and then that many more.
            WriteLength(objBuffer.Length);
            WriteObject(objBuffer);
            Flush();
        }

        public void WaitForPipeDrain()
        {
            BaseStream.WaitForPipeDrain();
        }

        private byte[] Serialize(T obj)
        {
            try
            {
                return _serializer.Serialize(obj);
            }
            catch
            {
                return null;
            }
        }

        private void WriteLength(int len)
        {
            // HostToNetworkOrder makes the bytes big-endian, so 300 is sent as 00 00 01 2C.
            var buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(len));
            BaseStream.Write(buffer, 0, buffer.Length);
        }

        private void WriteObject(byte[] data)
        {
            BaseStream.Write(data, 0, data.Length);
        }

        private void Flush()
        {
            BaseStream.Flush();
        }
    }
}
