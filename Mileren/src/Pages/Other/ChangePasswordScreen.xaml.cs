/*
 * Lets a user set a new password by checking the two entries, sending them with the stored user
 * id, and moving to the dashboard on success. Each button tap runs the checks in order and shows a
 * toast for the first one that fails. Only when all checks pass is a request built and awaited.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Mileren.Database;
using Mileren.Other;
using Mileren.Resx;
using Mileren.WebService;

namespace Mileren.Pages.Other
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordScreen : ContentPage
    {
        public ChangePasswordScreen()
        {
            this.InitializeComponent();
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            ChangePassRequest();
        }

        async void ChangePassRequest()
        {
            // A null Text becomes "", and trimming makes input of only spaces count as empty.
            var password = Entry_Password.Text?.Trim() ?? "";
            var confirmpassword = Entry_ConfirmPassword.Text?.Trim() ?? "";
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(confirmpassword))
            {
                UtilsFunctions.ToastMsgLong("Please enter Password and Confirm Password.");
            }
            else if (password != confirmpassword)
            {
                UtilsFunctions.ToastMsgLong("Password Mismatch");
            }
            else if (password.Length < 6)
            {
                // Length counts any characters, so "abc123" passes.
                UtilsFunctions.ToastMsgLong("Password should be minimum of 6 digits.");
            }
            else
            {
                JObject jObjectUser = new JObject();
                jObjectUser.Add("id", AppSettings.GetUserId());
                jObjectUser.Add("password", password);
                jObjectUser.Add("confirm_password", confirmpassword);

                // Fields are nested under a "User" key, giving
                // {"User":{"id":...,"password":...,"confirm_password":...}}.
                JObject data = new JObject();
                data.Add("User", jObjectUser);


                // On a false result this method shows nothing and the page stays open with its
                // entries unchanged.
                if (await ApiManager.ChangePasswordRequest("/users/mobile_first_login_change_password.json", data))
                {
                    // Replacing MainPage instead of pushing drops this screen from history, so
                    // Back cannot return to it.
                    Application.Current.MainPage = new NavigationPage(new DashboardScreen());

                }
            }
        }
    }
}
