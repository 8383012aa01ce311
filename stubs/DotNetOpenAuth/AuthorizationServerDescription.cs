// Stand-in for DotNetOpenAuth.OAuth2's AuthorizationServerDescription and ProtocolVersion:
// where the authorization server hands out tokens.
using System;

namespace DotNetOpenAuth.OAuth2
{
    public enum ProtocolVersion
    {
        V20
    }

    public class AuthorizationServerDescription
    {
        /// <summary>
        /// Address the token request is posted to.
        /// </summary>
        public Uri TokenEndpoint { get; set; }

        public ProtocolVersion ProtocolVersion { get; set; }
    }
}
