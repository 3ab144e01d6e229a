/*
 * Declares a lookup of the deployment type behind a base URL.
 */
namespace VstoJira.Api.Interface
{
    public interface IJiraServerVersionService
    {
        string GetServerDeploymentType(string baseURL);
    }
}
