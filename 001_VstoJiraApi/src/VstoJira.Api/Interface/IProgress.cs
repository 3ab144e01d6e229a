/*
 * Declares reporting progress as a current value, a maximum and a message.
 */
namespace VstoJira.Api.Interface
{
    public interface IProgress
    {
        void UpdateProgress(int current, int max, string msg);
    }
}
