namespace VstoJira.Api.Helpers
{
    /// <summary>Registered in the container; nothing asks it for anything yet.</summary>
    public class PropertyHelper
    {
    }
}
