using Newtonsoft.Json;
using System;
using System.Text;

namespace QuaraRix.Shared.API.IO.Serialization
{
    internal class JsonFormatterSerializer : ISerializer
    {
        JsonSerializerSettings serSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full
        };

        public T Deserialize<T>(byte[] data) where  T : class
        {
            try
            {
                string json = Encoding.ASCII.GetString(data);
                return (T)JsonConvert.DeserializeObject(json, serSettings);
            }
            catch (Exception e)
            {
                Console.WriteLine("JsonFormatterSerializer.Serialize error: " + e.Message);
            }

            return null;
        }

        public byte[] Serialize<T>(T value) where  T : class
        {
            try
            {
                string json = JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented, serSettings);
                return Encoding.ASCII.GetBytes(json);
            }
            catch (Exception e)
            {
                Console.WriteLine("JsonFormatterSerializer.Serialize error: " + e.Message);
            }

            return null;
        }
    }
}
