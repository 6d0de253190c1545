/*
 * Startup routing tests. A fresh Start shows the login page when no one is logged in, the
 * dashboard once a login has completed, and the password-change screen while a first-login change
 * is pending. Quit followed by Start acts as a restart, so each check after it shows that the
 * state was kept.
 */
using Xunit;

namespace Mileren.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void LoggedOutStartsOnLoginAndLoggedInRestartsOnDashboard()
        {
            Start();
            Assert.Equal("MainPage", Title);

            Phone.Type("Username", "admin");
            Phone.Type("Password", "admin123");
            Phone.Tap("Login");
            Assert.Equal("DashboardScreen", Title);
            // By the time the dashboard shows, the background service has already logged its stop.
            Assert.Contains("[Service] stopped BackgroundService", Phone.LogLines);

            Phone.Quit();
            Start();
            Assert.Equal("DashboardScreen", Title);
        }

        [Fact]
        public void PendingFirstLoginMustChangeThePasswordBeforeTheDashboard()
        {
            // The only test that may use anil: the server keeps the changed password.
            Login("anil", "anil123");
            Assert.Equal("ChangePasswordScreen", Title);
            Phone.Quit();
            Start();
            Assert.Equal("ChangePasswordScreen", Title);

            // Each bad pair gets its own toast and stays on the screen: blank, then mismatched,
            // then shorter than six characters.
            Update(" ", " ");
            Update("anil456", "anil457");
            Update("abc", "abc");
            Assert.Equal(new[] { "Please enter Password and Confirm Password.", "Password Mismatch", "Password should be minimum of 6 digits." }, Phone.Toasts);
            Assert.Equal("ChangePasswordScreen", Title);

            Update("anil456", "anil456");
            Assert.Equal("DashboardScreen", Title);
            Phone.Quit();
            Start();
            Assert.Equal("DashboardScreen", Title);
            Assert.Empty(Phone.Errors);
        }

        /// <summary>
        /// Fields are addressed by position, 2 and 3, not by their labels.
        /// </summary>
        void Update(string password, string confirm)
        {
            Phone.Type(2, password);
            Phone.Type(3, confirm);
            Phone.Tap("Update");
        }
    }
}
