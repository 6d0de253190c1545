/*
 * Backs the login page: it binds a LoginViewModel that gets this page's navigation, makes the
 * forgot-password label open ForgotPassScreen, and sizes mainGrid to a 5:1 width-to-height ratio
 * whenever the page is resized.
 */
using Mileren.Pages.Other;
using Mileren.ViewModels;
using Xamarin.Forms;

namespace Mileren
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            // The view model gets this page's Navigation so it can push pages itself.
            BindingContext = new LoginViewModel(this.Navigation);



            lbl_forgotPass.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new ForgotPassScreen());
                })
            });

        }

        protected override void OnSizeAllocated(double width, double height)
        {

            base.OnSizeAllocated(width, height);
            
            // Keeps mainGrid at a 5:1 ratio: width 400 and height 800 give 4000 > 400, so
            // HeightRequest becomes 80; otherwise the width is capped at five times the height.
            if (5 * height > 1 * width)
                mainGrid.HeightRequest = 0.2 * width;
            else
                mainGrid.WidthRequest = 5 * height;

        }

    }
}
