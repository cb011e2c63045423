// Stand-in for the Unity engine's UnityWebRequest (5.x spelling: Send/isError) and its download handlers: the request goes through HttpClient (WebTransport) and finishes on a later frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>Receives the body of a response.</summary>
    public class DownloadHandler
    {
        internal byte[] m_Data;

        /// <summary>The body decoded as UTF-8; null before it has arrived.</summary>
        public string text
        {
            get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
        }
    }

    /// <summary>Keeps the whole body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>An HTTP request, sent with Send and read once done.</summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly string m_Url;
        private readonly string m_Method;
        private readonly byte[] m_Body;
        private readonly string m_ContentType;
        private DownloadHandler m_DownloadHandler;
        private AsyncOperation m_Operation;
        private WebAnswer m_Response;

        private UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            m_Url = url;
            m_Method = method;
            m_Body = body;
            m_ContentType = contentType;
            m_DownloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null, null);
        }

        /// <summary>A POST of the fields as an application/x-www-form-urlencoded form.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> field in formFields)
            {
                if (form.Length > 0)
                {
                    form.Append('&');
                }
                form.Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value ?? string.Empty));
            }
            return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(form.ToString()), "application/x-www-form-urlencoded");
        }

        public DownloadHandler downloadHandler
        {
            get { return m_DownloadHandler; }
            set { m_DownloadHandler = value; }
        }

        public bool disposeDownloadHandlerOnDispose { get; set; }

        /// <summary>Starts the request; the returned operation is done on a later frame, once the answer (or an error) is in.</summary>
        public AsyncOperation Send()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            }
            m_Operation = new AsyncOperation();
            Task<WebAnswer> task = WebTransport.Send(m_Method, m_Url, m_Body, m_ContentType);
            PendingOperations.Add(() =>
            {
                if (!task.Wait(WebTransport.k_AnswerWait))
                {
                    return false;
                }
                m_Response = task.Result;
                if (m_DownloadHandler != null)
                {
                    m_DownloadHandler.m_Data = m_Response.data;
                }
                m_Operation.SetDone();
                return true;
            });
            return m_Operation;
        }

        public bool isDone
        {
            get { return m_Response != null; }
        }

        /// <summary>True on a transport failure (no answer); an HTTP error status is not an error here.</summary>
        public bool isError
        {
            get { return m_Response != null && m_Response.error != null; }
        }

        public string error
        {
            get { return m_Response == null ? null : m_Response.error; }
        }

        /// <summary>The HTTP status, or -1 while no answer has arrived.</summary>
        public long responseCode
        {
            get { return m_Response == null || m_Response.error != null ? -1 : m_Response.responseCode; }
        }

        public string GetResponseHeader(string name)
        {
            if (m_Response == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, string> header in m_Response.headers)
            {
                if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return header.Value;
                }
            }
            return null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_Response == null ? null : new Dictionary<string, string>(m_Response.headers);
        }

        /// <summary>Releases the request; with disposeDownloadHandlerOnDispose the handler's body goes too.</summary>
        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose && m_DownloadHandler != null)
            {
                m_DownloadHandler.m_Data = null;
            }
        }
    }
}
