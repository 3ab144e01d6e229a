using System;
using dotNETApiForJiraLib.Jira.CreateData;
using Newtonsoft.Json;
using dotNETApiForJiraLib.Atlassian;
using Newtonsoft.Json.Serialization;
using System.IO;

namespace dotNETApiForJiraLib.Jira.Transform
{
	/// <summary>
	/// A transform that performs the content transformation for creating versions.
	/// </summary>
	internal static class VersionTransformer
	{
		/// <summary>
		/// Creates the JSON content for create a version in JIRA from the object passed.
		/// </summary>
		/// <param name="version">The create version data to transform into a JSON content.</param>
		/// <returns>The <see cref="string"/> containing JSON content to create a version in JIRA.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="version"/> is <c>null</c>.</exception>
		public static string Create(CreateVersion version)
		{
			if (version == null)
			{
				throw new ArgumentNullException(nameof(version));
			}
			JsonTextWriter writer;

			CreateVersion.Data data = version.CreateData;
			using (StringWriter stringWriter = new StringWriter())
			{
				writer = JsonRetrieve.CreateWriter(stringWriter);
				writer.WriteStartObject();
				// Every property is written only when it has a value. Unset ones are left out
				// entirely rather than sent as null.
				if (data.Archived.HasValue)
				{
					writer.WritePropertyName("archived");
					writer.WriteValue(data.Archived.Value);
				}
				if (data.Description != null)
				{
					writer.WritePropertyName("description");
					writer.WriteValue(data.Description);
				}
				if (data.Name != null)
				{
					writer.WritePropertyName("name");
					writer.WriteValue(data.Name);
				}
				if (data.Released.HasValue)
				{
					writer.WritePropertyName("released");
					writer.WriteValue(data.Released.Value);
				}
				if (data.ReleaseDate.HasValue)
				{
					writer.WritePropertyName("releaseDate");
					// Dates go through JsonRetrieve.FromDate rather than the writer's own date
					// format.
					writer.WriteValue(JsonRetrieve.FromDate(data.ReleaseDate.Value));
				}
				if (data.ProjectId.HasValue)
				{
					writer.WritePropertyName("projectId");
					writer.WriteValue(data.ProjectId.Value);
				}
				// The project key is sent under the name "project", not "projectKey". It may
				// appear alongside projectId.
				if (data.ProjectKey != null)
				{
					writer.WritePropertyName("project");
					writer.WriteValue(data.ProjectKey);
				}
				if (data.StartDate.HasValue)
				{
					writer.WritePropertyName("startDate");
					writer.WriteValue(JsonRetrieve.FromDate(data.StartDate.Value));
				}
				writer.WriteEndObject();
				// Flush before reading the StringWriter, or trailing JSON may be missing.
				writer.Flush();
				return stringWriter.ToString();
			}
		}
	}
}
