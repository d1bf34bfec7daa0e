// Stand-in for the Facebook sign-in client (namespace Facebook) that Cynotor.Vccb.CSocialMedia
// calls; no served package has it. Only the members called are here, and it never signs in: a
// callback URL yields no access token, and a Graph query fails.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Facebook
{
    public class FacebookClient
    {
        private readonly string _AccessToken;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            _AccessToken = accessToken;
        }

        public string AppId { get; set; }

        /// <summary>The OAuth dialog URL with the client id and the given parameters as the query.</summary>
        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            var sb = new StringBuilder("https://www.facebook.com/dialog/oauth?client_id=");
            sb.Append(Uri.EscapeDataString(AppId ?? string.Empty));
            foreach (var p in parameters)
            {
                sb.Append('&').Append(Uri.EscapeDataString(p.Key)).Append('=').Append(Uri.EscapeDataString(Convert.ToString(p.Value)));
            }
            return new Uri(sb.ToString());
        }

        /// <summary>Never signs in: the result carries no access token.</summary>
        public FacebookOAuthResult ParseOAuthCallbackUrl(Uri uri)
        {
            return new FacebookOAuthResult();
        }

        /// <summary>Never reaches the service.</summary>
        public Task<object> GetTaskAsync(string path)
        {
            return Task.FromException<object>(new InvalidOperationException("Facebook stand-in: no sign-in service"));
        }
    }

    public class FacebookOAuthResult
    {
        public string AccessToken { get; internal set; }
    }
}
