/*
 * Wraps a plain HttpClientHandler in a message handler so that every request sent through this
 * client carries a bearer Authorization header with the token given at construction. Responses
 * pass through unchanged.
 */
using Newtonsoft.Json;
using TelroNor.Other;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace TelroNor.OAuth
{
    public class OAuthHttpClient : HttpClient
    {
        public OAuthHttpClient(string accessToken)
            : base(new OAuthTokenHandler(accessToken, new HttpClientHandler()))
        {
        }

        private class OAuthTokenHandler : MessageProcessingHandler
        {
            private string _accessToken;

            public OAuthTokenHandler(string accessToken, HttpMessageHandler innerHandler)
                : base(innerHandler)
            {
                this._accessToken = accessToken;
            }

            protected override HttpRequestMessage ProcessRequest(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Replaces any Authorization header already on the request. The token stays fixed
                // for the client's lifetime.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", this._accessToken);
                return request;
            }

            protected override HttpResponseMessage ProcessResponse(HttpResponseMessage response, CancellationToken cancellationToken)
            {
                return response;
            }
        }
    }
}
