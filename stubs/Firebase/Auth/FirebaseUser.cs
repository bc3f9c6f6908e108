// Stand-in for Firebase Authentication users (Firebase.Auth.FirebaseUser, IUserInfo) — sign-in
// service: plain stand-in. One FirebaseUser object per account; ProviderData holds the account's
// one sign-in provider ("password" or "facebook.com").
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public interface IUserInfo
    {
        string ProviderId { get; }
    }

    public sealed class FirebaseUser
    {
        private readonly FirebaseAuth auth;
        private readonly List<IUserInfo> providerData = new List<IUserInfo>();

        internal FirebaseUser(FirebaseAuth auth, string userId, string email, IUserInfo provider, bool isEmailVerified, string password)
        {
            this.auth = auth;
            UserId = userId;
            Email = email;
            IsEmailVerified = isEmailVerified;
            Password = password;
            providerData.Add(provider);
        }

        public string UserId { get; }
        public string Email { get; }
        public bool IsEmailVerified { get; internal set; }

        /// <summary>
        /// Always empty in this stub, while Firebase gives the profile name stored on the account,
        /// such as the Facebook name after a Facebook sign-in.
        /// </summary>
        public string DisplayName
        {
            get { return ""; }
        }

        public IEnumerable<IUserInfo> ProviderData
        {
            get { return providerData.AsReadOnly(); }
        }

        internal string Password { get; }

        public Task SendEmailVerificationAsync()
        {
            if (string.IsNullOrEmpty(Email))
            {
                return Task.FromException(new FirebaseException("The account has no email address."));
            }
            auth.SentVerificationEmails.Add(Email);
            return Task.CompletedTask;
        }
    }

    internal sealed class ProviderUserInfo : IUserInfo
    {
        public ProviderUserInfo(string providerId)
        {
            ProviderId = providerId;
        }

        public string ProviderId { get; }
    }
}
