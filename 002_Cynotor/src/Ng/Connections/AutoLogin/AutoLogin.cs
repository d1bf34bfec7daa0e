/*
 * Requests a nonce from the application's mobile auto-login endpoint and turns it into an
 * auto-login URL, which is delivered through the AutoLoginCompleted event. Start posts the product
 * number and user name, then passes the response body to NonceRequestCompleted. That method parses
 * the body and calls CalculateAutoLoginParams with the credentials stored by the constructor. The
 * event is raised while holding cynotor.ng.synchronization. If the request fails, it carries the
 * exception and an empty URL. Otherwise it carries a null exception and a URL that stays empty
 * unless the server returned status 1.
 */
using System;
using System.Text.RegularExpressions;


using System.Net.Http;

namespace Cynotor.Ng.Connections.AutoLogin
{
    public class AutoLogin
    {
        public event EventHandler<AutoLoginEventArgs> AutoLoginCompleted;

        /// <summary>
        /// Built once per instance from cynotor.ng.ApplicationName; both the nonce POST and the
        /// final URL use it, so changing it before Start moves both.
        /// </summary>
        public string BaseUrl = string.Format("https://www.{0}.com/mobile/autologin/", cynotor.ng.ApplicationName);

        string _Username;
        string _PasswordHash;
        uint _WxxProductNr;

        public class AutoLoginEventArgs : EventArgs
        {
            public String AutoLoginUrl;
            public Exception Exception;

            public AutoLoginEventArgs(Exception Exception, string AutoLoginUrl)
            {
                this.Exception = Exception;
                this.AutoLoginUrl = AutoLoginUrl;
            }
        }

        public AutoLogin(string username, string passwordhash, uint wxxproductnr)
        {
            _Username = username;
            _PasswordHash = passwordhash;
            _WxxProductNr = wxxproductnr;
        }

        /// <summary>
        /// id hashes the text nonce-U-passwordhash-nonce, where U is the lowercase hex UHash1 of
        /// the lowercased user name, and hash is U itself. For nonce "ab" the hashed text is
        /// "ab-U-&lt;passwordhash&gt;-ab".
        /// </summary>
        private void CalculateAutoLoginParams(string nonce, out string id, out string hash)
        {
            string txt = string.Format("{0}-{1:x}-{2}-{3}", nonce, cynotor.ng.encryption.md5.Get(_Username.ToLower()).UHash1, _PasswordHash, nonce);
            id = string.Format("{0:x}", cynotor.ng.encryption.md5.Get(txt).UHash1);
            hash = string.Format("{0:x}", cynotor.ng.encryption.md5.Get(_Username.ToLower()).UHash1);
        }

        /// <summary>
        /// Starts http request to retrieve nonce
        /// </summary>
        public async void Start()
        {
            string responseContent;
            try
            {
                HttpClient httpClient = new HttpClient();
                Uri uri = new Uri(BaseUrl);

                httpClient.BaseAddress = uri;

                string httpContent = string.Format("productnr={0}&user={1}", _WxxProductNr, _Username);

                var content = new StringContent(httpContent);
                content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                content.Headers.ContentEncoding.Add("UTF-8");

                // The relative path is empty, so the POST goes to BaseAddress itself.
                HttpResponseMessage response = await httpClient.PostAsync("", content);
                responseContent = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // Request, network and read errors end here: the event reports the exception with
                // an empty URL, and NonceRequestCompleted is not called.
                lock (cynotor.ng.synchronization)
                {
                    if (AutoLoginCompleted != null)
                    {
                        AutoLoginCompleted(this, new AutoLoginEventArgs(ex, ""));
                    }
                }
                return;
            }

            this.NonceRequestCompleted(responseContent);
        }

        private void NonceRequestCompleted(string responseString)
        {
            string autoLoginUrl = "";
            string id;
            string hash;

            // RESPONSE EXAMPLE
            // =================================
            //
            //HTTP / 1.1 200 OK
            //Date: Wed, 19 Sep 2012 10:35:10 GMT
            //Server: Apache
            //Last-Modified: Wed, 19 Sep 2012 10:35:05 GMT
            //Accept-Ranges: none
            //Keep-Alive: timeout = 60
            //Connection: Keep - Alive
            //Content - Type: application / json
            //Content - Length: 22
            //
            //[0, "7ee4b878d378fc1e"]
            if (responseString != null)
            {


                // Accepts only a whole trimmed body shaped like [d,"h"], with a single-digit
                // status, a 16-character hex nonce and no spaces; any other body leaves
                // autoLoginUrl empty.
                Regex regex = new Regex("^\\[(\\d{1}),\"([A-Fa-f0-9]{16})\"\\]$");

                Match match = regex.Match(responseString.Trim());

                while (match.Success)
                {
                    string status = match.Groups[1].Value;
                    string nonce = match.Groups[2].Value;

                    // Only status 1 produces a URL; any other digit, such as 0, leaves it empty,
                    // and the event still fires.
                    if (status == "1")
                    {
                        CalculateAutoLoginParams(nonce, out id, out hash);

                        autoLoginUrl = string.Format("{0}?nonce={1}&id={2}&hash={3}&productnr={4}", BaseUrl, nonce, id, hash, _WxxProductNr);
                    }

                    match = match.NextMatch();
                }
            }

            lock (cynotor.ng.synchronization)
            {
                if (AutoLoginCompleted != null)
                {
                    AutoLoginCompleted(this, new AutoLoginEventArgs(null, autoLoginUrl));
                }
            }
        }
    }
}
