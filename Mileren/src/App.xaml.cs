/*
 * Chooses the app's first screen from saved login settings, and lazily builds one shared database
 * connection whose tables are created the first time it is requested. The constructor reads the
 * logged-in flag and the first-login check to pick one of three start pages, each wrapped in a
 * NavigationPage. GetDbInstance is static, so any page can call it, and every call after the first
 * returns the same instance.
 */
using Mileren.Database;
using Mileren.Models;
using Mileren.Pages;
using Mileren.Pages.Other;
using Mileren.WebService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Mileren
{
    public partial class App : Application
    {
        /// <summary>
        /// Stays null until GetDbInstance first runs, then holds the connection for the app's
        /// lifetime.
        /// </summary>
        private static DatabaseClass _instance;

        public App()
        {
            InitializeComponent();

            // A user who is not logged in gets the start page. A logged-in user gets the
            // change-password screen when IsFirstLogin returns false, and the dashboard otherwise.
            if (AppSettings.LoadAppProperty<bool>(AppSettings.IS_LOGGED_IN))
            {
                if (!AppSettings.IsFirstLogin(AppSettings.IS_FIRST_LOGIN))
                {
                    MainPage = new NavigationPage(new ChangePasswordScreen());
                }
                else
                {
                    MainPage = new NavigationPage(new DashboardScreen());
                }
            }
            else
            {
                MainPage = new NavigationPage(new MainPage());
            }
        }

        public static DatabaseClass GetDbInstance()
        {
            if (_instance == null)
            {
                _instance = new DatabaseClass(DatabaseClass.DB_NAME);

                // Tables are created only while the instance is first built, so later calls skip
                // this whole block.
                _instance.CreateTable<OrderModel>();
                _instance.CreateTable<Ageing>();
                _instance.CreateTable<Dispatches>();
                _instance.CreateTable<Customer>();
                _instance.CreateTable<ItemMaster>();
                _instance.CreateTable<SalesPerson>();
                _instance.CreateTable<Costs>();
                _instance.CreateTable<PaymentTerms>();
                _instance.CreateTable<Freight>();
                _instance.CreateTable<AvailableStock>();
                _instance.CreateTable<Notification>();

                _instance.CreateTable<User>();
            }

            return _instance;
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }
    }
}
