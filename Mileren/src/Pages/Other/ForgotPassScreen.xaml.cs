/*
 * Lets a user request a password reset by username: a button click checks the entry, wraps it in
 * nested JSON and posts it through ApiManager, clearing the field only when that call returns
 * true.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System;
using Mileren.WebService;
using Mileren.Resx;
using Mileren.Other;
using Newtonsoft.Json.Linq;

namespace Mileren.Pages.Other
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassScreen : ContentPage
    {
        public ForgotPassScreen()
        {
            InitializeComponent();
        }

        private void Btn_Submit_Clicked(object sender, EventArgs e)
        {
            ForgotPassRequest();
        }

        private async void ForgotPassRequest()
        {
            // A null or empty username shows a toast and sends no request.
            if (string.IsNullOrEmpty(Entry_Username.Text))
            {
                UtilsFunctions.ToastMsgLong("Please enter Username");
                return;
            }

            JObject obj_user = new JObject();
            obj_user.Add("username", Entry_Username.Text);

            // The body sent is {"User": {"username": "<entered text>"}}.
            JObject obj_userobj = new JObject();
            obj_userobj.Add("User", obj_user);

            if (await ApiManager.ForgotPassRequest("/users/mobile_forgot_request_to_admin.json", obj_userobj))
            {
                Entry_Username.Text = "";
            }
        }
    }
}
