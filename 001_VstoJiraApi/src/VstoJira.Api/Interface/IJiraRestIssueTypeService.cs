namespace VstoJira.Api.Interface
{
    /// <summary>Marker of the issue type service (it has no members yet).</summary>
    public interface IJiraRestIssueTypeService
    {
    }
}
