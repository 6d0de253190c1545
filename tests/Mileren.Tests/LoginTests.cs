using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Mileren.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// Reads every entry's text on the app's thread through Phone.Run, in screen order, turning
        /// null into "" so an untouched field compares equal to "".
        /// </summary>
        string[] Fields => Phone.Screen().Where(i => i.Kind == "entry").Select(i => Phone.Run(() => ((Entry)i.Element).Text ?? "")).ToArray();

        /// <summary>
        /// Logs out through the More menu and confirms the prompt; the callers expect this to end
        /// on MainPage.
        /// </summary>
        void Logout()
        {
            Phone.Press("More");
            Phone.Choose("Logout");
            Phone.Answer(true);
        }

        [Fact]
        public void RememberMeKeepsTheFieldsAfterLogoutAndRestart()
        {
            Start();
            Phone.Tap("Remember Me");
            Phone.Type("Username", "ravi");
            Phone.Type("Password", "ravi123");
            Phone.Tap("Login");
            Logout();
            Assert.Equal("MainPage", Title);
            Assert.Equal(new[] { "ravi", "ravi123" }, Fields);

            // Quit and Start reuse the same DataDir, so the fields seen after the restart come
            // from the app's stored data.
            Phone.Quit();
            Start();
            Assert.Equal(new[] { "ravi", "ravi123" }, Fields);

            // Unticked, the next logout leaves the fields empty.
            Phone.Tap("Remember Me");
            Phone.Tap("Login");
            Logout();
            Assert.Equal(new[] { "", "" }, Fields);
            // After an unticked logout, the stored password reads back as null.
            Assert.Null(Phone.Run(() => Application.Current.Properties["password"]));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void LoginRefusesEmptyFieldsAndAWrongPassword()
        {
            Start();
            Phone.Tap("Login");
            Phone.Type("Username", "ravi");
            Phone.Tap("Login");
            // One toast for each refused tap: the first with both fields empty, the second with
            // only the username typed.
            Assert.Equal(new[] { "Please enter Username and Password.", "Please enter Username and Password." }, Phone.Toasts);

            Phone.Type("Password", "wrong");
            Phone.Tap("Login");
            var alert = Assert.IsType<AlertArguments>(Phone.Dialog);
            Assert.Equal("Invalid Credentials", alert.Title);
            Phone.Answer(true);
            Assert.Equal("MainPage", Title);
            // A refused login must not start the background service.
            Assert.DoesNotContain("[Service] started BackgroundService", Phone.LogLines);

            Phone.Quit();
            Start();
            Assert.Equal("MainPage", Title);
        }

        [Fact]
        public void ForgotPasswordNeedsAUsernameAndSendsTheRequest()
        {
            Start();
            Phone.Tap("Forgot Password?");
            Phone.Tap("Submit");
            Assert.Equal(new[] { "Please enter Username" }, Phone.Toasts);

            Phone.Type("Username", "nobody");
            Phone.Tap("Submit");
            Assert.Equal("Error", Assert.IsType<AlertArguments>(Phone.Dialog).Title);
            Phone.Answer(true);
            Assert.Equal(new[] { "nobody" }, Fields);

            Phone.Type("nobody", "ravi");
            Phone.Tap("Submit");
            var alert = Assert.IsType<AlertArguments>(Phone.Dialog);
            Assert.Equal("Success", alert.Title);
            Assert.Contains("ravi@mileren.example", alert.Message);
            Phone.Answer(true);
            // After a successful request the username field is emptied and the screen stays on
            // ForgotPassScreen.
            Assert.Equal(new[] { "" }, Fields);
            Assert.Equal("ForgotPassScreen", Title);
        }

        [Fact]
        public void CertificatePictureOpensTheCarouselAtItsCertificate()
        {
            Start();
            Phone.Tap("certificate_logo_5star");
            Assert.Equal("CertificatesScreen", Title);
            // The 5 Star logo opens the carousel on item 3 of 10, and the page title follows the
            // certificate shown.
            Assert.Equal("3/10", Phone.Find("", "carousel").Text);
            Assert.Equal("5 Star Ginning", Phone.CurrentPage.Title);

            Phone.Swipe();
            Assert.Equal("4/10", Phone.Find("", "carousel").Text);
            Assert.Equal("Star Export House", Phone.CurrentPage.Title);

            Phone.Back();
            Assert.Equal("MainPage", Title);
            Assert.Empty(Phone.Errors);
        }
    }
}
