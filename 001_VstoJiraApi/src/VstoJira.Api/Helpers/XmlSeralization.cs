/*
 * Reads and writes objects as XML files with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public class XmlSeralization : ISerializer
    {
        public T Load<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public void Save(string filename, object obj)
        {
            // Creates any missing folders first. The full path makes a bare file name resolve to
            // the current folder, where GetDirectoryName of the bare name would give an empty
            // directory name.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            using (var stream = File.Create(filename))
            {
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }
        }
    }
}
