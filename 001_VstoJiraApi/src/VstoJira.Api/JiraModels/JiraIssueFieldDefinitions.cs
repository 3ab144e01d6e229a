/*
 * Builds the fixed catalogue of standard issue fields as a list of definitions. The parameterless
 * constructor adds 31 entries in a set order: 28 named fields, then three test step fields made in
 * a loop. Each entry pairs a display name with a path into the issue, a field kind, a request flag
 * and its own new formatter instance. The bool constructor runs that one first and then, for cloud
 * servers, rewrites the two user fields to use account ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETApiForJiraLib;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Interface;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueFieldDefinitions : List<JiraIssueFieldDefinition>
    {
        /// <summary>
        /// Dotted paths such as "issuetype.name" follow the form JiraIssue.GetValue resolves: the
        /// first segment names an entry, and the rest reaches into it.
        /// </summary>
        public JiraIssueFieldDefinitions()
        {
            // FieldType and IncludeInRequest are set independently: Key is ReadOnly, yet
            // IncludeInRequest is true.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = true,
                FieldName = "Key",
                FieldPath = "key",
                DataFormatter = new StringDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Summary",
                FieldPath = "summary",
                DataFormatter = new StringDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Issue Type",
                FieldPath = "issuetype.name",
                DataFormatter = new StringDataFormatter(),
            });
            // Resolution reads the nested name but uses the list formatter around the named-object
            // formatter, the same pair as the version, priority and component fields.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Resolution",
                FieldPath = "resolution.name",
                DataFormatter = new ListDataFormatter(new NamedObjectDataFormatter()),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Fix Versions",
                FieldPath = "fixVersions",
                DataFormatter =  new ListDataFormatter(new NamedObjectDataFormatter()),
            });
            // Of the four date fields (Resolution Date, Created, Updated, Due Date), only Due Date
            // is editable; all use DateDataFormatter.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Resolution Date",
                FieldPath = "resolutiondate",
                DataFormatter = new DateDataFormatter(),
            });
            // Creator keeps its ".name" path even on cloud; the bool constructor rewrites only
            // Reporter and Assignee.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Creator",
                FieldPath = "creator.name",
                DataFormatter = new StringDataFormatter(),
            });
            // The cloud rewrite finds this entry by the exact path "reporter.name"; changing the
            // path here stops the rewrite from applying.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Reporter",
                FieldPath = "reporter.name",
                DataFormatter = new NamedObjectDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Created",
                FieldPath = "created",
                DataFormatter = new DateDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Updated",
                FieldPath = "updated",
                DataFormatter = new DateDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Description",
                FieldPath = "description",
                DataFormatter = new StringDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Priority",
                FieldPath = "priority.name",
                DataFormatter = new ListDataFormatter(new NamedObjectDataFormatter()),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Due Date",
                FieldPath = "duedate",
                DataFormatter = new DateDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Status",
                FieldPath = "status.name",
                DataFormatter = new StringDataFormatter(),
            });
            // Matched by the exact path "assignee.name" in the cloud constructor, like Reporter.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Assignee",
                FieldPath = "assignee.name",
                DataFormatter = new NamedObjectDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Project Name",
                FieldPath = "project.name",
                DataFormatter = new StringDataFormatter(),
            });
            // Same ReadOnly with IncludeInRequest pairing as Key.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = true,
                FieldName = "Project Key",
                FieldPath = "project.key",
                DataFormatter = new StringDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Environments",
                FieldPath = "environment",
                DataFormatter = new StringDataFormatter(),
            });
            // Labels are plain strings, so the list formatter wraps a string formatter rather than
            // the named-object one.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Labels",
                FieldPath = "labels",
                DataFormatter = new ListDataFormatter(new StringDataFormatter())
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Components",
                FieldPath = "components",
                DataFormatter = new ListDataFormatter(new NamedObjectDataFormatter()),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = true,
                FieldName = "Affects Versions",
                FieldPath = "versions",
                DataFormatter = new ListDataFormatter(new NamedObjectDataFormatter()),
            });
            // Its path "NewComment" differs from the read-only "Comments" entry below, which keeps
            // the two apart.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Editable,
                IncludeInRequest = false, // still not supported with Set rest operation. you must pass an array as value
                FieldName = "New Comment",
                FieldPath = "NewComment",
                DataFormatter = new StringDataFormatter(),
            });
            // Issue Links, Web Links and Confluence Links are the Traces kind, and none of them is
            // included in requests.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Traces,
                IncludeInRequest = false,
                FieldName = "Issue Links",
                FieldPath = "issuelinks",
                DataFormatter = new IssueLinkDataFormatter()
            });
            // This entry and the next share the RequirementPath kind and formatter and differ only
            // in FieldPath and FieldName, so code that tells them apart must use one of those.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.RequirementPath,
                IncludeInRequest = false,
                FieldName = "Requirement Path",
                FieldPath = "requirementPath",
                DataFormatter = new RequirementsPathDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.RequirementPath,
                IncludeInRequest = false,
                FieldName = "Requirement Path(split - up)",
                FieldPath = "requirementPathSplit",
                DataFormatter = new RequirementsPathDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Traces,
                IncludeInRequest = false,
                FieldName = "Web Links",
                FieldPath = "weblinks",
                DataFormatter = new WebLinkDataFormatter(),
            });
            // Confluence links reuse WebLinkDataFormatter; only the path and name set them apart
            // from web links.
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.Traces,
                IncludeInRequest = false,
                FieldName = "Confluence Links",
                FieldPath = "confluencelinks",
                DataFormatter = new WebLinkDataFormatter(),
            });
            this.Add(new JiraIssueFieldDefinition()
            {
                FieldType = FieldType.ReadOnly,
                IncludeInRequest = false,
                FieldName = "Comments",
                FieldPath = "Comments",
                DataFormatter = new StringDataFormatter(),
            });
            // Builds three entries; spaces stay in the name but are removed from the path:
            // "Expected Result" gives the name "Test Step Expected Result" and the path
            // "TestStepExpectedResult".
            foreach (var testStepField in new[] { "Name", "Description", "Expected Result" })
            {
                this.Add(new JiraIssueFieldDefinition()
                {
                    FieldType = FieldType.TestStepField,
                    IncludeInRequest = false,
                    FieldName = "Test Step " + testStepField,
                    FieldPath = "TestStep" + testStepField.Replace(" ", string.Empty),
                    DataFormatter = new StringDataFormatter(),
                });
            }
        }

        /// <summary>
        /// The definitions for the connection's kind of server: Jira Cloud names users by their account id.
        /// </summary>
        public JiraIssueFieldDefinitions(bool isCloud) : this()
        {
            // Chaining to this() fills the list first, so the rewrite below sees all 31 entries;
            // with false, the list equals the parameterless one.
            if (isCloud)
            {
                // Only properties of the matched items change, not the list itself, so enumerating
                // the lazy Where filter stays valid.
                foreach (var userField in this.Where(o => o.FieldPath == "assignee.name" || o.FieldPath == "reporter.name"))
                {
                    // For example, "assignee.name" becomes "assignee.accountId"; each path holds
                    // ".name" once, so one replacement happens.
                    userField.FieldPath = userField.FieldPath.Replace(".name", ".accountId");
                    // Replaces the named-object formatter set by the parameterless constructor for
                    // both user fields.
                    userField.DataFormatter = new AssigneeDataFormatter();
                }
            }
        }
    }
}
