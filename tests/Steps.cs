/*
 * Static helpers that issue the HostSession command sequences for common routes: email sign-up,
 * Facebook sign-in and reaching the map. They also read the database and the device id, and build
 * seed commands for users. Each route helper takes an optional session, so a test can continue one
 * it already drives.
 */
using chat.host;
using chat.manager;
using Firebase.Database;
using UnityEngine;

namespace chat.tests
{
    /// <summary>
    /// What a user does to get somewhere in the app, through the host's commands.
    /// </summary>
    public static class Steps
    {
        /// <summary>
        /// Default fix position used by OnMap and by tests that check stored coordinates.
        /// </summary>
        public const double Lat = 42.2740;
        public const double Lon = -71.8080;

        public static HostSession SignUpByEmail(string email = "ada@example.com", HostSession app = null)
        {
            // A null session starts a new app at the tutorial.
            app = app ?? new HostSession();
            app.Execute("tap TutorialController.Next");
            app.Execute("tap WelcomeSignUpController.SignUpWithEmail");
            app.Execute("type EmailSignUpController.inputEmailField " + email);
            // A nine-character password, so it passes the six-character minimum.
            app.Execute("type EmailSignUpController.inputPasswordField secret123");
            app.Execute("tap EmailSignUpController.SignUp");
            return app;
        }

        /// <summary>
        /// Signs in with Facebook, creates the profile and shares the location: the map.
        /// </summary>
        public static HostSession SignInWithFacebook(HostSession app = null)
        {
            // Only taps through the tutorial and the Facebook button; the tests then land on
            // profile creation.
            app = app ?? new HostSession();
            app.Execute("tap TutorialController.Next");
            app.Execute("tap WelcomeSignUpController.SignUpWithFacebook");
            return app;
        }

        public static HostSession OnMap(string name = "Ada", HostSession app = null)
        {
            app = SignInWithFacebook(app);
            // Fixes come before the profile, so CreateProfile leads straight to the consent panel.
            Fix(app, Lat, Lon);
            app.Execute("type CreateUserProfileController.displayNameField " + name);
            app.Execute("tap CreateUserProfileController.CreateProfile");
            app.Execute("tap LocationConsentController.SharePublic");
            return app;
        }

        /// <summary>
        /// Enough fixes at one place for the smoothed position to be there.
        /// </summary>
        public static void Fix(HostSession app, double lat, double lon)
        {
            for (int i = 0; i < 3; i++)
            {
                // Invariant culture keeps a dot as the decimal separator on any locale, so this
                // sends "gps 42.274 -71.808".
                app.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "gps {0} {1}", lat, lon));
            }
        }

        /// <summary>
        /// A pattern for a name as the message lists show it, in its colour.
        /// </summary>
        public static string Named(string name)
        {
            // Matches '#' followed by exactly eight uppercase hex digits.
            return "<color=#[0-9A-F]{8}>" + name + "</color>";
        }

        public static string Me()
        {
            // The device id is the key used under users/ and geo_users/.
            return ChatManagers.Instance.deviceUserManager.GetDeviceID();
        }

        public static string Db(string path)
        {
            string json = null;
            // The lambda writes into the captured local, and Result waits for the read task before
            // its raw JSON is taken.
            EngineLoop.Run(() => json = FirebaseDatabase.DefaultInstance.RootReference.Child(path).GetValueAsync().Result.GetRawJsonValue());
            return json;
        }

        public static string User(string id, string name, double lat, double lon, bool visible = true)
        {
            // Braces are doubled for string.Format. The ".sv" timestamp is Firebase's server-value
            // placeholder. For example, User("u1","Ada",42.274,-71.808,false) gives two db lines
            // ending in "l":[42.274,-71.808] and "isVisible":false.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "db users/{0} {{\"displayName\":\"{1}\"}}\ndb geo_users/{0} {{\"g\":\"x\",\"l\":[{2},{3}],\"content\":{{\"skinName\":\"Bear\",\"lastAction\":{{\".sv\":\"timestamp\"}},\"isVisible\":{4}}}}}",
                id, name, lat, lon, visible ? "true" : "false");
        }

        public static void Run(HostSession app, string commands)
        {
            // Splits multi-line output such as User's at '\n' and trims each line before sending
            // it as its own command.
            foreach (string line in commands.Split('\n'))
            {
                app.Execute(line.Trim());
            }
        }
    }
}
