using System;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public class NetworkConnectivityHelper : INetworkConnectivityHelper
    {
        /// <summary>Whether the text is an absolute http or https address.</summary>
        public bool StringIsValidUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
