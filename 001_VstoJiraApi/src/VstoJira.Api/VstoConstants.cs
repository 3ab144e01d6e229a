using System;
using System.Collections.Generic;
using System.IO;

namespace VstoJira.Api
{
    /// <summary>Names and field paths the add-in treats specially.</summary>
    public static class VstoConstants
    {
        /// <summary>The user's data folder of the add-in (a log4net configuration placed here wins over the installed one).</summary>
        public static readonly string AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VstoJira");

        public const string key = "key";
        public const string projectKey = "project.key";
        public const string issueTypeName = "issuetype.name";

        /// <summary>Columns every sheet needs, by name and by field path.</summary>
        public static readonly IList<string> requiredExcelFieldsNames = new[] { "Key", "Project Key", "Issue Type", "Summary" };
        public static readonly IList<string> requiredExcelFieldsKeys = new[] { key, projectKey, issueTypeName, "summary" };

        /// <summary>Field paths an issue is created with whatever the create screen says.</summary>
        public static readonly IList<string> fundamentalExcelFieldPaths = new[] { projectKey, issueTypeName, "summary" };
        /// <summary>Required fields of the create meta data that the add-in fills itself (from the fundamental paths).</summary>
        public static readonly IList<string> internallyHandledRequiredExcelFieldPaths = new[] { "project", "issuetype" };

        // groups of the field list of the load wizard
        public static readonly IList<string> requirementsFieldsNames = new[] { "Requirement Path", "Requirement Path(split - up)" };
        public static readonly IList<string> issuelinksFieldsNames = new[] { "Issue Links", "Web Links", "Confluence Links" };
        public static readonly IList<string> jiraSoftwareFieldsNames = new[] { "Sprint", "Epic Link", "Epic Name", "Story Points", "Rank" };
        public static readonly IList<string> jiraIssueFieldsNames = new[]
        {
            "Key", "Summary", "Issue Type", "Resolution", "Fix Versions", "Resolution Date", "Creator", "Reporter", "Created", "Updated",
            "Description", "Priority", "Due Date", "Status", "Assignee", "Project Name", "Project Key", "Environments", "Labels",
            "Components", "Affects Versions", "New Comment"
        };
        public static readonly IList<string> timeAccountingFieldsNames = new[] { "Original Estimate", "Remaining Estimate", "Time Spent" };
    }
}
