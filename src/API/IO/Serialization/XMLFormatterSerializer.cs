/*
 * ISerializer over XmlSerializer for T's declared type, except that strings travel as raw UTF-8
 * text with no XML around them.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace QuaraRix.Shared.API.IO.Serialization
{
	// ReSharper disable once UnusedType.Global
	internal class XMLFormatterSerializer : ISerializer
	{
		public T Deserialize<T>(byte[] data) where T : class
		{
			var xmlSerializer = new XmlSerializer(typeof(T));

			using (var objectStream = new MemoryStream(data))
			{
				if (typeof(T) == typeof(string))
				{
					// Strings are carried as plain UTF-8 text
					return (T)(object)Encoding.UTF8.GetString(data);
				}

				// ReSharper disable once PossibleNullReferenceException
				return (T)xmlSerializer.Deserialize(objectStream);
			}
		}

		public byte[] Serialize<T>(T value) where  T : class
		{
			var xmlSerializer = new XmlSerializer(typeof(T));

			using (var objectStream = new MemoryStream())
			{
				if (typeof(T) == typeof(string))
				{
					// A null string becomes zero bytes, which PipeStreamReader then reads as a
					// zero-length frame and returns as null.
					var text = Encoding.UTF8.GetBytes((string)(object)value ?? string.Empty);
					objectStream.Write(text, 0, text.Length);
				}
				else
				{
					xmlSerializer.Serialize(objectStream, value);
				}

				return objectStream.ToArray();
			}
		}
	}
}
