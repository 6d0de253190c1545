using System;
using System.Threading.Tasks;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Messages;
using Mileren.Pages.Other;
using Mileren.Resx;
using Mileren.Services;
using Xamarin.Forms;

namespace Mileren.Other
{
    /// <summary>
    /// The dashboard's sync check, tile gating and "More" menu.
    /// </summary>
    public class UtilsDashboardScreen
    {
        public UtilsDashboardScreen()
        {
        }

        /// <summary>
        /// Starts the sync when the data was never synced or was synced on an earlier day
        /// (LAST_SYNC_DATE is yyyy-MM-dd, so the text compares like the date).
        /// </summary>
        public void CheckSyncRecords()
        {
            string lastSyncDate = AppSettings.LoadAppProperty<String>(AppSettings.LAST_SYNC_DATE);
            if (String.IsNullOrEmpty(lastSyncDate) || String.CompareOrdinal(lastSyncDate, UtilsFunctions.GetCurrentDate()) < 0)
            {
                StartSync();
            }
        }

        /// <summary>
        /// True while the data behind the tile is syncing: the reports also need the master data
        /// they join to; Instaquote and QA specification need the cost data.
        /// </summary>
        public bool IsRecordSyncing(SyncType syncType)
        {
            switch (syncType)
            {
                case SyncType.INSTA_QUOTE:
                case SyncType.QA_SPECIFICATION:
                    return SyncRecordsService.IsSyncing(SyncType.INSTA_QUOTE_DATA);
                case SyncType.ORDER:
                case SyncType.DISPATCHES:
                case SyncType.AGEING:
                    return SyncRecordsService.IsSyncing(syncType) || SyncRecordsService.IsSyncing(SyncType.MASTER_DATA);
                default:
                    return SyncRecordsService.IsSyncing(syncType);
            }
        }

        public async Task ShowOptionMenuDialog()
        {
            Page page = Application.Current.MainPage;
            if (page is NavigationPage navigationPage)
            {
                page = navigationPage.CurrentPage;
            }

            string action = await page.DisplayActionSheet(null, AppResources.Lbl_Cancel, null,
                AppResources.Lbl_Notifications, AppResources.Lbl_Settings, AppResources.Lbl_ChangePassword,
                AppResources.Lbl_SyncingRecordsTitle, AppResources.Lbl_Logout);

            // Neither a second sync nor a logout may start while the data is syncing.
            if (SyncRecordsService.IsRunning && (action == AppResources.Lbl_SyncingRecordsTitle || action == AppResources.Lbl_Logout))
            {
                await page.DisplayAlert(AppResources.Lbl_SyncingRecordsTitle, AppResources.Msg_SyncingRecordsMsg, AppResources.Msg_Ok);
            }
            else if (action == AppResources.Lbl_Notifications)
            {
                await page.Navigation.PushAsync(new NotificationsScreen());
            }
            else if (action == AppResources.Lbl_Settings)
            {
                await page.Navigation.PushAsync(new SettingsScreen());
            }
            else if (action == AppResources.Lbl_ChangePassword)
            {
                await page.Navigation.PushAsync(new ChangePasswordScreen());
            }
            else if (action == AppResources.Lbl_SyncingRecordsTitle)
            {
                StartSync();
            }
            else if (action == AppResources.Lbl_Logout)
            {
                if (await page.DisplayAlert(AppResources.Lbl_Logout, AppResources.Msg_Logout, AppResources.Lbl_Yes, AppResources.Lbl_No))
                {
                    // The next login, maybe as another user, syncs again even on the same day.
                    Application.Current.Properties.Remove(AppSettings.LAST_SYNC_DATE);
                    AppSettings.ClearLogin();
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }
            }
        }

        void StartSync()
        {
            if (!SyncRecordsService.IsRunning)
            {
                MessagingCenter.Send(new StartServiceMessage(), "StartServiceMessage");
            }
        }
    }
}
