/*
 * Dialog shown after issues are posted to Jira. On load it reads ExportResult, builds the counts
 * of created, updated and failed issues plus one list row per result on a background task, waits
 * for that task, then fills the message box, result list and summary and translates the captions.
 * When shown, it displays the run's duration. The caller sets ExportResult, and calls
 * ShowIssueLinkWarning if needed, before showing the form, then reads IsUpdateDataChecked
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Screens
{

    public class JiraPosterResultForm : Form
    {
        readonly ILanguageHelper _languageHelper;
        IConfigurationHelper _ConfigurationService;

        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        private RichTextBox rtbMessage;
        private ListView lstResults;
        private ColumnHeader IssueKey;
        private ColumnHeader Status;
        private ColumnHeader Message;
        private TableLayoutPanel tableLayoutPanel1;
        private RichTextBox rtbSummary;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btnCopyToClipboard;
        private Label lblElapsedTime;
        private Button btnClose;
        private CheckBox cbxUpdateExcelData;

        protected IConfigurationHelper ConfigurationService
        {
            get { return _ConfigurationService; }
        }

        /// <summary>
        /// Must be assigned before the form loads: Load, PopulateListBox and OnShown all read it
        /// without a null check.
        /// </summary>
        public JiraIOResult<JiraProjectExportResult> ExportResult { get; set; }

        public JiraPosterResultForm(ILanguageHelper languageHelper, IConfigurationHelper configurationService) :
            base()
        {
            InitializeComponent();
            if (languageHelper == null) { throw new ArgumentNullException("languageHelper"); }
            if (configurationService == null) { throw new ArgumentNullException("configurationService"); }
            _languageHelper = languageHelper;
            _ConfigurationService = configurationService;
            // Escape now triggers Close, whose handler sets DialogResult to Cancel.
            this.CancelButton = this.btnClose;
        }

        void PopulateListBox(PostSummary summary)
        {
            // The warning appears only if ShowIssueLinkWarning was called before Load, since this
            // runs once during Load.
            rtbMessage.Text = _issueLinkWarning ? summary.Message + "\n" + IssueLinkWarning : summary.Message;
            lstResults.Items.Clear();
            // Widens the Status column by twice the length of the overall status name minus 5,
            // e.g. a nine-letter name adds 13 pixels to the designer's 90.
            Status.Width += ExportResult.Status.ToString().Length * 2 - 5;
            foreach (var item in summary.Items)
            {
                lstResults.Items.Add(item);
            }
        }

        private void JiraPosterResultForm_Load(object sender, EventArgs e)
        {
            // Only plain ListViewItem objects are made here; they are attached to the list later,
            // in PopulateListBox.
            var ServiceResultTask = System.Threading.Tasks.Task.Factory.StartNew<PostSummary>
            (() =>
                {
                    var jiraProjectExportResult = ExportResult.Data;
                    int created = jiraProjectExportResult.CreatedIssues.Count(x => x.Status == JiraIOStatus.Completed);
                    int errors = jiraProjectExportResult.IOResults.Count(x => x.Status == JiraIOStatus.Error);
                    // Completed creations are subtracted from all completed results, e.g. 5
                    // completed results with 2 completed creations count as 3 updated.
                    int updated = jiraProjectExportResult.IOResults.Count(x => x.Status == JiraIOStatus.Completed) - created;

                    var listItems = new List<ListViewItem>();
                    foreach (var item in ExportResult.Data.IOResults)
                    {
                        // Rows without an issue key are labelled from the stored sheet row, e.g.
                        // "Row 12 (New)" in translated words; with no row either, the cell stays
                        // empty.
                        string summaryJiraKey = item.Data.GetValue("key")?.ToString();
                        if (string.IsNullOrWhiteSpace(summaryJiraKey))
                        {
                            var xlsRow = item.Data.GetValue("__xls__row__");
                            const string rowTxt = "Row";//text that is mentioning an entry as Excel row
                            var rowTranslated = _languageHelper.GetString(rowTxt);
                            const string newTxt = "New";//text that is mentioning a Jira Issue being created
                            var newTranslated = _languageHelper.GetString(newTxt);
                            summaryJiraKey = xlsRow == null ? string.Empty : $"{rowTranslated} {xlsRow} ({newTranslated})";
                        }
                        // Sub-item order must match the columns: key, status, message.
                        // CopyResultsToClipBoard and TranslateControls index by that order.
                        var listViewItem = new ListViewItem(new string[] { summaryJiraKey, item.Status.ToString(), item.Message });
                        listItems.Add(listViewItem);
                    }
                    var p = new PostSummary()
                    {
                        Message = ExportResult.Message,
                        Created = created,
                        Updated = updated,
                        Failed = errors,
                        Items = listItems
                    };
                    return p;
                }
            );
            // Result is read only after this wait returns, so both populate calls get the finished
            // summary.
            UIWaitForTask.WaitWithUIPolling(ServiceResultTask);
            PopulateListBox(ServiceResultTask.Result);
            PopulateSummary(ServiceResultTask.Result);
            TranslateControls();
        }

        public bool IsUpdateDataChecked()
        {
            // The box starts checked, so this is true unless the user clears it or DisableUpdate
            // runs.
            return cbxUpdateExcelData.Checked;
        }

        /// <summary>The results cannot be written back to the sheet: the "update data" box is cleared and locked.</summary>
        public void DisableUpdate()
        {
            cbxUpdateExcelData.Checked = false;
            cbxUpdateExcelData.Enabled = false;
        }

        /// <summary>Tells that issue links changed, so that the rows of the linked issues change as well.</summary>
        public void ShowIssueLinkWarning()
        {
            _issueLinkWarning = true;
        }

        /// <summary>
        /// Read once, in PopulateListBox during Load.
        /// </summary>
        private bool _issueLinkWarning;
        private const string IssueLinkWarning = "Issue links were added or removed: the rows of the linked issues show the change as well.";

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (ExportResult.Duration != TimeSpan.Zero)
            {
                // Two digits per part, e.g. 1 h 5 min 9 s shows as 01:05:09; a zero duration
                // blanks the designer's placeholder text.
                lblElapsedTime.Text = $"{ExportResult.Duration.Hours:d2}:{ExportResult.Duration.Minutes:d2}:{ExportResult.Duration.Seconds:d2}";
            }
            else
            {
                lblElapsedTime.Text = string.Empty;
            }
        }

        private void PopulateSummary(PostSummary data)
        {
            var sb = new StringBuilder();
            // Labels come from translation keys; the counts come from the summary built in Load.
            sb.AppendLine($"{_languageHelper.GetString("Summary_Updated")}: {data.Updated}");
            sb.AppendLine($"{_languageHelper.GetString("Summary_Created")}: {data.Created}");
            sb.AppendLine($"{_languageHelper.GetString("Summary_Failed")}: {data.Failed}");
            rtbSummary.Text = sb.ToString();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it is shown modally.
            DialogResult = DialogResult.Cancel;
        }

        private void TranslateControls()
        {
            this.Text = _languageHelper.GetString("Results");
            btnClose.Text = _languageHelper.GetString("Close");
            // Indexes 0 to 2 follow the AddRange order in InitializeComponent: key, status,
            // message.
            lstResults.Columns[0].Text = _languageHelper.GetString("Issue_Key"); ;
            lstResults.Columns[1].Text = _languageHelper.GetString("Status");
            lstResults.Columns[2].Text = _languageHelper.GetString("Message");
        }
        /// <summary>
        /// Builds tab-separated text for pasting into a sheet. The first line holds the current,
        /// translated headers, followed by one line per list row. Every cell is followed by a tab,
        /// and every line ends with a newline.
        /// </summary>
        private StringBuilder CopyResultsToClipBoard()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lstResults.Columns.Count; i++)
            {
                sb.Append(lstResults.Columns[i].Text);
                sb.Append("\t");
            }
            sb.Append("\n");
            for (int row = 0; row < lstResults.Items.Count; row++)
            {
                for (int i = 0; i < lstResults.Columns.Count; i++)
                {
                    sb.Append(lstResults.Items[row].SubItems[i].Text);
                    sb.Append("\t");
                }
                sb.Append("\n");
            }
            return sb;
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(Convert.ToString(CopyResultsToClipBoard()));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The split container holds the message above the result list; the rows below it hold the
        /// summary, the update checkbox, and the time label with the Copy and Close buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.rtbMessage = new RichTextBox();
            this.lstResults = new ListView();
            this.IssueKey = new ColumnHeader();
            this.Status = new ColumnHeader();
            this.Message = new ColumnHeader();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.btnCopyToClipboard = new Button();
            this.lblElapsedTime = new Label();
            this.btnClose = new Button();
            this.rtbSummary = new RichTextBox();
            this.cbxUpdateExcelData = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.Location = new System.Drawing.Point(2, 2);
            this.splitContainer1.Margin = new Padding(2);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.rtbMessage);
            this.splitContainer1.Panel2.Controls.Add(this.lstResults);
            this.splitContainer1.Size = new System.Drawing.Size(406, 278);
            this.splitContainer1.SplitterDistance = 52;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 7;
            // 
            // rtbMessage
            // 
            this.rtbMessage.Dock = DockStyle.Fill;
            this.rtbMessage.Location = new System.Drawing.Point(0, 0);
            this.rtbMessage.Margin = new Padding(2);
            this.rtbMessage.Name = "rtbMessage";
            this.rtbMessage.ReadOnly = true;
            this.rtbMessage.Size = new System.Drawing.Size(406, 52);
            this.rtbMessage.TabIndex = 7;
            this.rtbMessage.Text = "";
            // 
            // lstResults
            // 
            this.lstResults.Columns.AddRange(new ColumnHeader[] {
            this.IssueKey,
            this.Status,
            this.Message});
            this.lstResults.Dock = DockStyle.Fill;
            this.lstResults.FullRowSelect = true;
            this.lstResults.GridLines = true;
            this.lstResults.HideSelection = false;
            this.lstResults.Location = new System.Drawing.Point(0, 0);
            this.lstResults.Margin = new Padding(2);
            this.lstResults.MultiSelect = false;
            this.lstResults.Name = "lstResults";
            this.lstResults.Size = new System.Drawing.Size(406, 223);
            this.lstResults.TabIndex = 6;
            this.lstResults.UseCompatibleStateImageBehavior = false;
            this.lstResults.View = View.Details;
            // 
            // IssueKey
            // 
            this.IssueKey.Text = "Issue key";
            this.IssueKey.Width = 90;
            // 
            // Status
            // 
            this.Status.Text = "Status";
            this.Status.Width = 90;
            // 
            // Message
            // 
            this.Message.Text = "Message";
            this.Message.Width = 370;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rtbSummary, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbxUpdateExcelData, 0, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(8, 8);
            this.tableLayoutPanel1.Margin = new Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 39F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(410, 406);
            this.tableLayoutPanel1.TabIndex = 8;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            this.tableLayoutPanel2.Controls.Add(this.btnCopyToClipboard, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblElapsedTime, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnClose, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Right;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 369);
            this.tableLayoutPanel2.Margin = new Padding(2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(405, 35);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.Location = new System.Drawing.Point(240, 3);
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new System.Drawing.Size(78, 29);
            this.btnCopyToClipboard.TabIndex = 9;
            this.btnCopyToClipboard.Text = "Copy";
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new EventHandler(this.btnCopyToClipboard_Click);
            // 
            // lblElapsedTime
            // 
            this.lblElapsedTime.Dock = DockStyle.Fill;
            this.lblElapsedTime.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.lblElapsedTime.Location = new System.Drawing.Point(3, 0);
            this.lblElapsedTime.Name = "lblElapsedTime";
            this.lblElapsedTime.Size = new System.Drawing.Size(231, 35);
            this.lblElapsedTime.TabIndex = 8;
            this.lblElapsedTime.Text = "<Elapsed Time>";
            this.lblElapsedTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(324, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(77, 29);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnCancel_Click);
            // 
            // rtbSummary
            // 
            this.rtbSummary.BackColor = System.Drawing.SystemColors.Control;
            this.rtbSummary.Dock = DockStyle.Fill;
            this.rtbSummary.Location = new System.Drawing.Point(2, 284);
            this.rtbSummary.Margin = new Padding(2);
            this.rtbSummary.Name = "rtbSummary";
            this.rtbSummary.Size = new System.Drawing.Size(406, 48);
            this.rtbSummary.TabIndex = 8;
            this.rtbSummary.Text = "";
            // 
            // cbxUpdateExcelData
            // 
            this.cbxUpdateExcelData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.cbxUpdateExcelData.AutoSize = true;
            this.cbxUpdateExcelData.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxUpdateExcelData.Checked = true;
            this.cbxUpdateExcelData.CheckState = CheckState.Checked;
            this.cbxUpdateExcelData.Location = new System.Drawing.Point(82, 337);
            this.cbxUpdateExcelData.Name = "cbxUpdateExcelData";
            this.cbxUpdateExcelData.Padding = new Padding(3, 10, 3, 0);
            this.cbxUpdateExcelData.Size = new System.Drawing.Size(325, 27);
            this.cbxUpdateExcelData.TabIndex = 9;
            this.cbxUpdateExcelData.Text = "Update Excel data with latest Jira details, highlight differences.";
            this.cbxUpdateExcelData.UseVisualStyleBackColor = true;
            // 
            // JiraPosterResultForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 422);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Margin = new Padding(2);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(401, 329);
            this.Name = "JiraPosterResultForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Results";
            this.Load += new EventHandler(this.JiraPosterResultForm_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Carries counts and prepared list rows from the background task back to the UI thread.
        /// </summary>
        private class PostSummary
        {
            public int Created { get; set; }
            public int Updated { get; set; }
            public int Failed { get; set; }
            public string Message { get; set; }
            public IList<ListViewItem> Items { get; set; }
        }
    }
}
