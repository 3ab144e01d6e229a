/*
 * Declares loading a typed object from a path and saving one.
 */
namespace VstoJira.Api.Interface
{
    public interface ISerializer
    {
        T Load<T>(string path);
        void Save(string filename, object obj);
    }
}
