// Stand-in for Firebase Authentication (Firebase.Auth.FirebaseAuth) — sign-in service: plain
// stand-in. Accounts live in memory: email-password accounts (duplicate email and wrong password
// fail, new accounts start unverified) and Facebook accounts (made on first sign-in). The
// verification mails sent are recorded; VerifyEmail stands for the user clicking the link.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        private const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private static FirebaseAuth defaultInstance;

        private readonly Dictionary<string, FirebaseUser> emailAccounts = new Dictionary<string, FirebaseUser>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, FirebaseUser> facebookAccounts = new Dictionary<string, FirebaseUser>();
        private readonly HashSet<string> userIds = new HashSet<string>();
        private readonly Random random = new Random();

        private FirebaseAuth()
        {
            SentVerificationEmails = new List<string>();
        }

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseAuth();
                }
                return defaultInstance;
            }
        }

        public FirebaseUser CurrentUser { get; private set; }

        public event EventHandler StateChanged;

        // Stand-in control: the addresses verification mails were sent to, in order.
        public List<string> SentVerificationEmails { get; }

        // Stand-in control: no accounts, nobody signed in.
        public static void Reset()
        {
            defaultInstance = new FirebaseAuth();
        }

        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            Exception error = CheckEmail(email) ?? CheckPassword(password);
            if (error != null)
            {
                return Task.FromException<FirebaseUser>(error);
            }
            if (emailAccounts.ContainsKey(email))
            {
                return Fail("The email address is already in use by another account.");
            }
            ProviderUserInfo provider = new ProviderUserInfo("password");
            FirebaseUser user = new FirebaseUser(this, NewUserId(), email, provider, false, password);
            emailAccounts[email] = user;
            SetCurrentUser(user);
            return Task.FromResult(user);
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null)
            {
                return Fail("The credential is missing.");
            }
            FirebaseUser user;
            if (credential.Provider == "facebook.com")
            {
                if (string.IsNullOrEmpty(credential.Token))
                {
                    return Fail("The Facebook access token is missing or malformed.");
                }
                // Any non-empty token is accepted here, whereas Firebase has the token checked
                // with Facebook and fails the sign-in for a bad or expired one; when
                // UserIdForToken gives null, the token string itself keys the account, so the same
                // token always returns the same user.
                string facebookUserId = Facebook.Unity.FB.UserIdForToken(credential.Token) ?? credential.Token;
                if (!facebookAccounts.TryGetValue(facebookUserId, out user))
                {
                    ProviderUserInfo provider = new ProviderUserInfo("facebook.com");
                    user = new FirebaseUser(this, NewUserId(), null, provider, true, null);
                    facebookAccounts[facebookUserId] = user;
                }
            }
            else
            {
                Exception error = CheckEmail(credential.Email);
                if (error != null)
                {
                    return Task.FromException<FirebaseUser>(error);
                }
                if (!emailAccounts.TryGetValue(credential.Email, out user))
                {
                    return Fail("There is no user record corresponding to this email address.");
                }
                if (credential.Password != user.Password)
                {
                    return Fail("The password is invalid.");
                }
            }
            SetCurrentUser(user);
            return Task.FromResult(user);
        }

        // Stand-in control: the user clicked the link in the verification mail sent to email.
        public bool VerifyEmail(string email)
        {
            FirebaseUser user;
            if (email == null || !emailAccounts.TryGetValue(email, out user))
            {
                return false;
            }
            foreach (string sent in SentVerificationEmails)
            {
                if (string.Equals(sent, email, StringComparison.OrdinalIgnoreCase))
                {
                    user.IsEmailVerified = true;
                    return true;
                }
            }
            return false;
        }

        private void SetCurrentUser(FirebaseUser user)
        {
            if (CurrentUser == user)
            {
                return;
            }
            CurrentUser = user;
            MainThreadQueue.Run(() =>
            {
                EventHandler handler = StateChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }

        private string NewUserId()
        {
            while (true)
            {
                StringBuilder id = new StringBuilder();
                for (int i = 0; i < 28; i++)
                {
                    id.Append(IdChars[random.Next(IdChars.Length)]);
                }
                if (userIds.Add(id.ToString()))
                {
                    return id.ToString();
                }
            }
        }

        private static Exception CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return new FirebaseException("An email address must be provided.");
            }
            int at = email.IndexOf('@');
            bool valid = at > 0 && at == email.LastIndexOf('@') && email.IndexOf(' ') < 0
                && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".", StringComparison.Ordinal);
            return valid ? null : new FirebaseException("The email address is badly formatted.");
        }

        private static Exception CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return new FirebaseException("A password must be provided.");
            }
            return password.Length < 6 ? new FirebaseException("The password must be 6 characters long or more.") : null;
        }

        /// <summary>
        /// Failures here carry only a message, whereas Firebase's FirebaseException also carries an
        /// ErrorCode that callers can compare with AuthError values.
        /// </summary>
        private static Task<FirebaseUser> Fail(string message)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException(message));
        }
    }
}
