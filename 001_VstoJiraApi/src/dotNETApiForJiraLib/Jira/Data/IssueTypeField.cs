/*
 * Describes one field of an issue type as produced by IssueTypeFieldsAnalyser. Name and FieldId
 * start empty, and Required and HasDefaultValue start false.
 */
using System;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class IssueTypeField
    {
        internal IssueTypeField()
        {
            Name = String.Empty;
            FieldId = String.Empty;
            Required = false;
            HasDefaultValue = false;
        }

        public string Name { get; internal set; }
        public string FieldId { get; internal set; }
        public bool Required { get; internal set; }
        public bool HasDefaultValue { get; internal set; }
    }
}
