// Helper of the WWW and UnityWebRequest stand-ins: one request, finished before the call returns.
// A file:// address or a local path reads the file. Nothing is sent off this machine: an http(s) address
// goes only where the setting GAME_HTTP_BASE (a loopback address such as http://127.0.0.1:8080) points it,
// keeping the path and query; without that setting it ends as a network error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    internal sealed class HttpResult
    {
        internal byte[] data = new byte[0];
        internal string error;
        internal bool networkError;
    }

    internal static class HttpStandIn
    {
        static HttpClient s_Client;

        internal static HttpResult Send(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            HttpResult result = new HttpResult();
            if (string.IsNullOrEmpty(url)) return Fail(result, "Cannot resolve destination host");
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return SendHttp(url, method, body, headers, result);
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return Fail(result, "Cannot connect to destination host");
            if (!File.Exists(path)) return Fail(result, "Couldn't open file " + path);
            result.data = File.ReadAllBytes(path);
            return result;
        }

        static HttpResult SendHttp(string url, string method, byte[] body, IDictionary<string, string> headers, HttpResult result)
        {
            string baseUrl = Environment.GetEnvironmentVariable("GAME_HTTP_BASE");
            Uri target, local;
            if (string.IsNullOrEmpty(baseUrl) || !Uri.TryCreate(baseUrl, UriKind.Absolute, out local) || !local.IsLoopback
                || !Uri.TryCreate(url, UriKind.Absolute, out target))
                return Fail(result, "Cannot connect to destination host");
            Uri redirected = new Uri(baseUrl.TrimEnd('/') + target.PathAndQuery);
            try
            {
                if (s_Client == null) s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), redirected);
                if (body != null) request.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (HttpResponseMessage response = s_Client.Send(request))
                {
                    result.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        result.error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException) { return Fail(result, "Cannot connect to destination host"); }
            catch (System.Threading.Tasks.TaskCanceledException) { return Fail(result, "Request timeout"); }
            return result;
        }

        static HttpResult Fail(HttpResult result, string error)
        {
            result.error = error;
            result.networkError = true;
            result.data = new byte[0];
            return result;
        }
    }
}
