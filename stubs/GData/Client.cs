// Stands in for the Google Data API client (Google.GData.Client): OAuth 2 parameters, the request
// factory and the Atom feed types that the spreadsheet reader walks. No network is reached: every
// call that would talk to Google throws GDataRequestException.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message) : base(message)
        {
        }
    }

    public class OAuth2Parameters
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectUri { get; set; }
        public string Scope { get; set; }
        public string AccessCode { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }

    public static class OAuthUtil
    {
        public static string CreateOAuth2AuthorizationUrl(OAuth2Parameters parameters)
        {
            return "https://accounts.google.com/o/oauth2/auth?client_id=" + Uri.EscapeDataString(parameters.ClientId ?? "")
                + "&redirect_uri=" + Uri.EscapeDataString(parameters.RedirectUri ?? "")
                + "&scope=" + Uri.EscapeDataString(parameters.Scope ?? "")
                + "&response_type=code&access_type=offline";
        }

        public static void GetAccessToken(OAuth2Parameters parameters)
        {
            throw Offline("accounts.google.com");
        }

        public static void RefreshAccessToken(OAuth2Parameters parameters)
        {
            throw Offline("accounts.google.com");
        }

        internal static GDataRequestException Offline(string host)
        {
            return new GDataRequestException("Execution of request failed: no network connection to " + host);
        }
    }

    public class GOAuth2RequestFactory
    {
        public GOAuth2RequestFactory(string service, string applicationName, OAuth2Parameters parameters)
        {
            Parameters = parameters;
        }

        public OAuth2Parameters Parameters { get; private set; }
    }

    public class Service
    {
        public Service(string applicationName)
        {
        }

        public GOAuth2RequestFactory RequestFactory { get; set; }
    }

    public class FeedQuery
    {
        public FeedQuery(string baseUri)
        {
            Uri = baseUri;
        }

        public string Uri { get; private set; }

        public string Title { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomId
    {
        public AtomUri Uri { get; set; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomLink
    {
        public string Rel { get; set; }

        public string Type { get; set; }

        public AtomUri HRef { get; set; }
    }

    public class AtomLinkCollection : List<AtomLink>
    {
        public AtomLink FindService(string service, string type)
        {
            return Find(l => l.Rel == service && (type == null || l.Type == type));
        }
    }

    public class AtomEntry
    {
        public AtomEntry()
        {
            Title = new AtomTextConstruct();
            Id = new AtomId();
            Links = new AtomLinkCollection();
        }

        public AtomTextConstruct Title { get; set; }

        public AtomId Id { get; set; }

        public AtomLinkCollection Links { get; private set; }
    }

    public class AtomEntryCollection : List<AtomEntry>
    {
    }

    public class AtomFeed
    {
        public AtomFeed()
        {
            Entries = new AtomEntryCollection();
        }

        public AtomEntryCollection Entries { get; private set; }
    }
}
