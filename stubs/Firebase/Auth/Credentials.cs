// Stand-in for Firebase Authentication credentials (Firebase.Auth.Credential, EmailAuthProvider,
// FacebookAuthProvider) — sign-in service: plain stand-in. A credential only carries what
// FirebaseAuth.SignInWithCredentialAsync checks.
namespace Firebase.Auth
{
    public sealed class Credential
    {
        internal Credential(string provider, string email, string password, string token)
        {
            Provider = provider;
            Email = email;
            Password = password;
            Token = token;
        }

        internal string Provider { get; }
        internal string Email { get; }
        internal string Password { get; }
        internal string Token { get; }
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password)
        {
            return new Credential("password", email, password, null);
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential("facebook.com", null, null, accessToken);
        }
    }
}
