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
            Assert.Contains("[Service] stopped BackgroundService", Phone.LogLines);

            Phone.Quit();
            Start();
            Assert.Equal("DashboardScreen", Title);
        }
    }
}
