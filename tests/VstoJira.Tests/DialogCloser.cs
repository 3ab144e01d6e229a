using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace VstoJira.Tests
{
    /// <summary>
    /// Closes every window but the progress window that opens while it watches (message boxes included), answering Yes or OK where
    /// the window offers it, and keeps their texts.
    /// </summary>
    public sealed class DialogCloser : IDisposable
    {
        private readonly Thread _thread;
        /// <summary>
        /// The flag is volatile so the watcher thread sees the stop request written by Dispose.
        /// </summary>
        private volatile bool _stop;

        private readonly List<Form> _open;

        /// <summary>Watches the windows that open from now on; those open already stay.</summary>
        public DialogCloser()
        {
            // This snapshot of forms already open at construction is never closed.
            _open = Application.OpenForms.Cast<Form>().ToList();
            _thread = new Thread(Watch) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Title and text of each window closed.</summary>
        public List<string> Closed { get; } = new List<string>();

        private void Watch()
        {
            while (!_stop)
            {
                // Windows are polled every 100 ms, so a dialog can stay open that long before it
                // is answered.
                Thread.Sleep(100);
                // ToList copies the open forms first, because closing one changes
                // Application.OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(_open).Where(f => !(f is VstoJira.Api.Screens.ProgressForm)).ToList()) // the progress window closes itself
                {
                    try
                    {
                        // The form is read and closed on its own UI thread through Invoke, since
                        // its controls cannot be touched from the watcher thread.
                        form.Invoke((Action)(() =>
                        {
                            // Closed is written on UI threads while tests read it, hence the lock.
                            lock (Closed) Closed.Add(form.Text + ": " + string.Join(" ", Texts(form)));
                            // "&" marks a mnemonic, so "&Yes" counts as Yes.
                            var agree = Buttons(form).FirstOrDefault(b => b.Text.Replace("&", "") == "Yes" || b.Text.Replace("&", "") == "OK");
                            if (agree != null) agree.PerformClick(); else form.Close();
                        }));
                    }
                    catch (Exception)
                    {
                        // closed meanwhile
                    }
                }
            }
        }

        /// <summary>
        /// The search recurses through nested containers, so buttons inside panels are found too.
        /// </summary>
        private static IEnumerable<Button> Buttons(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => (c is Button b ? new[] { b } : new Button[0]).Concat(Buttons(c)));

        private static IEnumerable<string> Texts(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c.Text }.Concat(Texts(c))).Where(t => !string.IsNullOrEmpty(t));

        public void Dispose()
        {
            _stop = true;
            while (!_thread.Join(20))
            {
                Application.DoEvents(); // the watcher may wait in Invoke for this thread
            }
        }
    }
}
