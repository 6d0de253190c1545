using System;
using Mileren.Database;
using Mileren.Resx;
using Xamarin.Forms;

namespace Mileren.Other
{
    public class UtilsDeviceNUpdate
    {
        private const string STORE_URL = "https://play.google.com/store/apps/details?id=com.mileren.gforce";

        /// <summary>
        /// Platform, OS version and device name, sent with the login request.
        /// </summary>
        public static string GetDeviceDetails()
        {
            return Device.RuntimePlatform + "; " + Environment.OSVersion + "; " + Environment.MachineName;
        }

        /// <summary>
        /// Offers the update when the server's app version (stored by the sync) is newer than this
        /// app's own, the version of the Mileren assembly; accepting opens the store page.
        /// </summary>
        public static void CheckShowNewUpdateDialog()
        {
            string serverVersion = AppSettings.LoadAppProperty<object>(AppSettings.SERVER_APP_VERSION)?.ToString();
            if (Version.TryParse(serverVersion, out Version server) && server > typeof(UtilsDeviceNUpdate).Assembly.GetName().Version)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert("New Update", "Version " + serverVersion + " is available. Update now?", AppResources.Lbl_Yes, AppResources.Lbl_No))
                    {
                        Device.OpenUri(new Uri(STORE_URL));
                    }
                });
            }
        }
    }
}
