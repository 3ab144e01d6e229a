using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public static class UIWaitForTask
    {
        /// <summary>Waits for a task while the UI keeps handling its messages (progress form, cancel button).</summary>
        public static void WaitWithUIPolling(Task task, IProgressUpdater updater = null)
        {
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                ((System.IAsyncResult)task).AsyncWaitHandle.WaitOne(50);
            }
        }
    }
}
