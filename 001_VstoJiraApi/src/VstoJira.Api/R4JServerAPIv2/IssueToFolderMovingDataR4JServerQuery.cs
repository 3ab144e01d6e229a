/*
 * Builds the JSON body that names the target folder, nesting its id under folder.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class IssueToFolderMovingDataR4JServerQuery
    {
        public FolderId folder = new FolderId();

        public IssueToFolderMovingDataR4JServerQuery(long id)
        {
            FolderId u = new FolderId();
            u.id = id;
            folder = u;
        }
    }
}
