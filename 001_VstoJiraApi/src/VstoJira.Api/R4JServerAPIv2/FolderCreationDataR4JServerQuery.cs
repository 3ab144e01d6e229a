/*
 * Builds the JSON body for creating a folder: the new folder name plus its parent id nested as an
 * object.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class FolderCreationDataR4JServerQuery
    {
        public string name;
        public FolderId parent;

        public FolderCreationDataR4JServerQuery(string newName, long folderParentId)
        {
            name = newName;
            FolderId f = new FolderId();
            f.id = folderParentId;
            parent = f;
        }
    }
}
