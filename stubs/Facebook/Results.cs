// Stand-in for the Facebook SDK's results (IResult, ILoginResult, IGraphResult): here always an error.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    /// <summary>A failed call: the error, also as the raw JSON the SDK would have received.</summary>
    internal class ErrorResult : ILoginResult, IGraphResult
    {
        public ErrorResult(string error)
        {
            Error = error;
            ResultDictionary = new Dictionary<string, object> { { "error", error } };
            RawResult = JsonSerializer.Serialize(ResultDictionary);
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled
        {
            get { return false; }
        }

        public Texture2D Texture
        {
            get { return null; }
        }
    }
}
