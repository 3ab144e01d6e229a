/*
 * Answers which kinds of fields a field-name list includes by matching the names against
 * JiraIssueFieldDefinition entries by FieldType or FieldPath. A null list always yields false.
 * ContainsNewComment also reads the comment text from the export configuration's issue, and
 * ExcludeTracesAndRequirementPath filters out those two field types.
 */
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using VstoJira.Api.JiraRestServices.MethodParameterModels;

namespace VstoJira.Api.Extentions
{
   public static class JiraIssueFieldDefinitionsExtensions
   {
      public static bool ContainsRequirementPath(this List<JiraIssueFieldDefinition> definitions, List<string> fields)
      {
         var finallyIsContained = false;

         if ( fields != null )
         {
            // True only when some RequirementPath definition's FieldName appears in fields; the
            // check below then holds for the definition found.
            var reletedDefinition = definitions.FirstOrDefault(o => o.FieldType == FieldType.RequirementPath && fields.Contains(o.FieldName));

            if (reletedDefinition != null)
            {
               finallyIsContained = fields.Contains(reletedDefinition.FieldName);
            }
         }

         return finallyIsContained;
      }

      public static bool ContainsNewComment(this List<string> definitions, RequirementPathToExportConfigurationDefinitions pathToExportConfiguration, out string comment)
      {
         // Matches the display name "New Comment", while the text is read from the issue entry
         // "NewComment".
         var containsNewComment = definitions.Contains("New Comment") ? 1 : 0;

         if ( containsNewComment !=0 )
         {
            // Precondition: when "New Comment" is listed, the issue must hold a NewComment entry
            // for ToString to have a value.
            comment = pathToExportConfiguration.Issue.GetValue("NewComment").ToString();
            return containsNewComment != 0;
         }
         else
         {
            comment = string.Empty;
            return containsNewComment != 0;
         }
      }

      public static bool ContainsTestSteps(this List<JiraIssueFieldDefinition> definitions, List<string> fields)
      {
         return fields != null && definitions.Any(o => o.FieldType == FieldType.TestStepField && fields.Contains(o.FieldName));
      }

      public static bool ContainsWebLinks(this List<JiraIssueFieldDefinition> definitions, List<string> fields)
      {
         return ContainsFieldPath(definitions, fields, "weblinks");
      }

      public static bool ContainsConfluenceLinks(this List<JiraIssueFieldDefinition> definitions, List<string> fields)
      {
         return ContainsFieldPath(definitions, fields, "confluencelinks");
      }

      private static bool ContainsFieldPath(List<JiraIssueFieldDefinition> definitions, List<string> fields, string fieldPath)
      {
         // FieldPath must match exactly, for example "weblinks", and that definition's FieldName
         // must be listed.
         return fields != null && definitions.Any(o => o.FieldPath == fieldPath && fields.Contains(o.FieldName));
      }

      public static List<JiraIssueFieldDefinition> ExcludeTracesAndRequirementPath(this List<JiraIssueFieldDefinition> definitions)
      {
         // Returns a new list and leaves the input unchanged.
         return definitions.Where(o => o.FieldType != FieldType.Traces && o.FieldType != FieldType.RequirementPath).ToList();
      }

      public static bool ContainsTraces(this List<JiraIssueFieldDefinition> definitions, List<string> fields)
      {
         var finallyIsContained = false;
         if ( fields != null )
         {
            // Only the first Traces definition is considered, whatever fields holds, unlike
            // ContainsRequirementPath, which filters by name first.
            var reletedDefinition = definitions.FirstOrDefault(o => o.FieldType == FieldType.Traces);

            if ( reletedDefinition != null )
            {
               finallyIsContained = fields.Contains(reletedDefinition.FieldName);
            }
         }

         return finallyIsContained;
      }
   }
}
