namespace VstoJira.Api.Interface
{
    /// <summary>Marker of the issue link service (it has no members yet).</summary>
    public interface IJiraRestIssueLinkService
    {
    }
}
