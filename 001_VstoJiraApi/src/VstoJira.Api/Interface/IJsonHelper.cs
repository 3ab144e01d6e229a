/*
 * Declares writing any object to a file and reading it back typed.
 */
namespace VstoJira.Api.Interface
{
    public interface IJsonHelper
    {
        void SerializeObjectToFile(object data, string filename);

        T DeserializeObjectFromFile<T>(string filename);
    }
}
