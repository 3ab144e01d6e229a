/*
 * Builds the JSON body that names the target parent issue, nesting its key under issue.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class IssueTargetForR4JServerQuery
    {
        public IssueKey issue = new IssueKey();

        public IssueTargetForR4JServerQuery(string key)
        {
            IssueKey u = new IssueKey();
            u.key = key;
            issue = u;
        }        
    }
}
