/*
 * Runs a one-time console OAuth 2.0 exchange that prints the refresh token that
 * GoogleParams.refreshToken must later hold for GDocHelper.
 */
using System;
using System.Web;
using System.Security;
using Google.GData.Client;
using Google.GData.Spreadsheets;

namespace QuabeRex.GoogleAPI
{
	class GDocAccessGrant
	{
		public static void GetRefreshToken(GoogleParams p)
		{
	    	OAuth2Parameters oauthParameters = new OAuth2Parameters();
	    	oauthParameters.ClientId = p.clientId;
	    	oauthParameters.ClientSecret = p.clientSecret;
	    	oauthParameters.RedirectUri = p.redirectUri;
	    	oauthParameters.Scope = p.scope;

	    	string authorizationUrl = OAuthUtil.CreateOAuth2AuthorizationUrl(oauthParameters);
	    	Console.WriteLine(authorizationUrl);
	    	Console.WriteLine("Please visit the URL above to authorize your OAuth "
	        	+ "request token.  Once that is complete, type in your access code to "
	        	+ "continue...");
	    	// Blocks until the user enters a line, and uses that line unchanged as the access
	    	// code.
	    	oauthParameters.AccessCode = Console.ReadLine();

	    	// Writes the tokens into oauthParameters itself, so RefreshToken is read from the same
	    	// object on the next line.
	    	OAuthUtil.GetAccessToken(oauthParameters);
	    	Console.WriteLine("OAuth Refresh Token: " + "\n" + oauthParameters.RefreshToken);
		}
	}
}
