/*
 * Compares locally held Jira issues with server copies field by field, and validates issue field
 * values before import. The comparison service matches each local issue to a server issue by key,
 * ignoring case, and reports either the fields that differ or, for unmatched or keyless issues,
 * every compared field. The validation service first checks that required fields exist, then
 * applies a check chosen by the field's Jira value type. Its helpers add messages to one shared
 * ValidationResult and only ever set its status to Error, so a single failure marks the whole
 * result as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.Extentions;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using VstoJira.Models;

namespace VstoJira.Api.Services
{
    public class JiraIssueFieldComparisonService : IJiraIssueFieldComparisonService
    {
        /// <summary>
        /// Provides information about field definitions (field name, key name).
        /// </summary>
        private readonly JiraIssueFieldDefinitions _FieldDefinitions;
        /// <summary>
        /// Provides information about field definitions (field name, key name).
        /// </summary>
        protected JiraIssueFieldDefinitions FieldDefinitions { get { return _FieldDefinitions; } }

        /// <exception cref="ArgumentNullException" />
        public JiraIssueFieldComparisonService(JiraIssueFieldDefinitions fieldDefinitions)
        {
            if (fieldDefinitions == null)
                throw new ArgumentNullException(nameof(fieldDefinitions));

            _FieldDefinitions = fieldDefinitions;
        }

        public List<JiraIssueFieldComparisonItem> CompareIssues(List<JiraIssue> myIssues, List<JiraIssue> theirIssues, List<string> fields)
        {
            List<JiraIssueFieldComparisonItem> oResult = new List<JiraIssueFieldComparisonItem>();

            // Only definitions whose FieldName is in fields are compared, matched
            // case-sensitively; names with no definition are ignored, and fields must not be null.
            List<JiraIssueFieldDefinition> oFieldDefinitionsToCompare = FieldDefinitions.Where(
                (definition) => fields.Contains(definition.FieldName)).ToList();

            foreach (JiraIssue oMyIssue in myIssues)
            {
                bool AddAsNewIssue = false;

                // An issue with a null key cannot be matched on the server, so it is reported as
                // new.
                if (oMyIssue.GetValue("key") == null)
                {
                    AddAsNewIssue = true;
                }
                else
                {
                    // Keys are cast to string and compared ignoring case, so "ab-1" matches
                    // "AB-1"; with duplicate server keys the first one wins, and a server issue
                    // with a null key never matches.
                    JiraIssue oExistingIssue = theirIssues.FirstOrDefault((issue) => string.Compare((string)issue.GetValue("key"), (string)oMyIssue.GetValue("key"), StringComparison.InvariantCultureIgnoreCase) == 0);

                    if (oExistingIssue != null)
                    {
                        // Example: with fields Summary and Priority, if only Priority differs, the
                        // item lists just the Priority definition; an unchanged issue adds no
                        // item.
                        var differences = oExistingIssue.GetDifferences(oMyIssue, oFieldDefinitionsToCompare).Select(d => d.FieldDefinition).ToList();
                        if (differences.Any())
                        {
                            oResult.Add(new JiraIssueFieldComparisonItem()
                            {
                                FieldDifference = differences,
                                NewIssue = oMyIssue,
                                IssueFromServer = oExistingIssue
                            });
                        }
                    }
                    else
                    {
                        // A key that is not found among the server issues is also treated as new.
                        AddAsNewIssue = true; 
                    }
                }

                if (AddAsNewIssue)
                {
                    // A new issue lists every compared definition, copied into its own list so
                    // that items do not share one.
                    oResult.Add(new JiraIssueFieldComparisonItem()
                    {
                        FieldDifference = oFieldDefinitionsToCompare.ToList(),
                        NewIssue = oMyIssue,
                        IssueFromServer = null
                    });
                } // if

            } // for

            return oResult;
        }
    }

    public class JiraIssueFieldValidationService : IJiraIssueFieldValidationService
    {
        private string GetProjectKey(VstoJira.Api.JiraModels.JiraIssue issue)
        {
            // Assumes "project" holds a dictionary with a "key" entry; any other shape throws. It
            // is used only to build error messages.
            return (string)((Dictionary<string, Object>)issue["project"])["key"];
        }

        private string GetIssueTypeName(VstoJira.Api.JiraModels.JiraIssue issue)
        {
            return (string)((Dictionary<string, Object>)issue["issuetype"])["name"];
        }

        /// <summary>
        /// Checked ignoring case, so an issue entry "key" satisfies "Key".
        /// </summary>
        protected readonly IList<string> RequiredFieldNames = 
                            new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string>() { "Key", "project", "issuetype" }) ;

        /// <summary>
        ///  Contains information about different fields, what keys to use 
        ///  when adressed for field values, and what targets the keys are used for.
        /// </summary>
        protected readonly JiraIssueFieldDefinitions FieldDefinitions = new JiraIssueFieldDefinitions();

        /// <summary>
        /// Whether the fields hold the level columns of a requirement path split up into levels.
        /// </summary>
        public bool ListOfFieldsHasSplitRequirementPath(List<string> fields)
        {
            // A null list yields false rather than throwing.
            return fields != null && fields.Any(CheckIfFieldIsPartOfSplitRequirementPath);
        }

        /// <summary>
        /// Whether the field is a level column ("Level1", "Level2", ...) of a split requirement path.
        /// </summary>
        public static bool CheckIfFieldIsPartOfSplitRequirementPath(string fieldName)
        {
            // "Level1" and "Level12" match; "level1" and a bare "Level" do not, because the
            // pattern is case-sensitive and needs at least one digit. A null name is tested as
            // empty, so it does not match.
            return System.Text.RegularExpressions.Regex.IsMatch(fieldName ?? string.Empty, @"^Level[0-9]+$");
        }

         
        /// <summary>
        /// Validate issue that is about to be imported.
        /// </summary>
        /// <param name="issue">The importable issue.</param>
        /// <param name="fieldName">The name of the field to validate.</param>
        /// <param name="metaField">The metafield belonging to the field of the issue.</param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="KeyNotFoundException" />
        public VstoJira.Api.Helpers.Validators.ValidationResult ValidateFieldValue(VstoJira.Api.JiraModels.JiraIssue issue, string fieldName, dotNETApiForJiraLib.Jira.Data.MetaField metaField)
        {
            // Starts as Ok; every later check can only downgrade it to Error.
            VstoJira.Api.Helpers.Validators.ValidationResult Result = new VstoJira.Api.Helpers.Validators.ValidationResult();
            Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Ok;

            if (issue == null)
                throw new ArgumentNullException(nameof(issue));

            if (string.IsNullOrWhiteSpace(fieldName))
                throw new ArgumentException(nameof(fieldName));


            // are all required fields of issue available?
            CheckRequiredIssueFields(issue, Result);

            // if there are not missing required fields, the field can be validated.
            if(Result.Status==VstoJira.Api.Helpers.Validators.Validationstatus.Ok)
            { 
                // Without meta information, only field names that have no local definition are
                // reported (matched case-sensitively); a defined field with no meta information
                // passes unchecked.
                if (metaField==null)

                { // check if the metafield definition belonging to the field exists.
                    var Field = FieldDefinitions.FirstOrDefault((f)=>f.FieldName==fieldName) ;
                    if(Field==null)
                    { 
                        Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Error;
                        // Project key and issue type are read again here, so an issue whose
                        // "project" or "issuetype" entry has an unexpected shape throws at this
                        // point.
                        Result.Messages.Add(string.Format("Meta information for field \"{0}\" does not exist (Project=\"{1}\"; Issue Type=\"{2}\").", fieldName, GetProjectKey(issue), GetIssueTypeName(issue)));
                    }
                    else
                    { // if the metafield is null for any other reason, stop extra analysis for this field.
                    }
                }
                else
                {
                    MetaFieldCaseTypes(issue, fieldName, metaField, Result);
                } 
            }   // if
            
            return (Result);
        }

        private static void MetaFieldCaseTypes(VstoJira.Api.JiraModels.JiraIssue issue, string fieldName, dotNETApiForJiraLib.Jira.Data.MetaField metaField, VstoJira.Api.Helpers.Validators.ValidationResult Result)
        {
            if (metaField != null)
            {
                bool validValue = false;


                // Issuetype, string, user and group values, and any type not listed, get no value
                // check.
                switch (metaField.Field.ValueTypeByJira)
                {
                    case "issuetype":
                        break;
                    case "string":
                        break;
                    case "user":
                        break;
                    case "group":
                        break;
                    case "date":
                        DatetimeValidationStatus(issue, fieldName, metaField, Result) ;
                        break;
                    case "datetime":
                        DatetimeValidationStatus(issue, fieldName, metaField, Result);
                        break;
                    case "number":
                        NumberValidationStatus(issue, fieldName, metaField, Result);
                        break;
                    case "option":
                        // An option value must be a string or null, or the cast throws; a null
                        // value fails unless some allowed value is itself null.
                        string value = (string)issue[metaField.Field.Id];
                        validValue = false;

                        validValue = IsValueAllowedInMetafield(metaField, value, validValue);

                        InvalidValueStatus(fieldName, validValue, Result, value);
                        break;
                }
            }
        }

        /// <summary>
        /// The query is evaluated in the loop, and each missing name adds its own message; an issue
        /// holding only "key" gets two errors, for "project" and "issuetype".
        /// </summary>
        private  void CheckRequiredIssueFields(VstoJira.Api.JiraModels.JiraIssue issue, VstoJira.Api.Helpers.Validators.ValidationResult Result)
        {
            // required fields must be contained in the issue.

            var MissingFields = (from requiredFieldName in RequiredFieldNames
                                where  !issue.Keys.Contains(requiredFieldName, StringComparer.InvariantCultureIgnoreCase)
                                select requiredFieldName);


            foreach (string fieldname in MissingFields)
            {
                Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Error;
                Result.Messages.Add(string.Format("Field \"{0}\" is required and does not exist.", fieldname));
            }

        }


        /// <summary>
        /// A null value passes; any non-null value must already be a DateTime, so a date held as
        /// text is rejected.
        /// </summary>
        private static void DatetimeValidationStatus(VstoJira.Api.JiraModels.JiraIssue issue, string fieldName, dotNETApiForJiraLib.Jira.Data.MetaField metaField, VstoJira.Api.Helpers.Validators.ValidationResult Result)
        {
            if (issue[metaField.Field.Id] != null)
            {
                if (!(issue[metaField.Field.Id] is DateTime))
                {
                    Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Error;
                    Result.Messages.Add(string.Format("Field \"{0}\" contains an invalid date-time value.", fieldName));
                }
            }
        }

        private static void NumberValidationStatus(VstoJira.Api.JiraModels.JiraIssue issue, string fieldName, dotNETApiForJiraLib.Jira.Data.MetaField metaField, VstoJira.Api.Helpers.Validators.ValidationResult Result)
        {
            if (issue[metaField.Field.Id] != null)
            {
                // Only boxed double or decimal values pass; an int such as 5 or a numeric string
                // is reported as invalid.
                if (!(issue[metaField.Field.Id] is double || issue[metaField.Field.Id] is decimal))
                {
                    Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Error;
                    Result.Messages.Add(string.Format("Field \"{0}\" contains an invalid number.", fieldName));
                }
            }
        }

        private static bool IsValueAllowedInMetafield(dotNETApiForJiraLib.Jira.Data.MetaField metaField, string value, bool validValue)
        {
            // Each allowed value must be a FieldComplexValue. Comparison ignores case, so "high"
            // matches "High", and the first match ends the search.
            foreach (Object allowedValue in metaField.AllowedValues)
            {
                if (string.Compare((string)((dotNETApiForJiraLib.Jira.Data.FieldComplexValue)allowedValue).Value, value, true) == 0)
                {
                    validValue = true;
                    break;
                }
            }

            // With no match, the incoming flag is returned unchanged, so its starting value
            // decides the result.
            return validValue;
        }

        private static void InvalidValueStatus(string fieldName, bool validValue, VstoJira.Api.Helpers.Validators.ValidationResult Result, string value)
        {
            // The message includes the rejected value so that the user can see which option was
            // refused.
            if (!validValue)
            {
                Result.Status = VstoJira.Api.Helpers.Validators.Validationstatus.Error;
                Result.Messages.Add(string.Format("Field \"{0}\" contains an invalid option value (value=\"{1}\").", fieldName, value));
            }
        }
    }

}
