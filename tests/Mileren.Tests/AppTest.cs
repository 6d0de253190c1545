using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Mileren.DeviceHost;
using Mileren.Server;
using Xunit;

// One phone at a time: the app's state (Application.Current, MessagingCenter, the data folder) is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mileren.Tests
{
    /// <summary>The server stand-in on a free loopback port, shared by all tests; the app is pointed at it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        readonly WebApplication _Server = ServerHost.Start(0);

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("MILEREN_API_URL", ServerHost.Url(_Server));
        }

        public void Dispose() => _Server.StopAsync().Wait();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// A fresh install for each test: the app starts through its launcher activity on the device,
    /// with a new app-data folder.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected readonly Phone Phone = new Phone();
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "mileren-test-" + Guid.NewGuid().ToString("N"));

        protected void Start() => Phone.Start(DataDir);

        /// <summary>Starts the app and logs in; the first sync has ended when this returns.</summary>
        protected void Login(string username, string password)
        {
            Start();
            Phone.Type("Username", username);
            Phone.Type("Password", password);
            Phone.Tap("Login");
        }

        protected string Title => Phone.CurrentPage.GetType().Name;

        public void Dispose()
        {
            Phone.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
