/*
 * Android launch activity for the shared Forms app: it sets the tab and toolbar layouts and
 * notification icon, initializes Forms and the UI plugins, subscribes to start and stop messages
 * that control a background service, then loads the shared App. The subscriptions are made before
 * LoadApplication, so messages sent while App starts up are already handled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Mileren.Messages;
using Mileren.Resx;
using Mileren.Droid.Services;

using Plugin.LocalNotifications;

namespace Mileren.Droid
{
    /// <summary>
    /// Handling orientation and screen-size changes here keeps rotation from recreating the
    /// activity, so OnCreate and its subscriptions are not rerun.
    /// </summary>
    [Activity(Label = "G-Force", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Both layouts are assigned before base.OnCreate, which reads them.
            TabLayoutResource = Resource.Layout.tabs;
            ToolbarResource = Resource.Layout.toolbar;

            // Set before any notification is shown by the start handler below.
            LocalNotificationsImplementation.NotificationIconId = Resource.Drawable.Icon_Notification;
            base.OnCreate(bundle);

            //UI
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            Acr.UserDialogs.UserDialogs.Init(this);
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();

            //Services
            WireUpLongRunningTask();            
            LoadApplication(new App());
        }

        private void WireUpLongRunningTask()
        {
            global::Xamarin.Forms.MessagingCenter.Subscribe<StartServiceMessage>(this, "StartServiceMessage", (message) =>
            {
                //SYNC
                var intent = new Intent(this, typeof(BackgroundService));
                // The notification uses id 1.
                this.StartService(intent);
                CrossLocalNotifications.Current.Show(AppResources.Lbl_AppName, AppResources.Msg_SyncingRecords, 1);
            });

            global::Xamarin.Forms.MessagingCenter.Subscribe<StopServiceMessage>(this, "StopServiceMessage", (message) =>
            {
                //SYNC
                var intent = new Intent(this, typeof(BackgroundService));
                // Stopping the service leaves the start notification in place.
                this.StopService(intent);

            });
        }





    }
}
