// Stands in for BestHTTP (the HTTP client): a request that connects nowhere; Send ends it at once
// as a connection error and hands it to its callback with no response. src/ActivityController.cs
// imports BestHTTP and calls nothing of it.
using System;

namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Finished,
        Error
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }

        public string DataAsText { get; internal set; }
    }

    public class HTTPRequest
    {
        readonly OnRequestFinishedDelegate _callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            _callback = callback;
        }

        public Uri Uri { get; private set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public HTTPResponse Response { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Error;
            Exception = new System.Net.WebException("No connection to " + Uri.Host, System.Net.WebExceptionStatus.ConnectFailure);
            if (_callback != null)
            {
                _callback(this, null);
            }
            return this;
        }
    }
}
