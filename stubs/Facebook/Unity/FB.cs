// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB) — sign-in service: plain stand-in.
// One stand-in Facebook account: logging in grants the permissions asked for and makes an access
// token for it (or is cancelled when CancelNextLogin is set); the Graph API answers "/me" from
// that account. Callbacks are queued on the caller's scheduler, as the SDK calls back later.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        private const string StandInUserId = "10000001";
        private const string DefaultEmail = "standin@example.com";

        private static readonly Dictionary<string, string> issuedTokens = new Dictionary<string, string>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                return token != null && token.ExpirationTime > DateTime.UtcNow;
            }
        }

        // Stand-in control: the user cancels the next login dialog.
        public static bool CancelNextLogin { get; set; }

        // Stand-in control: the account's email address; null when the user withholds it.
        public static string StandInEmail { get; set; } = DefaultEmail;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Later(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
            CheckInitialized();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            CheckInitialized();
            bool cancelled = CancelNextLogin;
            CancelNextLogin = false;
            List<string> granted = permissions == null ? new List<string>() : new List<string>(permissions);
            Later(() =>
            {
                LoginResult result;
                if (cancelled)
                {
                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    answer["cancelled"] = true;
                    result = new LoginResult(answer, null, true, null);
                }
                else
                {
                    AccessToken token = new AccessToken("standin-fb-token-" + StandInUserId, StandInUserId, DateTime.UtcNow.AddDays(60), granted);
                    issuedTokens[token.TokenString] = token.UserId;
                    AccessToken.CurrentAccessToken = token;
                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    answer["access_token"] = token.TokenString;
                    answer["user_id"] = token.UserId;
                    answer["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds().ToString();
                    answer["permissions"] = string.Join(",", granted);
                    result = new LoginResult(answer, null, false, token);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        // Answers "/me" (fields "id" and "email") for the logged-in account.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            CheckInitialized();
            GraphResult result = Graph(query, method);
            Later(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Stand-in control: not initialized, logged out, default email, no cancel pending.
        public static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            CancelNextLogin = false;
            StandInEmail = DefaultEmail;
            issuedTokens.Clear();
        }

        // For the Firebase Auth stand-in: the Facebook user a token was issued to, or null.
        internal static string UserIdForToken(string token)
        {
            string userId;
            return token != null && issuedTokens.TryGetValue(token, out userId) ? userId : null;
        }

        private static GraphResult Graph(string query, HttpMethod method)
        {
            string path = query ?? "";
            List<string> fields = new List<string>();
            int question = path.IndexOf('?');
            if (question >= 0)
            {
                foreach (string parameter in path.Substring(question + 1).Split('&'))
                {
                    string[] pair = parameter.Split(new[] { '=' }, 2);
                    if (pair.Length == 2 && Uri.UnescapeDataString(pair[0]) == "fields")
                    {
                        fields.AddRange(Uri.UnescapeDataString(pair[1]).Split(','));
                    }
                }
                path = path.Substring(0, question);
            }
            path = path.Trim('/');
            AccessToken token = AccessToken.CurrentAccessToken;
            if (!IsLoggedIn)
            {
                return GraphError("An active access token must be used to query information about the current user.", 2500);
            }
            if (method != HttpMethod.GET || (path != "me" && path != token.UserId))
            {
                return GraphError("Unsupported " + method.ToString().ToLowerInvariant() + " request: /" + path, 100);
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["id"] = token.UserId;
            if (fields.Contains("email") && StandInEmail != null)
            {
                answer["email"] = StandInEmail;
            }
            return new GraphResult(answer, null);
        }

        private static GraphResult GraphError(string message, int code)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["message"] = message;
            error["type"] = "OAuthException";
            error["code"] = code;
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["error"] = error;
            return new GraphResult(answer, message);
        }

        private static void CheckInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("FB.Init() has not been called or has not finished.");
            }
        }

        private static void Later(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
        }
    }
}
