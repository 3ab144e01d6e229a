/*
 * Writes an object to a file as indented JSON with Newtonsoft.Json, replacing any content, and
 * reads a file back into the requested type.
 */
using System.IO;
using Newtonsoft.Json;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public class JsonHelper : IJsonHelper
    {
        public void SerializeObjectToFile(object data, string filename)
        {
            File.WriteAllText(filename, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public T DeserializeObjectFromFile<T>(string filename)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filename));
        }
    }
}
