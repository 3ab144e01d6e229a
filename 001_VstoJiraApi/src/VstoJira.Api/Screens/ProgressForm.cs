/*
 * Shows progress in a form. Every visual change goes through OnUI, which posts it to the form's
 * thread when called from another thread, so workers can report progress. The cancel button sets
 * IsCancelled and cancels whichever token source is current at that moment. Call
 * CreateNewCancelToken before each job, because a token handed out earlier belongs to a source
 * that has since been replaced.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Screens
{
    /// <summary>
    /// Shows how far a long job is, with a cancel button that cancels the job's token.
    /// Progress may be reported from any thread.
    /// </summary>
    public partial class ProgressForm : Form, IProgressUpdater
    {
        private readonly ILanguageHelper _languageHelper;
        /// <summary>
        /// This source is replaced, not reset, by CreateNewCancelToken, because a cancelled source
        /// stays cancelled.
        /// </summary>
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        public ProgressForm(ILanguageHelper languageHelper)
        {
            _languageHelper = languageHelper;
            InitializeComponent();
            Text = _languageHelper.GetString("Progress");
            btnCancel.Text = _languageHelper.GetString("Cancel");
            CreateHandle(); // so that a worker thread reporting before the first Show is sent to this thread
        }

        private bool _disableCancelButton;
        public bool DisableCancelButton
        {
            get { return _disableCancelButton; }
            // The field is kept because UpdateProgress sets Enabled on every call; without the
            // field, that call would enable a button that was meant to stay disabled.
            set { _disableCancelButton = value; OnUI(() => btnCancel.Enabled = !value); }
        }

        public bool IsCancelled { get; set; }

        public CancellationToken CreateNewCancelToken()
        {
            _cancel = new CancellationTokenSource();
            IsCancelled = false;
            return _cancel.Token;
        }

        public void ShowUpdater()
        {
            OnUI(() =>
            {
                // Clears the flag but not the token, so a token that was cancelled earlier stays
                // cancelled.
                IsCancelled = false;
                if (!Visible)
                {
                    Show();
                }
                Application.DoEvents();
            });
        }

        public void CloseUpdater()
        {
            OnUI(Hide);
        }

        public void ShowDefaultCursor()
        {
            OnUI(() => Cursor = Cursors.Default);
        }

        public void UpdateProgress(int current, int max, string msg, bool customMsg = false, bool delay = true, bool allowCancel = true)
        {
            OnUI(() =>
            {
                // The values are clamped so that a zero or negative max still gives a valid bar.
                // With max 0, the label shows msg alone. For example, current 15 with max 10 gives
                // Maximum 10, Value 10 and the text "msg (15/10)".
                progressBar.Maximum = Math.Max(max, 1);
                progressBar.Value = Math.Max(0, Math.Min(current, progressBar.Maximum));
                lblMessage.Text = customMsg || max <= 0 ? msg : $"{msg} ({current}/{max})";
                btnCancel.Enabled = allowCancel && !_disableCancelButton;
                Application.DoEvents();
            });
        }

        public void UpdateProgressTask(int max, string msg, bool customMsg = false, bool delay = true)
        {
            UpdateProgress(0, max, msg, customMsg, delay);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            IsCancelled = true;
            _cancel.Cancel();
        }

        /// <summary>Runs on the form's thread (at once when on it).</summary>
        private void OnUI(Action action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so a call from a worker thread returns before the
                // change appears on screen.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
