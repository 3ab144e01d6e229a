/*
 * Holds a folder id so it serializes as a nested object.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class FolderId
    {
        public long id { get; set; }
    }
}
