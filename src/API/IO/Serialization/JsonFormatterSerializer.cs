/*
 * ISerializer over Newtonsoft.Json that writes UTF-8 indented JSON with a $type entry naming each
 * object's full type and assembly, so Deserialize rebuilds runtime types without being told them.
 * Every $type read back passes through MessageTypesBinder. Both methods catch any exception, print
 * its message to the console and return null instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using QuaraRix.Shared.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace QuaraRix.Shared.API.IO.Serialization
{
    internal class JsonFormatterSerializer : ISerializer
    {
        /// <summary>
        /// TypeNameHandling.All lets an object-typed field such as MsgControlEvent.value come back
        /// as a DMXUniverseSync rather than as a plain JSON object.
        /// </summary>
        JsonSerializerSettings serSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full,
            SerializationBinder = new MessageTypesBinder()
        };

        /// <summary>
        /// Binds only the types that messages are made of: this library's own types, primitives,
        /// strings and Version, and arrays, List and BindingList of them. Any other type named by a
        /// message is refused, so the reader never creates it.
        /// </summary>
        private class MessageTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The default binder resolves the assembly and type names first; only the resolved
                // Type is then checked.
                var type = base.BindToType(assemblyName, typeName);
                if (!IsMessageType(type))
                    throw new JsonSerializationException("Type not allowed in a message: " + typeName);
                return type;
            }

            /// <summary>
            /// Recurses through arrays and generic arguments: MsgControlEvent[] passes through its
            /// element type, and List&lt;string&gt; passes because List&lt;&gt; and string are both
            /// allowed. Dictionary&lt;string, int&gt; fails because only List&lt;&gt; and
            /// BindingList&lt;&gt; definitions are accepted.
            /// </summary>
            private static bool IsMessageType(Type type)
            {
                if (type.IsArray)
                    return IsMessageType(type.GetElementType());
                if (type.IsGenericType)
                    return (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(BindingList<>))
                        && type.GetGenericArguments().All(IsMessageType);
                return type.Assembly == typeof(IMsgComm).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(Version);
            }
        }

        public T Deserialize<T>(byte[] data) where  T : class
        {
            try
            {
                string json = Encoding.UTF8.GetString(data);
                // The non-generic overload lets $type decide the object's type. The cast to T
                // happens inside the try, so a mismatched type also ends in null.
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
                return Encoding.UTF8.GetBytes(json);
            }
            catch (Exception e)
            {
                Console.WriteLine("JsonFormatterSerializer.Serialize error: " + e.Message);
            }

            return null;
        }
    }
}
