// Stand-in for the Facebook SDK for Unity results (Facebook.Unity.IResult, ILoginResult,
// IGraphResult) — sign-in service: plain stand-in. RawResult is the JSON text of ResultDictionary.
using System.Collections.Generic;
using Newtonsoft.Json;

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
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal abstract class FacebookResult : IResult
    {
        protected FacebookResult(IDictionary<string, object> answer, string error, bool cancelled)
        {
            ResultDictionary = answer;
            RawResult = JsonConvert.SerializeObject(answer);
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
    }

    internal sealed class LoginResult : FacebookResult, ILoginResult
    {
        public LoginResult(IDictionary<string, object> answer, string error, bool cancelled, AccessToken accessToken)
            : base(answer, error, cancelled)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; }
    }

    internal sealed class GraphResult : FacebookResult, IGraphResult
    {
        public GraphResult(IDictionary<string, object> answer, string error)
            : base(answer, error, false)
        {
        }
    }
}
