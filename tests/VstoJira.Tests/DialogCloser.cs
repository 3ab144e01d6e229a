using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace VstoJira.Tests
{
    /// <summary>Closes every window that opens while it watches (message boxes included) and keeps their texts.</summary>
    public sealed class DialogCloser : IDisposable
    {
        private readonly Thread _thread;
        private volatile bool _stop;

        public DialogCloser()
        {
            _thread = new Thread(Watch) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Title and text of each window closed.</summary>
        public List<string> Closed { get; } = new List<string>();

        private void Watch()
        {
            while (!_stop)
            {
                Thread.Sleep(100);
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    try
                    {
                        form.Invoke((Action)(() =>
                        {
                            lock (Closed) Closed.Add(form.Text + ": " + string.Join(" ", Texts(form)));
                            form.Close();
                        }));
                    }
                    catch (Exception)
                    {
                        // closed meanwhile
                    }
                }
            }
        }

        private static IEnumerable<string> Texts(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c.Text }.Concat(Texts(c))).Where(t => !string.IsNullOrEmpty(t));

        public void Dispose()
        {
            _stop = true;
            _thread.Join();
        }
    }
}
