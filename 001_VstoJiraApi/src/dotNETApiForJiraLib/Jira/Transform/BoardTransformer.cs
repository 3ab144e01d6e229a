/*
 * Serializes a CreateBoard request to a JSON string. Only properties that IsPropertySet reports as
 * assigned are written, so unset values are omitted rather than sent as null or defaults.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.CreateData;
using System;
using System.IO;

namespace dotNETApiForJiraLib.Jira.Transform
{
    internal static class BoardTransformer
    {
        /// <summary>
        /// Returns the JSON text and throws ArgumentNullException when board is null.
        /// </summary>
        public static string Create(CreateBoard board)
        {
            if(board == null)
            {
                throw new System.ArgumentNullException(nameof(board));
            }

            using (StringWriter stringWriter = new StringWriter())
            using (var writer = JsonRetrieve.CreateWriter(stringWriter))
            {
                writer.WriteStartObject();
                if (board.IsPropertySet(nameof(CreateBoard.Name)))
                {
                    writer.WritePropertyName("name");
                    writer.WriteValue(board.Name);
                }
                if (board.IsPropertySet(nameof(CreateBoard.BoardType)))
                {
                    writer.WritePropertyName("type");
                    writer.WriteValue(board.BoardType);
                }
                // filterId and location exclude each other: when FilterId is set, the location
                // block is never written and board.Location is not even read.
                if (board.IsPropertySet(nameof(CreateBoard.FilterId)))
                {
                    writer.WritePropertyName("filterId");
                    writer.WriteValue(board.FilterId);
                }
                else if(board.Location.IsPropertySet(nameof(CreateBoard.BoardLocation.LocationType))
                    || board.Location.IsPropertySet(nameof(CreateBoard.BoardLocation.ProjectKeyOrId)))
                {
                    // Example: with FilterId unset and Name "Team" and LocationType "project" set,
                    // the output is {"name":"Team","location":{"type":"project"}}. projectKeyOrId
                    // appears only if it was set as well.
                    writer.WritePropertyName("location");
                    writer.WriteStartObject();
                    if (board.Location.IsPropertySet(nameof(CreateBoard.BoardLocation.LocationType)))
                    {
                        writer.WritePropertyName("type");
                        writer.WriteValue(board.Location.LocationType);
                    }
                    if (board.Location.IsPropertySet(nameof(CreateBoard.BoardLocation.ProjectKeyOrId)))
                    {
                        writer.WritePropertyName("projectKeyOrId");
                        writer.WriteValue(board.Location.ProjectKeyOrId);
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
                // Flush pushes any buffered output into the StringWriter before its text is read.
                writer.Flush();

                return stringWriter.ToString();
            }
        }
    }
}
