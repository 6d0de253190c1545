/*
 * Backs a login page. When the remember-me flag is saved in app settings, it refills the username
 * and password. A bound checkbox toggles that flag and swaps its image. On login it builds a JSON
 * body under a "User" key and posts it through ApiManager. After a successful login it replaces
 * the app's main page, then saves the flag and either stores the current password or clears it, so
 * the next instance starts from the choice made at that login.
 */
using Mileren.Database;
using Mileren.Other;
using Mileren.Pages;
using Mileren.Pages.Other;
using Mileren.WebService;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        string _Username;
        string _Password;
        string _CheckboxImg;
        double _ImageHeight = 150, _ImageWidth = 150;
        /// <summary>
        /// Remember-me choice. It is read from settings in the constructor, flipped by
        /// RememberMeCommand, and written back only after a successful login.
        /// </summary>
        private bool IsRememberMe;

        public LoginViewModel(INavigation _navigation)
        {
            navigation = _navigation;

            // The saved flag decides whether credentials are prefilled, and both branches set a
            // checkbox image so the view always has one to show.
            IsRememberMe = AppSettings.LoadAppProperty<bool>(AppSettings.REMEMBER_ME);

            if (IsRememberMe)
            {
                Username = AppSettings.GetUsername();
                Password = AppSettings.LoadAppProperty<string>(AppSettings.PASSWORD);
                CheckboxImg = "ic_checkbox.png";
            }
            else
            {
                CheckboxImg = "ic_checkbox_outline.png";
            }
        }

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                _Username = value;
                OnPropertyChanged("Username");
            }

        }

        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }

        }

        public double ImageHeight
        {
            get
            {
                return _ImageHeight;
            }

            set
            {
                _ImageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        public double ImageWidth
        {
            get
            {
                return _ImageWidth;
            }

            set
            {
                _ImageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }

        public string CheckboxImg
        {
            get
            {
                return _CheckboxImg;
            }
            set
            {
                _CheckboxImg = value;
                OnPropertyChanged("CheckboxImg");
            }
        }

        /// <summary>
        /// A new Command is built on every get. The string "RememberMe" toggles the flag and the
        /// checkbox image together. Any other non-null parameter is passed through Convert.ToInt32
        /// to CertificatesScreen, so it must be numeric or the conversion throws. A null parameter
        /// does nothing.
        /// </summary>
        public Command RememberMeCommand
        {
            get
            {
                return new Command(obj =>
                {
                    if (obj != null)
                    {
                        if (obj.ToString() == "RememberMe")
                        {
                            if (IsRememberMe)
                            {
                                IsRememberMe = false;
                                CheckboxImg = "ic_checkbox_outline.png";
                            }
                            else
                            {
                                IsRememberMe = true;
                                CheckboxImg = "ic_checkbox.png";
                            }
                        }
                        else
                        {
                            Navigation.PushAsync(new CertificatesScreen(Convert.ToInt32(obj)));
                        }
                    }
                });
            }
        }


        public Command LoginButtonCommand
        {
            get
            {
                return new Command(async obj => { await LoginRequest(); });
            }
        }

        /// <summary>
        /// If either field is null or empty, the user only gets a toast. Otherwise the credentials
        /// and device details are nested under "User", and navigation runs only when ApiManager
        /// reports success. A failed login leaves every field unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task LoginRequest()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                UtilsFunctions.ToastMsgLong("Please enter Username and Password.");
            }
            else
            {

                JObject loginRequestObj = new JObject();
                loginRequestObj.Add("username", Username);
                loginRequestObj.Add("password", Password);
                loginRequestObj.Add("MobileMacId", "");
                loginRequestObj.Add("device_type", UtilsConstants.GetDeviceType());
                loginRequestObj.Add("device_info", UtilsDeviceNUpdate.GetDeviceDetails());

                JObject param = new JObject();
                param.Add("User", loginRequestObj);

                bool loggedIn = await ApiManager.LoginRequest("/users/mobile_login_1.json", param);
                if (loggedIn)
                {
                    NavigateAfterLoginAsync();
                }
            }
        }

        /// <summary>
        /// The page switch happens before the settings writes. When remember-me is off, the
        /// password key is saved as null rather than keeping the old value, so the next constructor
        /// finds nothing to prefill.
        /// </summary>
        private async void NavigateAfterLoginAsync()
        {
            // When IsFirstLogin returns false the user goes to ChangePasswordScreen, otherwise to
            // DashboardScreen. Either way MainPage is replaced with a new NavigationPage, so the
            // login page is no longer on the stack.
            if (!AppSettings.IsFirstLogin(AppSettings.IS_FIRST_LOGIN))
            {
                //Navigating to ChangePasswordScreen
                App.Current.MainPage = new NavigationPage(new ChangePasswordScreen());
            }
            else
            {
                //Navigating to Dashboard
                App.Current.MainPage = new NavigationPage(new DashboardScreen());
            }

            await AppSettings.SaveAppProperty(AppSettings.REMEMBER_ME, IsRememberMe);
            if (IsRememberMe)
            {
                await AppSettings.SaveAppProperty(AppSettings.PASSWORD, Password);
            }
            else
            {
                await AppSettings.SaveAppProperty<string>(AppSettings.PASSWORD, null);
            }
        }
    }
}
