using chat.host;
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
    }
}
