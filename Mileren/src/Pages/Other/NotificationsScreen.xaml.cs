/*
 * Shows the stored notifications for the current ERP code, newest first, each with an icon file
 * and a relative-day label. The constructor builds the page, takes the database instance and then
 * calls SetupData, which queries, projects and binds the rows to listView. StartDateTime is
 * captured once per load and shared by every day-label calculation. Row selection is cleared at
 * once.
 */
using System;
using System.Linq;
using Mileren.Database;
using Mileren.Models;
using Mileren.Other;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Other
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsScreen : ContentPage
    {
        DatabaseClass db;

        DateTime StartDateTime;

        public NotificationsScreen()
        {
            InitializeComponent();
            db = App.GetDbInstance();
            SetupData();
        }

        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, and this
            // guard ends that second call.
            if (e.SelectedItem == null)
            {
                return;
            }
            ((ListView)sender).SelectedItem = null;
        }

        private void SetupData()
        {
            try
            {
                // Must be set before the projection runs, because CalculateDays measures every row
                // against it.
                StartDateTime = DateTime.Now;
                var erpCode = AppSettings.GetErpCode();
                
                var listItems = db.GetItems<Notification>(x => x.ERP_Code == erpCode).Select(x => new
                {
                    title = x.title,
                    body = x.body,
                    created = x.created,
                    action = CalculateDisplayIcons(x.action),
                    days = CalculateDays(x.created)
                }).OrderByDescending(x => x.created);

                this.listView.ItemsSource = listItems;
            }
            catch(Exception ex)
            {
                // On failure the exception is only logged, and the list keeps whatever it showed
                // before.
                UtilsExceptionLogger.LogException(ex.ToString());
            }
        }

        private string CalculateDisplayIcons(string action)
        {
            var returnString = "notification.png";
            // Any other or null action code keeps the default icon.
            switch (action)
            {
                case "1":
                    returnString = "icc_dispacte.png";
                    break;
                case "2":
                    returnString = "icc_pending_order.png";
                    break;
                case "3":
                    returnString = "icc_recievable.png";
                    break;
            }
            return returnString;
        }

        private string CalculateDays(DateTime EndDateTime)
        {
            var returnString = "";
            // TimeSpan.Days counts only whole days, so an item created 30 hours before
            // StartDateTime gives 1, "Yesterday", and one created 23 hours before gives 0,
            // "Today".
            var totalDaysDifference = (StartDateTime - EndDateTime).Days;
            switch(totalDaysDifference)
            {
                case 0:
                    returnString = "Today";
                    break;
                case 1:
                    returnString = "Yesterday";
                    break;
                default:
                    returnString = totalDaysDifference+" days ago";
                    break;
            }
            return returnString;
        }
    }
}
