/*
 * Turns a JSON string into an object of type T with DataContractJsonSerializer, which reads the
 * text as UTF-8 bytes from a memory stream.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ElviLio.SViewUser
{
    public class JSONHelper
    {
        public static T ParseFromJson<T>(string json)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
