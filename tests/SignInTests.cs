/*
 * Drives the app through a HostSession's text commands (tap, type, gps, wait, back, swipe, db,
 * verify, push, net, facebook), then asserts on the text dump that "screen" returns and on
 * database JSON read through Steps. The tests cover sign-up, login, profile and location consent,
 * the version gate, GPS errors, navigation, notifications and the offline start. Parallel runs are
 * turned off for the assembly because the tests read shared static instances such as
 * FirebaseAuth.DefaultInstance and ChatManagers.Instance.
 */
using chat.host;
using Firebase.Auth;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace chat.tests
{
    public class SignInTests
    {
        [Fact]
        public void SignedOutUserStartsOnTheTutorialAndReachesEmailSignUp()
        {
            var app = new HostSession();
            Assert.Contains("[TutorialController]", app.Execute("screen"));
            app.Execute("tap TutorialController.Next");
            app.Execute("tap WelcomeSignUpController.SignUpWithEmail");
            Assert.Contains("[EmailSignUpController]", app.Execute("screen"));
        }

        [Fact]
        public void EmailFormRefusesBadAddressShortPasswordTakenEmailAndUnknownAccount()
        {
            // The form is submitted with the address "bad", so the first error shown is about the
            // email, before any password check.
            var app = Steps.SignUpByEmail("bad");
            Assert.Contains("errorText: \"invalid email address\"", app.Execute("screen"));
            app.Execute("type EmailSignUpController.inputEmailField ada@example.com");
            app.Execute("type EmailSignUpController.inputPasswordField 12345");
            app.Execute("tap EmailSignUpController.Login");
            // A five-character password is refused on login even though the address is well
            // formed.
            Assert.Contains("passwords must be at least 6 characters long", app.Execute("screen"));

            // Steps the same session through sign-up again with a valid address, so the next
            // SignUp tap reuses an address that is already registered.
            Steps.SignUpByEmail("ada@example.com", app);
            app.Execute("tap EmailSignUpController.SignUp");
            Assert.Contains("already in use by another account", app.Execute("screen"));
            // Only the email changes; the password field still holds secret123 from SignUpByEmail,
            // so the refusal comes from the unknown account and not from the password length.
            app.Execute("type EmailSignUpController.inputEmailField bob@example.com");
            app.Execute("tap EmailSignUpController.Login");
            Assert.Contains("There is no user record corresponding to this email address.", app.Execute("screen"));
        }

        [Fact]
        public void NewAccountLogsInOnlyAfterVerifyingAndResendsTheMail()
        {
            var app = Steps.SignUpByEmail();
            Assert.Contains("A verification email was sent", app.Execute("screen"));
            // Sign-up alone sends exactly one mail, so the single resend below brings the count to
            // two.
            Assert.Single(FirebaseAuth.DefaultInstance.SentVerificationEmails);

            app.Execute("tap EmailSignUpController.Login");
            string screen = app.Execute("screen");
            Assert.Contains("A verification email was already sent", screen);
            // The trailing newline proves the button is enabled, since a disabled one is listed
            // with a " (disabled)" suffix, as the later assert shows.
            Assert.Contains("button resendVerificationButton\n", screen);
            app.Execute("tap EmailSignUpController.ResendVerificationEmail");
            Assert.Equal(2, FirebaseAuth.DefaultInstance.SentVerificationEmails.Count);
            Assert.Contains("button resendVerificationButton (disabled)", app.Execute("screen"));

            // Marks the address as verified, after which the same Login tap moves on to profile
            // creation.
            app.Execute("verify ada@example.com");
            app.Execute("tap EmailSignUpController.Login");
            Assert.Contains("[CreateUserProfileController]", app.Execute("screen"));
        }

        [Fact]
        public void FacebookButtonWaitsForTheLoginAndACancelLeavesTheUserOnWelcome()
        {
            var app = new HostSession();
            app.Execute("tap TutorialController.Next");
            // Makes the next Facebook login cancel. The first tap then leaves the user on Welcome
            // with the button enabled again, and the second tap succeeds.
            app.Execute("facebook cancel");
            app.Execute("tap WelcomeSignUpController.SignUpWithFacebook");
            Assert.Contains("button facebookButton\n", app.Execute("screen"));
            Assert.Contains("[WelcomeSignUpController]", app.Execute("screen"));

            app.Execute("tap WelcomeSignUpController.SignUpWithFacebook");
            Assert.Contains("[CreateUserProfileController]", app.Execute("screen"));
        }

        [Fact]
        public void ProfileIsWrittenThenConsentSharesTheLocationOnTheMap()
        {
            var app = Steps.SignInWithFacebook();
            app.Execute("tap CreateUserProfileController.CreateProfile");
            Assert.Contains("Please choose a display name.", app.Execute("screen"));
            app.Execute("type CreateUserProfileController.displayNameField Ada");
            app.Execute("tap CreateUserProfileController.CreateProfile");
            // The profile is stored as exactly this JSON under users/ keyed by the device id.
            Assert.Equal("{\"displayName\":\"Ada\"}", Steps.Db("users/" + Steps.Me()));
            // Without a GPS fix the consent panel does not appear yet.
            Assert.DoesNotContain("[LocationConsentController]", app.Execute("screen"));

            Steps.Fix(app, Steps.Lat, Steps.Lon);
            Assert.Contains("[LocationConsentController]", app.Execute("screen"));
            // The geo entry already exists before consent, but it is hidden.
            Assert.Contains("\"isVisible\":false", Steps.Db("geo_users/" + Steps.Me()));
            app.Execute("tap LocationConsentController.SharePublic");
            Assert.Contains("[MapViewController]", app.Execute("screen"));
            Assert.Contains("\"isVisible\":true", Steps.Db("geo_users/" + Steps.Me()));
            // Only the prefix is checked, so a stored latitude that starts with 42.2739 passes,
            // rather than exactly 42.2740.
            Assert.Contains("\"l\":[42.2739", Steps.Db("geo_users/" + Steps.Me()));
        }

        [Fact]
        public void UserWithAProfileGoesStraightToConsentAndDeclineStaysPrivate()
        {
            var app = Steps.SignUpByEmail();
            // Seeds a profile and a hidden geo entry under the auth user's id, so after verifying,
            // login skips profile creation.
            string id = FirebaseAuth.DefaultInstance.CurrentUser.UserId;
            Steps.Run(app, Steps.User(id, "Ada", Steps.Lat, Steps.Lon, false));
            app.Execute("verify ada@example.com");
            app.Execute("tap EmailSignUpController.Login");
            Steps.Fix(app, Steps.Lat, Steps.Lon);
            Assert.Contains("[LocationConsentController]", app.Execute("screen"));
            app.Execute("tap LocationConsentController.DeclineAndGoPrivate");
            Assert.Contains("[MapViewController]", app.Execute("screen"));
            Assert.Contains("\"isVisible\":false", Steps.Db("geo_users/" + id));
        }

        [Fact]
        public void OutdatedAppStopsAtTheVersionCheck()
        {
            var app = new HostSession();
            // A minimum version of 9.0 in config blocks the flow right after sign-in, and Back
            // does not leave that panel.
            app.Execute("db config/minimumVersion \"9.0\"");
            Steps.SignInWithFacebook(app);
            string screen = app.Execute("screen");
            Assert.Contains("[VersionCheckerController]", screen);
            Assert.Contains("Please update the app to version 9.0", screen);
            app.Execute("back");
            Assert.Contains("[VersionCheckerController]", app.Execute("screen"));
        }

        [Fact]
        public void LocationOffStartsAtTheOfflinePointAndAFailureShowsTheGpsErrorUntilItTimesOut()
        {
            // Location is disabled before the session starts. The stored point is then a fixed one
            // that differs from the Lat/Lon passed to Fix.
            var app = Steps.OnMap(app: new HostSession(beforeStart: () => Input.location.SetEnabledByUser(false)));
            Assert.Contains("\"l\":[42.27383,-71.809798]", Steps.Db("geo_users/" + Steps.Me()));

            // A fresh session, so the GPS failure is seen without any prior fixes.
            app = new HostSession();
            app.Execute("gps fail");
            app.Execute("wait 1");
            Assert.Contains("[GPSErrorController]", app.Execute("screen"));
            app.Execute("back");
            app.Execute("swipe left");
            // Neither Back nor a swipe dismisses the GPS error; only time does. It is shown after
            // 1 second and gone after 4 seconds in total.
            Assert.Contains("[GPSErrorController]", app.Execute("screen"));
            app.Execute("wait 3");
            Assert.DoesNotContain("[GPSErrorController]", app.Execute("screen"));
        }

        [Fact]
        public void BackKeyAndSwipeGoBackAPanel()
        {
            // The address "ada" never gets past the email form, and Back from there returns to
            // Welcome.
            var app = Steps.SignUpByEmail("ada");
            app.Execute("back");
            Assert.Contains("[WelcomeSignUpController]", app.Execute("screen"));
            app.Execute("tap WelcomeSignUpController.SignUpWithEmail");
            app.Execute("swipe left");
            Assert.Contains("[WelcomeSignUpController]", app.Execute("screen"));
        }

        [Fact]
        public void PushArrivingWhileOpenIsShownForAFewSeconds()
        {
            var app = Steps.SignInWithFacebook();
            // Title and body are split at '|' and shown on two lines of one notification, which
            // has gone within 5 seconds.
            app.Execute("push New reply|Bob: see you there");
            Assert.Contains("Notification: \"New reply\\nBob: see you there\"", app.Execute("screen"));
            app.Execute("wait 5");
            Assert.DoesNotContain("New reply", app.Execute("screen"));
        }

        [Fact]
        public void OfflineStartShowsTheRetryPanelUntilTheConnectionIsBack()
        {
            var app = new HostSession(offline: true);
            // The retry button is the first item listed under the connectivity panel.
            Assert.Contains("[InternetConnectivityController]\n  button retryButton", app.Execute("screen"));
            app.Execute("tap InternetConnectivityController.Retry");
            Assert.Contains("[InternetConnectivityController]", app.Execute("screen"));
            // Retrying works only once the network is back, and it then leads to the tutorial.
            app.Execute("net on");
            app.Execute("tap InternetConnectivityController.Retry");
            string screen = app.Execute("screen");
            Assert.DoesNotContain("[InternetConnectivityController]", screen);
            Assert.Contains("[TutorialController]", screen);
        }
    }
}
