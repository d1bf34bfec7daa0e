/*
 * Runs a Facebook sign-in and hands the result to the account object. It builds an OAuth login URL
 * with the Facebook client and shows it through the Windows web authentication broker. It then
 * reads the access token from the callback URL, queries the Graph "me" object for the user id, and
 * passes the token and id to vccb.account.FacebookLogon. Each await sits inside a
 * Cynotor.Ng.Synchronization.Unlock() scope, and the final account call sits inside a Lock()
 * scope.
 */
namespace Cynotor.Vccb
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Text;
	using System.Threading.Tasks;
	using Windows.Foundation;
	using Windows.Security.Authentication.Web;

	using Facebook;

	public class CSocialMedia
	{
		/// <summary>
		/// The private constructor allows no other instances, so callers reach the class only
		/// through this field.
		/// </summary>
		public static readonly CSocialMedia Instance = new CSocialMedia();

		private CSocialMedia() {}

		/// <summary>
		/// Because this is async void, callers cannot await it or catch its exceptions. Outcomes
		/// show only as trace lines or as the account update.
		/// </summary>
		public async void FacebookLogon()
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "FacebookLogon")) {
	 			string clientId = "YOUR_FACEBOOK_APP_ID";
 				string[] extendedPermissions = null;
 				// The same URI serves as the broker's callback URI, and the broker finishes once
 				// navigation reaches it.
 				string redirectUri = "https://www.facebook.com/connect/login_success.html";
 				var fb = new FacebookClient();
 				fb.AppId = clientId;
 				var parameters = new Dictionary<string, object>();
 				// A response_type of "token" asks for the access token to come back directly in
 				// the redirect URL rather than as a code to exchange.
 				parameters.Add("response_type", "token");
 				parameters.Add("display", "popup");
 				parameters.Add("redirect_uri", redirectUri);
 				// Scope is added only for a non-empty permission list, joined with commas; for
 				// example, {"email","user_likes"} gives "email,user_likes".
 				if (extendedPermissions != null && extendedPermissions.Length > 0)
 				{
 				  var scope = new StringBuilder();
 				  scope.Append(string.Join(",", extendedPermissions));
 				  parameters["scope"] = scope.ToString();
 				}
				Uri loginUGri = fb.GetLoginUrl(parameters);

 				// Implement Authentication Broker Part
 				Uri callbackUri = new Uri(redirectUri);
 				WebAuthenticationResult result;
 				using (Cynotor.Ng.Synchronization.Unlock()) {
 					result = await WebAuthenticationBroker.AuthenticateAsync(
 														WebAuthenticationOptions.None,
 														loginUGri,
 														callbackUri);
 				}
 				// There are three outcomes: Success parses the token, ErrorHttp logs the HTTP
 				// detail, and anything else (such as a user cancel) logs the status.
 				if (result.ResponseStatus == WebAuthenticationStatus.Success)
 				{
 					// Authentication success
 					var responseUri = new Uri(result.ResponseData.ToString());
					// The token is taken from the callback URL the broker returned, not from a
					// separate request.
					FacebookOAuthResult oauthResult = fb.ParseOAuthCallbackUrl(responseUri);
					string token = oauthResult.AccessToken;
					// An empty token is logged with the broker's error detail and never reaches
					// the account object.
					if (!string.IsNullOrEmpty(token))
					{
 						using (Cynotor.Ng.Synchronization.Unlock()) {
							await GetUserIDAsync(token);
						}
 					}
 					else
					{
						// Failed to find access token.
						cynotor.ng.logtrace.Trace("Parsing AccessToken failed ->" + result.ResponseErrorDetail.ToString());
 					}
				}
				else if (result.ResponseStatus == WebAuthenticationStatus.ErrorHttp)
				{
					// Error occured.
					cynotor.ng.logtrace.Trace("HTTP Error returned by AuthenticateAsync() : " + result.ResponseErrorDetail.ToString());
				}
				else
				{
					// Operation cancelled
					cynotor.ng.logtrace.Trace("Error returned by AuthenticateAsync() : " + result.ResponseStatus.ToString());
				}
			}
		}

		private async Task GetUserIDAsync(string access_token)
		{
			using (Cynotor.Ng.Synchronization.Unlock()) {
				using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "GetUserIDAsync")) {
					if (!string.IsNullOrEmpty(access_token))
					{
						var fb = new FacebookClient(access_token);

						dynamic result;
 						using (Cynotor.Ng.Synchronization.Unlock()) {
							result = await fb.GetTaskAsync("me");
					    }

						var id = result.id;
						var name = result.name;

 						using (Cynotor.Ng.Synchronization.Lock())
 						using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "GetUserIDAsync")) {
							vccb.account.FacebookLogon(access_token, id);
					    }
					}
				}
			}
		}
	}
}
