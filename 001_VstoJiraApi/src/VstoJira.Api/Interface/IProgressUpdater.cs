/*
 * Declares a cancellable progress display that can be shown and closed, can update counts and
 * messages, and can create cancellation tokens.
 */
using System.Threading;

namespace VstoJira.Api.Interface
{
    public interface IProgressUpdater
    {
        bool DisableCancelButton { get; set; }

        bool IsCancelled { get; set; }

        void CloseUpdater();

        void ShowUpdater();

        /// <summary>
        /// The optional flags default to the standard message, a delay and an allowed cancel.
        /// </summary>
        void UpdateProgress(int current, int max, string msg, bool customMsg = false, bool delay = true, bool allowCancel = true);

        void UpdateProgressTask(int max, string msg, bool customMsg = false, bool delay = true);

        void ShowDefaultCursor();

        CancellationToken CreateNewCancelToken();
    }
}
