/*
 * Compares issue (local values) with compareIssue (API values) field by field and lists the fields
 * whose values differ. GetDifferences reads both values through each definition's FieldPath and
 * normalizes them: sprint text is reduced, decimals become doubles and arrays become
 * newline-joined text. It then picks a comparison. Issue type and Development fields are flattened
 * specially. Values of unlike types are reduced to strings. Comparable values are checked as
 * dates, numbers, line lists or trimmed text, and the rest by reference or JSON. IsDifferent and
 * GetUniqueProjectKeys build on the same path-based GetValue.
 */
using System;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Models;

namespace VstoJira.Api.Extentions
{
   using System.Collections.Generic;
   using System.Collections;
   using System.Globalization;
   using System.Linq;
   using System.Text;

   public static class JiraIssueExtentions
   {
      /// <summary>
      /// Returns one JiraIssueFieldDifferenceItem per definition whose values differ, holding both
      /// normalized values. Definitions are visited in list order, and the full list is built
      /// eagerly.
      /// </summary>
      public static IEnumerable<JiraIssueFieldDifferenceItem> GetDifferences(this JiraIssue issue, JiraIssue compareIssue, List<JiraIssueFieldDefinition> definitions)
      {
         var differences = new List<JiraIssueFieldDifferenceItem>();
         foreach ( var definition in definitions )
         {
            var jiraFieldName = definition.FieldPath;
            var valueFromLocal = issue.GetValue(jiraFieldName);
            var valueFromApi = compareIssue.GetValue(jiraFieldName);

            // Sprint values still in raw serialized form are reduced to the sprint name first, so
            // a raw value can match an already formatted name.
            ParseSprintValue(definition, ref valueFromLocal, ref valueFromApi);

            IComparable compare;
            bool isObjectEqual;

            // Taken before ParseObjectValue, so a decimal local value stays a decimal here while
            // valueFromLocal becomes a double. Arrays are not IComparable and leave this null.
            compare = valueFromLocal as IComparable;

            ParseObjectValue(ref valueFromLocal, ref valueFromApi);
            object cmpValue;
            GetCompareValue(out cmpValue, valueFromLocal, valueFromApi, ref compare);


            // An API issue with no entries makes every field count as different, even when both
            // values are null.
            if ( compareIssue.Count == 0 )
            {
               isObjectEqual = false;
            }
            else if ( valueFromLocal == null && valueFromApi == null )
            {
               isObjectEqual = true;
            }
            else if ( jiraFieldName.Contains("issuetype") )
            {
               // Issue type values are flattened. An enumerable joins its elements' text with no
               // separator, and a string joins its characters back into itself. A single value is
               // used alone, with null joining as empty. The two results must match exactly.
               isObjectEqual = string.Join("", ((valueFromLocal as IEnumerable) ?? new[] { valueFromLocal }).Cast<object>()) == string.Join("", ((valueFromApi as IEnumerable) ?? new[] { valueFromApi }).Cast<object>());
            }
            else if ( definition.FieldName == "Development" )
            {
               // Development values are compared through their cleaned-up segments, using the
               // compare/cmpValue pair so both sides are covered whichever way GetCompareValue
               // ordered them.
               var resultDevelopmentLocal = ParseDevelopmentFieldValue(cmpValue);
               var resultDevelopmentApi = ParseDevelopmentFieldValue(compare);
               isObjectEqual = string.Join("", resultDevelopmentLocal) == string.Join("", resultDevelopmentApi);
            }
            else
            {
                isObjectEqual = CheckDataTypeValues(valueFromLocal, valueFromApi, jiraFieldName, compare, cmpValue);
            }

            if (!isObjectEqual)
            {
               differences.Add(new JiraIssueFieldDifferenceItem(issue, definition, valueFromLocal, valueFromApi));
            }
         }

         return differences;
      }

      /// <summary>
      /// Chooses the comparison for all other fields. Non-null values of unlike types go through
      /// string reduction, and a comparable value goes through CompareValuesAreEqual. Anything else
      /// is equal only by reference or by identical Newtonsoft JSON text.
      /// </summary>
      private static bool CheckDataTypeValues(object oOriginalFieldValue, object oCompareFieldValue, string jiraFieldName, IComparable compare, object cmpValue)
      {
          if ( oOriginalFieldValue != null && oCompareFieldValue != null && oOriginalFieldValue.GetType() != oCompareFieldValue.GetType() )
          {
              return CheckDifferentValuesDataType(oOriginalFieldValue, oCompareFieldValue, jiraFieldName);
          }

          if ( compare != null )
          {
              return CompareValuesAreEqual(compare, cmpValue);
          }

          // Example: two distinct dictionaries with the same entries in the same order serialize
          // to the same JSON and count as equal.
          return oOriginalFieldValue == oCompareFieldValue || Newtonsoft.Json.JsonConvert.SerializeObject(oOriginalFieldValue) == Newtonsoft.Json.JsonConvert.SerializeObject(oCompareFieldValue);
      }

      /// <summary>
      /// Checks in order of precedence: dates, then numbers, then line lists, then trimmed,
      /// case-sensitive text.
      /// </summary>
      private static bool CompareValuesAreEqual(IComparable compare, object cmpValue)
      {
          double compareDouble;

          if ( cmpValue is DateTime )
          {
              // Both sides are re-parsed from their current-culture text, so compare must hold
              // date text. The default DateTime text has no fractions of a second, so values
              // differing only below a second compare equal.
              var cmpValueTimeDb = DateTime.Parse(cmpValue.ToString(), CultureInfo.CurrentCulture);

              return DateTime.Parse(compare.ToString(), CultureInfo.CurrentCulture) == cmpValueTimeDb;
          }

          // Both texts must parse as doubles; the same out variable is reused because only success
          // matters. Example: "5" and "5.00" end up equal numerically.
          if ( cmpValue != null && compare != null && Double.TryParse(cmpValue.ToString(), out compareDouble) && Double.TryParse(compare.ToString(), out compareDouble) )
          {
              return CompareObjectArrayAndDouble(compare, cmpValue);
          }

          // Multi-line text that is not numeric is compared as lists of lines.
          if ( Convert.ToString(compare).Contains("\n") || Convert.ToString(cmpValue).Contains("\n") )
          {
              return CompareObjectArray(compare, cmpValue);
          }

          // Example: " Open " and "Open" match, but "open" and "Open" do not.
          return Convert.ToString(compare).Trim().Equals(Convert.ToString(cmpValue).Trim());
      }

      /// <summary>
      /// Text such as "5\n" parses as a double because trailing whitespace is allowed, yet it holds
      /// a line break. Such text goes to the line comparison; otherwise both values are compared as
      /// doubles.
      /// </summary>
      private static bool CompareObjectArrayAndDouble(IComparable compare, object cmpValue)
      {
          if ( String.IsNullOrEmpty(cmpValue.ToString()) || String.IsNullOrEmpty(compare.ToString()) )
          {
              return false;
          }

          return Convert.ToString(compare).Contains("\n") || Convert.ToString(cmpValue).Contains("\n") ? CompareObjectArray(compare, cmpValue) : Convert.ToDouble(compare).CompareTo(Convert.ToDouble(cmpValue)) == 0;
      }

      /// <summary>
      /// Example: local null and API "abc" give cmpValue null and compare "abc". A comparable local
      /// "x" stays compare, with the API value as cmpValue.
      /// </summary>
      private static void GetCompareValue(out object cmpValue, object oOriginalFieldValue, object oCompareFieldValue, ref IComparable compare)
      {
         if ( compare == null )
         {
            cmpValue = oOriginalFieldValue;
            compare = oCompareFieldValue as IComparable;
         }
         else
         {
            cmpValue = oCompareFieldValue;
         }
      }

      /// <summary>
      /// Normalizes both values in place. Decimals become doubles, and arrays become their
      /// elements' text joined by line breaks, with null elements as empty lines; for example,
      /// int[] {1, 2} becomes "1\n2".
      /// </summary>
      private static void ParseObjectValue(ref object oOriginalFieldValue, ref object oCompareFieldValue)
      {
         if ( oOriginalFieldValue != null )
         {
            if ( oOriginalFieldValue is decimal )
               oOriginalFieldValue = Convert.ToDouble(oOriginalFieldValue);
            else if ( oOriginalFieldValue.GetType().IsArray )
            {
               var array = ((IEnumerable)oOriginalFieldValue).Cast<object>()
                  .Select(x => x?.ToString())
                  .ToArray();

               oOriginalFieldValue = string.Join("\n", array);
            }
         }

         if ( oCompareFieldValue != null )
         {
            if ( oCompareFieldValue is decimal )
            {
               oCompareFieldValue = Convert.ToDouble(oCompareFieldValue);
               return;
            }

            if ( oCompareFieldValue.GetType().IsArray )
            {
               var array = ((IEnumerable)oCompareFieldValue).Cast<object>()
                  .Select(x => x?.ToString())
                  .ToArray();

               oCompareFieldValue = string.Join("\n", array);
            }
         }
      }

      /// <summary>
      /// Applies only to fields formatted by SprintFormatter, and only to values whose text
      /// contains the sprint class marker. Other values pass unchanged.
      /// </summary>
      private static void ParseSprintValue(JiraIssueFieldDefinition oFieldDefinition, ref object oOriginalFieldValue, ref object oCompareFieldValue)
      {
         if ( oFieldDefinition.DataFormatter is SprintFormatter )
         {
            if ( oOriginalFieldValue != null && oOriginalFieldValue.ToString().Contains("com.atlassian.greenhopper.service.sprint.Sprint") )
               oOriginalFieldValue = oFieldDefinition.DataFormatter.ConvertToString(oOriginalFieldValue);
            if ( oCompareFieldValue != null && oCompareFieldValue.ToString().Contains("com.atlassian.greenhopper.service.sprint.Sprint") )
               oCompareFieldValue = oFieldDefinition.DataFormatter.ConvertToString(oCompareFieldValue);
         }
      }

      /// <summary>
      /// Splits both trimmed texts into non-empty lines, requires equal counts, then compares line
      /// by line. Example: "1\n2.0" and "1.0\n2" are equal, while "a\nb" and "a" differ on count.
      /// </summary>
      private static bool CompareObjectArray(object object1, object object2)
      {
          var isObjectEqual = true;
          var dataCompare = StringToArrayConverter(object1.ToString().Trim());
          var dataCmpValue = StringToArrayConverter(object2.ToString().Trim());

          if ( dataCmpValue.Length == dataCompare.Length )
          {
              isObjectEqual = CheckIfArrayIsDouble(dataCompare, dataCmpValue, isObjectEqual);
          }
          else
          {
              isObjectEqual = false;
          }

          return isObjectEqual;
      }

      /// <summary>
      /// isObjectEqual comes in as true and turns false at the first differing pair. Pairs are
      /// compared numerically when both lines parse as doubles, otherwise by exact ordinal text.
      /// </summary>
      private static bool CheckIfArrayIsDouble(string[] dataCompare, string[] dataCmpValue, bool isObjectEqual)
      {
          for ( var i = 0; i < dataCompare.Length; i++ )
          {
              double compareTimeDb;

              if ( Double.TryParse(dataCmpValue[i], out compareTimeDb) && Double.TryParse(dataCompare[i], out compareTimeDb) )
              {
                  if ( Convert.ToDouble(dataCompare[i]).CompareTo(Convert.ToDouble(dataCmpValue[i])) != 0 )
                  {
                      isObjectEqual = false;
                      break;
                  }
              }
              else if ( dataCompare[i] != dataCmpValue[i] )
              {
                  isObjectEqual = false;
                  break;
              }
          }
          return isObjectEqual;
      }

      /// <summary>
      /// Splits on "\r\n" when the text holds both \r and \n, otherwise on "\n". Empty lines are
      /// dropped, so blank lines never change the count.
      /// </summary>
      private static string[] StringToArrayConverter(string data)
      {
          string[] seperator = { "\n" };
          if ( data.Contains("\n") && data.Contains("\r") )
          {
              seperator[0] = "\r\n";
          }
          return data.Split(seperator, StringSplitOptions.None).Where(x => !string.IsNullOrEmpty(x)).ToArray();
      }

      /// <summary>
      /// Splits the text at '@', then each piece at '['. A piece without '[' is kept trimmed;
      /// otherwise its part before the first '[' is dropped and the rest is trimmed and
      /// concatenated. Example: "x [a] @ y" yields "a]" and "y". The query is deferred and runs
      /// when the result is joined.
      /// </summary>
      private static IEnumerable<string> ParseDevelopmentFieldValue(object obj)
      {
          var result =
              from ss in Convert.ToString(obj).Split('@')
              select ss.Split('[') into x
              let resultLengh = x.Length == 1
                  ? x.Select(item => item.Trim()).ToList()
                  : x.Select(item => item.Trim()).Skip(1).ToList()
              select string.Join("", resultLengh);

          return result;
      }

      /// <summary>
      /// Reduces two values of different types to strings and compares them ignoring case. The
      /// values become dictionary keys paired with their type names. The first entry enumerated
      /// fills localValueString, and the second fills apiValueSTring. Lists of nested dictionaries
      /// contribute their innermost strings, trimmed. Strings contribute their lines trimmed and
      /// concatenated, with colons removed for issue-link paths. Parseable DateTimes and Doubles
      /// contribute their text, and any other type contributes an empty string. Example: a decimal
      /// 5, already turned into a double, and the string "5" both give "5" and match.
      /// </summary>
      private static bool CheckDifferentValuesDataType(object valuesFromLocal, object valuesFromApi, string columnName)
      {
          string localValueString = string.Empty;
          string apiValueSTring = string.Empty;
          const string list = "List`1";
          const string stringVariable = "String";
          const string datetime = "DateTime";
          const string doublevariable = "Double";
          var datatypes = new Dictionary<object, string>();
          int y = 0;

          StringBuilder convertedString = new StringBuilder();

          datatypes.Add(valuesFromLocal, valuesFromLocal.GetType().Name);
          datatypes.Add(valuesFromApi, valuesFromApi.GetType().Name);

          foreach ( var datatype in datatypes )
          {
              DateTime timeDatabaseTime;
              var value = Convert.ToString(datatype.Value);

              switch ( value )
              {
                  case list:
                      DataTypeKeyChecking(datatype, convertedString);
                      break;
                  case stringVariable:
                      DataTypeNotNullorEmpty(columnName, datatype, convertedString);
                      break;
                  case datetime:
                      {
                          if ( DateTime.TryParse(datatype.Key.ToString(), out timeDatabaseTime) )
                          {
                              convertedString.Append(datatype.Key);
                          }
                      }
                      break;
                  case doublevariable:
                      convertedString.Append(datatype.Key);
                      break;
              }
              y++;
              apiValueSTring = ApiValueString(y, apiValueSTring, convertedString, ref localValueString);
              convertedString.Clear();
          }
          return String.Equals(localValueString, apiValueSTring, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// On the first call (count 1) the builder text goes into localValueString and the incoming
      /// apiValueSTring is returned unchanged. From the second call on, the builder text is
      /// returned as the new apiValueSTring.
      /// </summary>
      private static string ApiValueString(int count, string apiValueSTring, StringBuilder convertedString, ref string localValueString)
      {
          if ( count > 1 )
          {
              apiValueSTring = convertedString.ToString();
          }
          else
          {
              localValueString = convertedString.ToString();
          }
          return apiValueSTring;
      }

      private static void DataTypeNotNullorEmpty(string columnName, KeyValuePair<object, string> datatype, StringBuilder convertedString)
      {
          if ( !string.IsNullOrEmpty(Convert.ToString(datatype.Key)) )
          {
              DataTypeToArrayValues(datatype, convertedString);
              ColumnNameIssueLink(columnName, convertedString);
          }
      }

      private static void ColumnNameIssueLink(string columnName, StringBuilder convertedString)
      {
          if ( columnName.Contains("issuelink") )
          {
              convertedString.Replace(":", "");
          }
      }

      /// <summary>
      /// Multi-line text is stored as its lines trimmed and concatenated with no separator; for
      /// example, "a \n b" gives "ab".
      /// </summary>
      private static void DataTypeToArrayValues(KeyValuePair<object, string> datatype, StringBuilder convertedString)
      {
          if ( Convert.ToString(datatype.Key).Contains("\n") )
          {
              var subString = Convert.ToString(datatype.Key).Split('\n');
              foreach ( var sub in subString )
                convertedString.Append(sub.Trim());
          }
          else
          {
              convertedString.Append(Convert.ToString(datatype.Key));
          }
      }

      /// <summary>
      /// Empty lists add nothing. Non-empty ones must be a List&lt;Dictionary&lt;string,
      /// object&gt;&gt; whose values are dictionaries of strings, because each element is walked
      /// two levels down by casting.
      /// </summary>
      private static void DataTypeKeyChecking(KeyValuePair<object, string> datatype, StringBuilder convertedString)
      {
          if ( ((ICollection)datatype.Key).Count > 0 )
          {
              DataTypeListItem(datatype, convertedString);
          }
      }

      private static void DataTypeListItem(KeyValuePair<object, string> datatype, StringBuilder convertedString)
      {
          foreach ( Dictionary<string, object> item in (List<Dictionary<string, object>>)datatype.Key )
          {
              DataTypeListString(convertedString, item);
          }
      }

      private static void DataTypeListString(StringBuilder convertedString, Dictionary<string, object> item)
      {
          foreach ( var value in item.Values )
          {
              var subValue = (Dictionary<string, object>)value;
              SubValue(convertedString, subValue);
          }
      }

      private static void SubValue(StringBuilder convertedString, Dictionary<string, object> value)
      {
          foreach ( string valueString in value.Values )
          {
              convertedString.Append(Convert.ToString(valueString).Trim());
          }
      }

      /// <summary>
      /// Builds the whole difference list and reports whether it has any entry.
      /// </summary>
      public static bool IsDifferent(this JiraIssue issue, JiraIssue compareIssue, List<JiraIssueFieldDefinition> definitions)
      {
         return issue.GetDifferences(compareIssue, definitions).Any();
      }

       /// <summary>
       /// Keeps issues that have both a project entry and a project.key entry. Returns the keys'
       /// text with duplicates removed by exact, case-sensitive comparison.
       /// </summary>
       public static List<string> GetUniqueProjectKeys(this List<JiraIssue> issues)
       {
           return issues.Where(o => o.GetValue("project") != null && o.GetValue("project.key") != null)
               .Select(o => o.GetValue("project.key").ToString()).Distinct().ToList();
       }
   }
}
