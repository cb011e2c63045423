using System;

namespace Clans
{
    /// <summary>
    /// A request to the clan service: fields are added, then Send answers through the callback
    /// with the response code and the response text (JSON).
    /// </summary>
    public interface IClanRequest
    {
        void AddField(string name, string value);
        void Send(Action<long, string> callback);
    }
}
