/*
 * ISerializer over BinaryFormatter. Serialize writes into a MemoryStream and returns the bytes
 * written. Deserialize reads one object graph back from a byte array and casts it to T, which
 * throws when the types differ.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuaraRix.Shared.API.IO.Serialization
{
	// ReSharper disable once UnusedType.Global
	internal class BinaryFormatterSerializer : ISerializer
	{
		private readonly BinaryFormatter _binaryFormatter = new BinaryFormatter();

		public T Deserialize<T>(byte[] data) where T : class
		{
			using (var objectStream = new MemoryStream(data))
			{
				// ReSharper disable once PossibleNullReferenceException
				return (T)_binaryFormatter.Deserialize(objectStream);
			}
		}

		public byte[] Serialize<T>(T value) where  T : class
		{
			using (var objectStream = new MemoryStream())
			{
                _binaryFormatter.Serialize(objectStream, value);
				return objectStream.ToArray();
			}
		}
	}
}
