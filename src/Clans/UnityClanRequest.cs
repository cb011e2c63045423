using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace Clans
{
    /// <summary>
    /// A clan service request sent through UnityWebRequest. GET sends the fields in the query
    /// string; any other method posts them as a form. The callback runs once the response is in.
    /// </summary>
    public class UnityClanRequest : IClanRequest
    {
        private readonly string m_url;
        private readonly string m_method;
        private readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

        /// <summary>
        /// The fields always go form-encoded, whatever contentType names.
        /// </summary>
        public UnityClanRequest(string url, string method, string contentType)
        {
            m_url = url;
            m_method = method;
        }

        public void AddField(string name, string value)
        {
            m_fields[name] = value;
        }

        public void Send(Action<long, string> callback)
        {
            CoroutineManager.Instance.StartCoroutine(SendAsync(callback));
        }

        private IEnumerator SendAsync(Action<long, string> callback)
        {
            using (UnityWebRequest request = MakeRequest())
            {
                yield return request.Send();

                if (callback != null)
                {
                    callback(request.responseCode, request.downloadHandler.text);
                }
            }
        }

        private UnityWebRequest MakeRequest()
        {
            if (string.Equals(m_method, "GET", StringComparison.OrdinalIgnoreCase))
            {
                StringBuilder url = new StringBuilder(m_url);
                char separator = m_url.Contains("?") ? '&' : '?';
                foreach (KeyValuePair<string, string> field in m_fields)
                {
                    url.Append(separator).Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value ?? string.Empty));
                    separator = '&';
                }
                return UnityWebRequest.Get(url.ToString());
            }
            return UnityWebRequest.Post(m_url, m_fields);
        }
    }
}
