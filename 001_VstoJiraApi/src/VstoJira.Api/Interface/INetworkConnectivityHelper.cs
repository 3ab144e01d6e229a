/*
 * Declares a check of whether a string is a valid URL.
 */
namespace VstoJira.Api.Interface
{
    public interface INetworkConnectivityHelper
    {
        bool StringIsValidUrl(string url);
    }
}
