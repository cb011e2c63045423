// Stand-in only (not a Unity API): the HTTP transport behind UnityWebRequest and WWW — one HttpClient, local files for file:// and jar:file:// URLs, and ENGINE_HOST_MAP pointing the scripts' host names at this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>What came back for a request: a status and body, or a transport error.</summary>
    internal sealed class WebAnswer
    {
        public long responseCode;
        /// <summary>The status line's reason phrase, e.g. "Not Found".</summary>
        public string reason;
        public byte[] data;
        public Dictionary<string, string> headers;
        public string error;
    }

    internal static class WebTransport
    {
        /// <summary>"host=127.0.0.1:port" pairs separated by ';', e.g. gamecfg.example=127.0.0.1:5080.</summary>
        internal const string k_HostMapVariable = "ENGINE_HOST_MAP";

        /// <summary>
        /// How long the frame after a request waits for its answer, so that an answer from this machine
        /// comes on that frame (frames run much faster than real time) and runs repeat exactly.
        /// </summary>
        internal static readonly TimeSpan k_AnswerWait = TimeSpan.FromSeconds(10);

        private static readonly HttpClient s_Client = new HttpClient();

        /// <summary>Starts the request; the task never throws, a failure comes back as WebAnswer.error.</summary>
        internal static Task<WebAnswer> Send(string method, string url, byte[] body, string contentType)
        {
            string path = LocalPath(url);
            if (path != null)
            {
                return Task.Run(() => ReadFile(path));
            }
            return SendHttp(method, MapUrl(url), body, contentType);
        }

        /// <summary>The file a file:// or jar:file://…!/assets/… URL (the player's streaming assets) names, or null for a web URL.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
            {
                int assets = url.IndexOf("!/assets/", StringComparison.Ordinal);
                if (assets >= 0)
                {
                    return Path.Combine(Application.streamingAssetsPath, url.Substring(assets + "!/assets/".Length));
                }
                return url.Substring("jar:file://".Length);
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Uri.UnescapeDataString(url.Substring("file://".Length));
            }
            return null;
        }

        private static WebAnswer ReadFile(string path)
        {
            WebAnswer response = new WebAnswer();
            response.headers = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                response.error = "Couldn't open file " + path;
                return response;
            }
            response.data = File.ReadAllBytes(path);
            return response;
        }

        /// <summary>Points a mapped host at 127.0.0.1:port, plain http; other URLs are left as they are.</summary>
        internal static string MapUrl(string url)
        {
            Uri uri;
            string map = Environment.GetEnvironmentVariable(k_HostMapVariable);
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            foreach (string pair in map.Split(';'))
            {
                int equals = pair.IndexOf('=');
                if (equals <= 0 || !string.Equals(pair.Substring(0, equals).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                UriBuilder builder = new UriBuilder(uri);
                string target = pair.Substring(equals + 1).Trim();
                int colon = target.LastIndexOf(':');
                builder.Scheme = "http";
                builder.Host = colon > 0 ? target.Substring(0, colon) : target;
                builder.Port = colon > 0 ? int.Parse(target.Substring(colon + 1)) : 80;
                return builder.Uri.AbsoluteUri;
            }
            return url;
        }

        private static async Task<WebAnswer> SendHttp(string method, string url, byte[] body, string contentType)
        {
            WebAnswer response = new WebAnswer();
            response.headers = new Dictionary<string, string>();
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        if (contentType != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                    }
                    using (HttpResponseMessage reply = await s_Client.SendAsync(message).ConfigureAwait(false))
                    {
                        response.responseCode = (long)reply.StatusCode;
                        response.reason = reply.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers)
                        {
                            response.headers[header.Key] = string.Join(", ", header.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers)
                        {
                            response.headers[header.Key] = string.Join(", ", header.Value);
                        }
                        response.data = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                response.error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            return response;
        }
    }
}
