/*
 * Reads length-prefixed objects from a pipe: a 4-byte big-endian length, then that many bytes
 * decoded by the serializer that ExtensibilityPoint supplies at construction. A zero length or an
 * ended stream yields null.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using QuaraRix.Shared.API.IO.Serialization;

namespace QuaraRix.Shared.API.IO
{

	public class PipeStreamReader<T> where T : class
	{
		private readonly ISerializer _serializer;

		public PipeStreamReader(PipeStream stream)
		{
			BaseStream = stream;
			IsConnected = stream.IsConnected;
			_serializer = ExtensibilityPoint.CreateSerializer();
		}

		public PipeStream BaseStream { get; }
		public bool IsConnected { get; private set; }

		public T ReadObject()
		{
			int length = ReadLength();
			return length == 0 ? null : ReadObject(length);
		}

		private int ReadLength()
		{
			var sizeBuffer = new byte[sizeof(int)];
			int readBytes = BaseStream.Read(sizeBuffer, 0, sizeof(int));
			// Zero bytes means the other end closed the pipe, so the reader marks itself
			// disconnected and reports an empty frame.
			if (readBytes == 0)
			{
				IsConnected = false;
				return 0;
			}
			if (readBytes != sizeof(int))
			{
				throw new IOException($"Expected {sizeof(int)} bytes but read {readBytes}");
			}
			var length = BitConverter.ToInt32(sizeBuffer, 0);
			// Network order is big-endian, so the bytes 00 00 01 2C give 300 on any host.
			return IPAddress.NetworkToHostOrder(length);
		}

		private T ReadObject(int len)
		{
			var buffer = new byte[len];
			int offset = 0;
			while (offset < len)
			{
				int readBytes = BaseStream.Read(buffer, offset, len - offset);
				if (readBytes == 0) break;
				offset += readBytes;
			}
		    return _serializer.Deserialize<T>(buffer);
        }
	}
}
