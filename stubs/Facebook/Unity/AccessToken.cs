// Stand-in for the Facebook SDK for Unity access token (Facebook.Unity.AccessToken) — sign-in
// service: plain stand-in. The token the last login made, until LogOut.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public sealed class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = new List<string>(permissions).AsReadOnly();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }
    }
}
