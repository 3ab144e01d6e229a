using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Plugin.Excel.Controls.Base
{
    /// <summary>
    /// Hosts wizard pages: shows one page at a time with its title, description and optional info, and goes
    /// back and forth with Back and Next; Finish and Next follow the page's IsComplete. The pages share Globals.
    /// </summary>
    public partial class WizardPageManagerForm : Form
    {
        private static WizardPageManagerForm _active;
        private readonly List<WizardPage> _pages = new List<WizardPage>();
        private int _index = -1;

        public WizardPageManagerForm()
        {
            InitializeComponent();
        }

        public WizardPageManagerForm(ILanguageHelper languageHelper) : this()
        {
            btnCancel.Text = languageHelper.GetString("Cancel");
        }

        /// <summary>Values the pages hand on, keyed "page name.value name".</summary>
        public IDictionary<string, object> Globals { get; } = new Dictionary<string, object>();

        public WizardPage CurrentPage => _index >= 0 ? _pages[_index] : null;

        public IList<WizardPage> Pages => _pages.AsReadOnly();

        /// <summary>Enables Finish on the wizard shown.</summary>
        public static void btnFinishTrue()
        {
            if (_active != null) _active.btnFinish.Enabled = true;
        }

        /// <summary>Disables Finish on the wizard shown.</summary>
        public static void btnFinishFalse()
        {
            if (_active != null) _active.btnFinish.Enabled = false;
        }

        protected void AddPage(WizardPage page)
        {
            page.Manager = this;
            page.CompleteChanged += UpdateButtons;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            pnlPage.Controls.Add(page);
            _pages.Add(page);
        }

        /// <summary>Starts again at the first page; each page reads the session's configuration anew.</summary>
        public void Start()
        {
            _active = this;
            Globals.Clear();
            if (CurrentPage != null) CurrentPage.Visible = false;
            _index = -1;
            foreach (var page in _pages)
            {
                page.InitPage();
            }
            ShowPage(0);
        }

        public void NextPage()
        {
            if (_index < _pages.Count - 1)
            {
                CurrentPage.LeavePage();
                ShowPage(_index + 1);
            }
        }

        public void PreviousPage()
        {
            if (_index > 0)
            {
                CurrentPage.LeavePage();
                ShowPage(_index - 1);
            }
        }

        /// <summary>Leaves the page shown and ends the wizard with OK.</summary>
        public void Finish()
        {
            CurrentPage.LeavePage();
            OnFinish();
            DialogResult = DialogResult.OK;
        }

        /// <summary>Called when the wizard is finished, after the last page shown was left.</summary>
        protected virtual void OnFinish()
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && _pages.Count > 0)
            {
                Start();
            }
        }

        private void ShowPage(int index)
        {
            if (CurrentPage != null) CurrentPage.Visible = false;
            _index = index;
            CurrentPage.Visible = true;
            lblTitle.Text = CurrentPage.Title;
            lblDescription.Text = CurrentPage.Description;
            CurrentPage.EnterPage();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)UpdateButtons);
                return;
            }
            if (CurrentPage == null) return;
            btnBack.Enabled = _index > 0;
            btnNext.Enabled = _index < _pages.Count - 1 && CurrentPage.IsComplete;
            btnFinish.Enabled = CurrentPage.IsComplete;
            lblOptionalInfo.Text = CurrentPage.OptionalInfo ?? string.Empty;
        }

        private void btnBack_Click(object sender, EventArgs e) => PreviousPage();

        private void btnNext_Click(object sender, EventArgs e) => NextPage();

        private void btnFinish_Click(object sender, EventArgs e) => Finish();
    }
}
