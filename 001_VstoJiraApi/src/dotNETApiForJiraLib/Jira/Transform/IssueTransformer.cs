using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using dotNETApiForJiraLib.Jira.CreateData;
using System.IO;

namespace dotNETApiForJiraLib.Jira.Transform
{
	/// <summary>
	/// A transform that performs the content transformation for creating or updating issues.
	/// </summary>
	public static class IssueTransformer
	{
		/// <summary>
		/// Creates the JSON to create an issues from the issue passed.
		/// </summary>
		/// <param name="issue">The issue to create.</param>
		/// <returns>The JSON.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="issue"/> is <c>null</c>.</exception>
		internal static string CreateIssue(CreateIssue issue)
		{
			if (issue == null)
			{
				throw new ArgumentNullException(nameof(issue));
			}

			using (StringWriter stringWriter = new StringWriter())
			{
				JsonTextWriter jsonWriter = JsonRetrieve.CreateWriter(stringWriter);
				jsonWriter.WriteStartObject();
				// WriteFields writes only properties, so it must run between the start and the end
				// of this object.
				WriteFields(jsonWriter, issue.Values);
				jsonWriter.WriteEndObject();
				// Flush before reading, so that all text held by the JSON writer reaches
				// stringWriter.
				jsonWriter.Flush(); ;
				return stringWriter.ToString();
			}
		}


		/// <summary>
		/// Writes the field contents of a create issue to a JSON content.
		/// </summary>
		/// <param name="json">The JSON output writer.</param>
		/// <param name="values">The field values to transform to JSON.</param>
		/// <exception cref="ArgumentNullException"><paramref name="json"/> or <paramref name="values"/> is <c>null</c>.</exception>
		internal static void WriteFields(JsonTextWriter json, IEnumerable<CreateIssueFieldValueBase> values)
		{
			if (json == null)
			{
				throw new ArgumentNullException(nameof(json));
			}
			if (values == null)
			{
				throw new ArgumentNullException(nameof(values));
			}

			// Update* modes go under "update" and every other mode goes under "fields". Both
			// queries are lazy, so values is enumerated up to four times and must yield the same
			// items on each pass.
			IEnumerable<CreateIssueFieldValueBase> fields = values.Where(v => !IsUpdateOperation(v.Operation));
			IEnumerable<CreateIssueFieldValueBase> updates = values.Where(v => IsUpdateOperation(v.Operation));
			// An empty group writes no property at all; with no values the result is {}.
			if (fields.Any())
			{
				json.WritePropertyName("fields");
				json.WriteStartObject();
				foreach (CreateIssueFieldValueBase val in fields)
				{
					WriteFieldValueTopLevel(json, val);
				}
				json.WriteEndObject();
			}

			if (updates.Any())
			{
				json.WritePropertyName("update");
				json.WriteStartObject();
				foreach(CreateIssueFieldValueBase val in updates)
				{
					WriteFieldValueTopLevel(json, val);
				}
				json.WriteEndObject();
			}
		}

		/// <summary>
		/// Writes the field contents of a create issue to a JSON content.
		/// </summary>
		/// <param name="writer">The JSON output writer.</param>
		/// <param name="issue">The <see cref="CreateIssue"/> with the field values to transform to JSON.</param>
		/// <exception cref="ArgumentNullException"><paramref name="writer"/> or <paramref name="issue"/> is <c>null</c>.</exception>
		public static void WriteFields(JsonTextWriter writer, CreateIssue issue)
		{
			if (writer == null)
			{
				throw new ArgumentNullException(nameof(writer));
			}
			if (issue == null)
			{
				throw new ArgumentNullException(nameof(issue));
			}
			// This writes only the "fields" and "update" properties; the caller must already have
			// opened a JSON object.
			WriteFields(writer, issue.Values);
		}

		/// <summary>
		/// Creates the JSON content to rank issues before the issue passed
		/// </summary>
		/// <param name="rankedissueKeysOrIds">Enumeration of issue keys or issue ids to rank.</param>
		/// <param name="issueKeyOrId">The issue key or issue id to rank before.</param>
		/// <param name="rankCustomFieldId">The optional custom field id used for ranking.</param>
		/// <returns>The JSON content.</returns>
		public static string RankIssuesBeforeIssue(IEnumerable<string> rankedissueKeysOrIds, string issueKeyOrId, int rankCustomFieldId = -1)
		{
			if (rankedissueKeysOrIds == null)
			{
				throw new ArgumentNullException(nameof(rankedissueKeysOrIds));
			}
			using (StringWriter stringWriter = new StringWriter())
			{
				JsonTextWriter jsonWriter = JsonRetrieve.CreateWriter(stringWriter);
				jsonWriter.WriteStartObject();
				jsonWriter.WritePropertyName("issues");
				jsonWriter.WriteStartArray();
				// An empty enumeration still writes "issues": [].
				foreach(string issueKeyOrIdToRank in rankedissueKeysOrIds)
				{
					jsonWriter.WriteValue(issueKeyOrIdToRank);
				}
				jsonWriter.WriteEndArray();
				jsonWriter.WritePropertyName("rankBeforeIssue");
				jsonWriter.WriteValue(issueKeyOrId);
				// Zero, a negative value and the default -1 all leave rankCustomFieldId out of the
				// body.
				if (rankCustomFieldId>0)
				{
					jsonWriter.WritePropertyName("rankCustomFieldId");
					jsonWriter.WriteValue(rankCustomFieldId);
				}
				jsonWriter.WriteEndObject();
				jsonWriter.Flush();
				return stringWriter.ToString();
			}

		}

		/// <summary>
		/// Creates the JSON content to rank issues after the issue passed
		/// </summary>
		/// <param name="rankedissueKeysOrIds">Enumeration of issue keys or issue ids to rank.</param>
		/// <param name="issueKeyOrId">The issue key or issue id to rank after.</param>
		/// <param name="rankCustomFieldId">The optional custom field id used for ranking.</param>
		/// <returns>The JSON content.</returns>
		public static string RankIssuesAfterIssue(IEnumerable<string> rankedissueKeysOrIds, string issueKeyOrId, int rankCustomFieldId = -1)
		{
			if (rankedissueKeysOrIds == null)
			{
				throw new ArgumentNullException(nameof(rankedissueKeysOrIds));
			}
			using (StringWriter stringWriter = new StringWriter())
			{
				JsonTextWriter jsonWriter = JsonRetrieve.CreateWriter(stringWriter);
				jsonWriter.WriteStartObject();
				jsonWriter.WritePropertyName("issues");
				jsonWriter.WriteStartArray();
				foreach (string issueKeyOrIdToRank in rankedissueKeysOrIds)
				{
					jsonWriter.WriteValue(issueKeyOrIdToRank);
				}
				jsonWriter.WriteEndArray();
				jsonWriter.WritePropertyName("rankAfterIssue");
				jsonWriter.WriteValue(issueKeyOrId);
				if (rankCustomFieldId > 0)
				{
					jsonWriter.WritePropertyName("rankCustomFieldId");
					jsonWriter.WriteValue(rankCustomFieldId);
				}
				jsonWriter.WriteEndObject();
				jsonWriter.Flush();
				return stringWriter.ToString();
			}
		}

		/// <summary>
		/// Writes the field value of the top level fields record of a create issue json content.
		/// </summary>
		/// <param name="json">The JSON output writer.</param>
		/// <param name="val">The value to write.</param>
		private static void WriteFieldValueTopLevel(JsonTextWriter json, CreateIssueFieldValueBase val)
		{
			// Each value becomes one property named by its field id. Two values for the same field
			// give a duplicate key in the object.
			json.WritePropertyName(val.Field.Id);

			CreateIssueFieldValueArray arr=val as CreateIssueFieldValueArray;
			// Removal is checked first. A FieldRemoveValue writes a bare null without any
			// operation object, whatever its Operation is.
			if ((val is CreateIssueFieldValue) && (((CreateIssueFieldValue)val).Value is FieldRemoveValue))
			{
				json.WriteNull();
			}
			else
			{
				// Each array entry carries its own operation and wrap. For example, two Add
				// entries give [{"add":...},{"add":...}].
				if (arr != null)
				{
					json.WriteStartArray();
					foreach (CreateIssueFieldValue entry in arr.Values)
					{
						WriteValueConsideringOperation(json, entry);
					}
					json.WriteEndArray();
				}
				else
				{
					WriteValueConsideringOperation(json, val);
				}
			}
		}

		/// <summary>
		/// Writes the field value for the json content, possibly embedded into an operation value structure.
		/// </summary>
		/// <param name="json">The JSON text writer.</param>
		/// <param name="fieldValue">The field value.</param>
		private static void WriteValueConsideringOperation(JsonTextWriter json, CreateIssueFieldValueBase fieldValue)
		{
			// A mode without a name, such as UpdateDefault, writes the value bare. For example,
			// Set with Key wrap and "ABC" gives {"set":{"key":"ABC"}}.
			string operation = GetOperationModeName(fieldValue);
			if (!string.IsNullOrWhiteSpace(operation))
			{
				json.WriteStartObject();
				json.WritePropertyName(operation);
			}

			WriteValueConsideringWrap(json, fieldValue);
			if (!string.IsNullOrWhiteSpace(operation))
			{
				json.WriteEndObject();
			}
		}

		/// <summary>
		/// Writes the field value for the json content, possibly embedded into an operation value structure.
		/// </summary>
		/// <param name="json">The JSON text writer.</param>
		/// <param name="fieldValue">The field value.</param>
		private static void WriteValueConsideringWrap(JsonTextWriter json,CreateIssueFieldValueBase fieldValue)
		{
			// Wrapping puts the value in a one-property object. For example, Name with "High"
			// gives {"name":"High"}.
			if (fieldValue.Mode != CreateData.CreateIssue.WrapMode.None)
			{
				json.WriteStartObject();
				string wrapName;
				switch (fieldValue.Mode)
				{
					case CreateData.CreateIssue.WrapMode.Id:
						wrapName = "id";
						break;
					case CreateData.CreateIssue.WrapMode.Key:
						wrapName = "key";
						break;
					case CreateData.CreateIssue.WrapMode.Name:
						wrapName = "name";
						break;
					case CreateData.CreateIssue.WrapMode.Value:
						wrapName = "value";
						break;
					case CreateData.CreateIssue.WrapMode.AccountId:
						wrapName = "accountId";
						break;
					// An unknown mode throws after the object has been opened, leaving the writer
					// mid-object.
					default:
						throw new ArgumentException($"unhandled wrap mode {fieldValue.Mode}");
				}
				json.WritePropertyName(wrapName);

				// Only CreateIssueFieldValue is expected here, and any other subtype throws
				// InvalidCastException. Arrays arrive here only as their single entries.
				WriteValueSingular(json,((CreateIssueFieldValue)fieldValue).Value);
				json.WriteEndObject();
			}
			else
			{
				WriteValueSingular(json, ((CreateIssueFieldValue)fieldValue).Value);
			}
		}

		/// <summary>
		/// Writes the field value for a single value record as json content.
		/// </summary>
		/// <param name="json">The JSON output writer.</param>
		/// <param name="fieldValue">The field values to write.</param>
		private static void WriteValueSingular(JsonTextWriter json, FieldValue fieldValue)
		{
			// A builder becomes a nested object of its named values; anything else is written as a
			// single value.
			FieldValueBuilder builder = fieldValue as FieldValueBuilder;
			if (builder != null)
			{
				json.WriteStartObject();
				WritePropertyContent(json, builder);
				json.WriteEndObject();
			}
			else
			{
				object transfVal = fieldValue.Value;
				WriteDateContent(json,fieldValue,transfVal);
			}
		}

		/// <summary>
		/// Writes the complex value properties of a JSON content
		/// </summary>
		/// <param name="json">The JSON output writer.</param>
		/// <param name="fieldval">The complex property value to write the properties from.</param>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="json"/> or <paramref name="fieldval"/> is <c>null</c>l.</exception>
		private static void WritePropertyContent(JsonTextWriter json, FieldValueBuilder fieldval)
		{
			if (json == null)
			{
				throw new ArgumentNullException(nameof(json));
			}
			if (fieldval == null)
			{
				throw new ArgumentNullException(nameof(fieldval));
			}

			foreach (FieldValueBuilder.BuilderValue builderValue in fieldval.Values)
			{
				json.WritePropertyName(builderValue.Name);
				// Child builders recurse through WriteValueSingular, so the nesting depth follows
				// the builder tree.
				FieldValueBuilder childBuild = builderValue.Value as FieldValueBuilder;
				if (childBuild != null)
				{
					WriteValueSingular(json, childBuild);
				} else if (builderValue.Value is DateTime)
				{
					// Dates inside a builder always get date-and-time text; the date-only rule in
					// GetFieldContent does not apply here.
					json.WriteValue(JsonRetrieve.FromDateTime((DateTime)builderValue.Value));
				}
				else
				{
					json.WriteValue(JsonRetrieve.FromValue(builderValue.Value));
				}
			}
		}

		/// <summary>
		/// Writes the content for the date whether the value s a date and field is a date or date and time value.
		/// </summary>
		/// <param name="json">The JSON output writer.</param>
		/// <param name="fieldValue">The field value to write.</param>
		/// <param name="val">The value to potentially preprocess and then to write.</param>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="json"/> or <paramref name="fieldValue"/> is <c>null</c>l.</exception>
		private static void WriteDateContent(JsonTextWriter json, FieldValue fieldValue, object val)
		{
			if (json == null)
			{
				throw new ArgumentNullException(nameof(json));
			}
			if (fieldValue == null)
			{
				throw new ArgumentNullException(nameof(fieldValue));
			}

			// Only DateTime values are reformatted per field; other values go to the writer
			// unchanged.
			if (val is DateTime)
			{
				json.WriteValue(GetFieldContent(fieldValue.Field,val));
			}
			else
			{
				json.WriteValue(val);
			}
		}

		/// <summary>
		/// Gets the json content representation of a value 
		/// </summary>
		/// <param name="field">The field for the content for whether the value is a date or date and time value.</param>
		/// <param name="valueIn">The value to create the transformed value from.</param>
		/// <returns>The transformed value to use instead of <paramref name="valueIn"/>.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="field"/> is <c>null</c>l.</exception>
		private static string GetFieldContent(Field field, object valueIn)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field));
			}
			if (valueIn == null)
			{
				return null;
			}

			string transformed;
			// This is an exact type match, so a subclass of FieldComplex falls through to the
			// later branches.
			if (field.ValuePrototype.GetType()==typeof(FieldComplex))
			{
				transformed = ((FieldComplex)field.ValuePrototype).ToContent(valueIn);
			}
			else if (field.ValuePrototype is DateTime)
			{
				// Only ValueTypeByJira "date" gets date-only text; every other value type gets
				// date and time.
				transformed = "date" == field.ValueTypeByJira
					? JsonRetrieve.FromDate(valueIn) : JsonRetrieve.FromDateTime(valueIn);
			}
			else
			{
				transformed = JsonRetrieve.FromValue(valueIn);
			}
			return transformed;
		}

		/// <summary>
		/// Gets the name of the operation mode value for the <paramref name="fieldValue"/> passed.
		/// </summary>
		/// <param name="fieldValue">The field value to read the operation from.</param>
		/// <returns>The name corresponding to the operation, maybe <c>null</c> or empty if not applicable.</returns>
		private static string GetOperationModeName(CreateIssueFieldValueBase fieldValue)
		{
			// The Update prefix only selects the "update" section in WriteFields. Add and
			// UpdateAdd write the same operation name.
			switch(fieldValue.Operation)
			{
			case CreateIssueFieldValueBase.OperationMode.Add:
			case CreateIssueFieldValueBase.OperationMode.UpdateAdd:
				return "add";
			case CreateIssueFieldValueBase.OperationMode.Remove:
			case CreateIssueFieldValueBase.OperationMode.UpdateRemove:
				return "remove";
			case CreateIssueFieldValueBase.OperationMode.Set:
			case CreateIssueFieldValueBase.OperationMode.UpdateSet:
				return "set";
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the value that indicated whether the operation passed represents an update operation or not.
		/// </summary>
		/// <param name="op">The operation to test.</param>
		/// <returns><c>true</c> for update operations, <c>false</c> otherwise.</returns>
		private static bool IsUpdateOperation(CreateIssueFieldValueBase.OperationMode op)
		{
			// UpdateDefault counts as an update yet has no operation name, so its value is written
			// bare under "update".
			return (op == CreateIssueFieldValueBase.OperationMode.UpdateAdd
				  || op == CreateIssueFieldValueBase.OperationMode.UpdateDefault
				  || op == CreateIssueFieldValueBase.OperationMode.UpdateRemove
				  || op == CreateIssueFieldValueBase.OperationMode.UpdateSet);
		}
	}
}
