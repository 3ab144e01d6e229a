/*
 * Extracts a sprint's name from its comma-separated text, and passes non-blank text back
 * unchanged, turning blank text into null.
 */
using System;
using System.Linq;
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
   public class SprintFormatter : IDataFormatter
   {
      public string ConvertToString(object value)
      {
         if ( string.IsNullOrEmpty(value?.ToString()) )
         {
            return null;
         }

         // Takes the first comma-separated piece containing "name" and drops its first five
         // characters. For example, "id=3,name=Sprint 7,state=ACTIVE" gives "Sprint 7"; if no
         // piece matches, the result is null.
         return value.ToString().Split(',').Where(x => x.Contains("name")).Select(v => v).FirstOrDefault()?.Remove(0, 5);
      }

      public object ExcelFormat => "@";

      public object ConvertFromString(string value)
      {
         if ( !String.IsNullOrWhiteSpace(value) )
         {
            return value;
         }

         return null;
      }

      public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.None;
      public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.None;
   }
}
