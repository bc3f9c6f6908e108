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

    /// <summary>
    /// The stub's HttpMethod has only GET, whereas the SDK's also has POST and DELETE.
    /// </summary>
    public enum HttpMethod
    {
        GET
    }

    public static class FB
    {
        private const string StandInUserId = "10000001";
        private const string Email = "standin@example.com";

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

        /// <summary>
        /// The stub ignores onHideUnity and authResponse, whereas the SDK calls onHideUnity when
        /// its own UI hides or shows the game.
        /// </summary>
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

        /// <summary>
        /// The stub only checks initialization here, whereas the SDK's ActivateApp also logs an
        /// app-activation event.
        /// </summary>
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
                Dictionary<string, object> answer = new Dictionary<string, object>();
                if (cancelled)
                {
                    answer["cancelled"] = true;
                }
                else
                {
                    // Every login yields the same token string and user id, expiring 60 days from
                    // now, whereas the SDK receives these values from Facebook.
                    AccessToken token = new AccessToken("standin-fb-token-" + StandInUserId, StandInUserId, DateTime.UtcNow.AddDays(60), granted);
                    issuedTokens[token.TokenString] = token.UserId;
                    AccessToken.CurrentAccessToken = token;
                    answer["access_token"] = token.TokenString;
                    answer["user_id"] = token.UserId;
                    answer["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds().ToString();
                    answer["permissions"] = string.Join(",", granted);
                }
                if (callback != null)
                {
                    callback(new FacebookResult(answer));
                }
            });
        }

        // Answers "/me" (fields "id" and "email") for the logged-in account.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The stub ignores formData, whereas the SDK sends it with the request.
            CheckInitialized();
            FacebookResult result = Graph(query, method);
            Later(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        // Stand-in control: not initialized, logged out, no cancel pending.
        public static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            CancelNextLogin = false;
            issuedTokens.Clear();
        }

        // For the Firebase Auth stand-in: the Facebook user a token was issued to, or null.
        internal static string UserIdForToken(string token)
        {
            string userId;
            return token != null && issuedTokens.TryGetValue(token, out userId) ? userId : null;
        }

        private static FacebookResult Graph(string query, HttpMethod method)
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
            if (fields.Contains("email"))
            {
                answer["email"] = Email;
            }
            return new FacebookResult(answer);
        }

        private static FacebookResult GraphError(string message, int code)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["message"] = message;
            error["type"] = "OAuthException";
            error["code"] = code;
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["error"] = error;
            return new FacebookResult(answer);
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
