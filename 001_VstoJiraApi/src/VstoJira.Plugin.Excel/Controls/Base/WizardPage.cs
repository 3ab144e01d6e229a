using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Plugin.Excel.Controls.Base
{
    /// <summary>
    /// WizardPage
    /// </summary>
    public class WizardPage : UserControl
    {
        #region Private Members

        /// <summary>
        /// The page name is also the key prefix: Globals entries named "&lt;PageName&gt;.&lt;x&gt;"
        /// belong to this page and are removed on every EnterPage.
        /// </summary>
        private string _PageName;
        private ILanguageHelper _ResourceManagerService;
        private IMessageBoxHelper _MessageService;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        protected string PageName
        {
            get { return _PageName; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [first page entry].
        /// </summary>
        /// <value>
        /// <c>true</c> if [first page entry]; otherwise, <c>false</c>.
        /// </value>
        protected bool IsFirstPageEntry { get; set; }

        /// <summary>
        /// Gets the resource manager service.
        /// </summary>
        /// <value>
        /// The resource manager service.
        /// </value>
        protected ILanguageHelper ResourceManagerService
        {
            get { return _ResourceManagerService; }
        }

        /// <summary>
        /// Gets the message service.
        /// </summary>
        /// <value>
        /// The message service.
        /// </value>
        protected IMessageBoxHelper MessageService
        {
            get { return _MessageService; }
        }

        /// <summary>
        /// Gets or sets the manager.
        /// </summary>
        /// <value>
        /// The manager.
        /// </value>
        protected internal WizardPageManagerForm Manager { get; set; }

        #endregion

        #region Public Members

        /// <summary>
        /// The title of the wizard page in the top left corner of the wizzard.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        [Description("Shows a title of this wizard page.")]
        [Category("Appearance")]
        public virtual string Title { get; set; }

        /// <summary>
        /// A description appears in the top right corner of the wizard.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Description("Shows a description of this wizard page.")]
        [Category("Appearance")]
        public virtual string Description { get; set; }

        /// <summary>
        /// Gets or sets the optional info.
        /// </summary>
        /// <value>
        /// The optional info.
        /// </value>
        [Description("Optional Info")]
        [Category("Appearance")]
        public virtual string OptionalInfo { get; set; }

        /// <summary>
        /// A value 'true' is returned if all relevant elements are entered completely.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complete; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsComplete
        {
            // Use this for checking whether the next and finish button should be 
            // enabled or not
            get { return false; }
        }

        /// <summary>
        /// Handle the complete of the content changed
        /// </summary>
        public event OnCompleteChanged CompleteChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPage"/> class.
        /// </summary>
        public WizardPage()
        {
            // The parameterless constructor leaves the page name and both services null. EnterPage
            // then clears every Globals key starting with ".", since a null name concatenates as
            // empty.
            InitControl();
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPage"/> class.
        /// </summary>
        /// <param name="pageName">Name of the page.</param>
        /// <param name="resourceManagerService">The resource manager service.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public WizardPage(string pageName, ILanguageHelper resourceManagerService, IMessageBoxHelper messageBoxService)
        {
            // This runs before the fields are set, so the defaults below never overwrite the
            // arguments.
            InitControl();
            _PageName = pageName;
            _ResourceManagerService = resourceManagerService;
            _MessageService = messageBoxService;
            InitializeComponent();
        }

        private void InitControl()
        {
            this.Title = string.Empty;
            this.Description = string.Empty;
            this.IsFirstPageEntry = true;
            // Unlike Title and Description, this defaults to null rather than empty.
            this.OptionalInfo = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Init the page before entering the page
        /// </summary>
        protected internal virtual void InitPage()
        {
            // Calling this before EnterPage makes a re-entered page behave as on its first entry.
            this.IsFirstPageEntry = true;
        }

        /// <summary>
        /// Method called before user enter this
        /// </summary>
        protected internal virtual void EnterPage()
        {
            // Remove all keys with this prefix
            foreach (string key in Manager.Globals.Keys.Where(key => key.StartsWith(PageName + ".")).ToList())
                Manager.Globals.Remove(key);

            // Manager must be assigned before EnterPage runs. The key list above is copied with
            // ToList so removing entries does not change the collection while it is enumerated.
            // The flag stays true only until the first entry, and InitPage sets it back.
            this.IsFirstPageEntry = false;
        }

        /// <summary>
        /// Method called before user leaves this
        /// </summary>
        protected internal virtual void LeavePage()
        {
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Will be called when complete state changes.
        /// </summary>
        protected void OnCompleteChanged()
        {
            // The event is null when nothing has subscribed, so it is raised only when handlers
            // exist.
            if (CompleteChanged != null) { CompleteChanged(); }
        }

        #endregion

        #region WinForm Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal, and the base class is
            // always called.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            // WizardPage
            this.SuspendLayout();

            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Margin = new Padding(0);
            this.Name = "WizardPage";

            this.Size = new System.Drawing.Size(600, 318);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
