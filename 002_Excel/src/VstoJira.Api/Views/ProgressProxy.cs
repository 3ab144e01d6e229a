/*
 * Buffers progress reports in a thread-safe queue and replays them onto an IProgressUpdater from a
 * Windows Forms timer tick, so updates reach the updater on the thread running the timer's message
 * loop.
 */
using System.Collections.Concurrent;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Views
{
    internal class ProgressProxy : IProgress
    {
        private readonly IProgressUpdater _progress;
        private readonly ConcurrentQueue<Step> _queue;

        public ProgressProxy(IProgressUpdater progress, Timer _timer)
        {
            _progress = progress;
            _queue = new ConcurrentQueue<Step>();
            // A null timer is replaced by a new one, which then polls every 100 ms.
            _timer = _timer ?? new Timer();
            _timer.Tick += OnTick;
            _timer.Interval = 100;
            _timer.Start();
        }

        /// <summary>
        /// Only enqueues, so any thread may call it.
        /// </summary>
        public void UpdateProgress(int current, int max, string msg)
        {
            _queue.Enqueue(new Step
            {
                Current = current,
                Max = max,
                Msg = msg
            });
        }

        private void OnTick(object sender, System.EventArgs args)
        {
            // Drains every queued step per tick, in enqueue order.
            while (_queue.TryDequeue(out Step c))
            {
                _progress.UpdateProgress(c.Current, c.Max, c.Msg, false, true);
            }
        }

        private class Step
        {
            public int Current;
            public int Max;
            public string Msg;
        }
    }
}
