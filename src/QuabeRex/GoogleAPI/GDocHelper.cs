/*
 * Opens a Google spreadsheet by its title. GetService exchanges the refresh token in GoogleParams
 * for a new access token and builds an authorized SpreadsheetsService. GetSpreadsheet queries with
 * that service and wraps the first matching entry, together with the service, in an MTSpreadsheet.
 */
using System.Web;
using System.Security;
using Google.GData.Client;
using Google.GData.Spreadsheets;

namespace QuabeRex.GoogleAPI
{
	public class GDocHelper
	{
		static SpreadsheetsService GetService(GoogleParams p)
		{
			OAuth2Parameters oauthParameters = new OAuth2Parameters();
	    	oauthParameters.ClientId = p.clientId;
	    	oauthParameters.ClientSecret = p.clientSecret;
	    	oauthParameters.RedirectUri = p.redirectUri;
	    	oauthParameters.Scope = p.scope;
			oauthParameters.RefreshToken = p.refreshToken;
			// Runs before the request factory is built, so the factory carries the newly fetched
			// access token.
			OAuthUtil.RefreshAccessToken(oauthParameters);
			GOAuth2RequestFactory requestFactory = new GOAuth2RequestFactory(null, "DocReader", oauthParameters);

			SpreadsheetsService service = new SpreadsheetsService("DocReader");
			service.RequestFactory = requestFactory;
			return service;
		}

		public static MTSpreadsheet GetSpreadsheet(string title, GoogleParams p)
		{
			SpreadsheetsService service = GetService(p);

			SpreadsheetQuery query = new SpreadsheetQuery();
			query.Title = title;
			SpreadsheetFeed feed = service.Query(query);
			SpreadsheetEntry sheet = feed.Entries[0] as SpreadsheetEntry;
			return new MTSpreadsheet(sheet, service);
		}
	}
}
