// Stand-in for the Facebook SDK for Unity results (Facebook.Unity.IResult, ILoginResult,
// IGraphResult) — sign-in service: plain stand-in. ResultDictionary holds the answer.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal sealed class FacebookResult : ILoginResult, IGraphResult
    {
        public FacebookResult(IDictionary<string, object> answer)
        {
            ResultDictionary = answer;
        }

        public IDictionary<string, object> ResultDictionary { get; }
    }
}
