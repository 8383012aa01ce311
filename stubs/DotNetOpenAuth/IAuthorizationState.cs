// Stand-in for DotNetOpenAuth.OAuth2's IAuthorizationState: the token a grant gave and when it
// runs out.
using System;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        string AccessToken { get; }

        /// <summary>
        /// Time of the grant plus expires_in; null when the reply gave no lifetime.
        /// </summary>
        DateTime? AccessTokenExpirationUtc { get; }
    }

    internal class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(string accessToken, DateTime? accessTokenExpirationUtc)
        {
            AccessToken = accessToken;
            AccessTokenExpirationUtc = accessTokenExpirationUtc;
        }

        public string AccessToken { get; private set; }

        public DateTime? AccessTokenExpirationUtc { get; private set; }
    }
}
