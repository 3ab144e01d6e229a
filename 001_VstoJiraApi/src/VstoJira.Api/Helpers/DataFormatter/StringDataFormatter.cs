/*
 * Plain text formatter that never yields null. A null value becomes an empty string, and blank or
 * whitespace-only text is stored as an empty string rather than null, unlike the requirement path
 * and sprint formatters.
 */
using System;
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
   public class StringDataFormatter : IDataFormatter
   {
      public string ConvertToString(object value)
      {
         if (value == null)
         {
            return String.Empty;
         }
         return value.ToString();
      }

      public object ExcelFormat => "@";

      public object ConvertFromString(string value)
      {
         if (!String.IsNullOrWhiteSpace(value))
         {
            return value;
         }

         return String.Empty;
      }

      public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.None;
      public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.None;
   }
}
