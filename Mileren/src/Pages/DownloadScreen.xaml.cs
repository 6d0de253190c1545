/*
 * Builds an info page whose tappable frames open a stock screen or external brochure links, and
 * whose web views show embedded maps and a video. The constructor loads the XAML and then calls
 * setUpViews, which reads app settings to hide frames whose links or menu are unavailable. It then
 * attaches tap handlers that read the path fields at tap time, and finally queues the web view
 * HTML on the main thread. Every handler and setup step logs exceptions to the console instead of
 * letting them propagate.
 */
using System;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Pages.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadScreen : ContentPage
    {
        /// <summary>
        /// Link targets are read by the tap handlers at tap time; a null or blank value hides the
        /// matching frame in setUpViews.
        /// </summary>
        string soldadexNewsLetterPath;
        string gimabioPath;
        string soldadexPath;

        public DownloadScreen()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it reads the named frames that the XAML
            // creates.
            setUpViews();

            Frame_AvailableStocks.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    try
                    {
                        // Concatenating with an empty string turns the enum into its name so it
                        // can be compared with the stored setting; the DGCSP line gets the
                        // web-based stock screen, and any other line gets the native one.
                        if (AppSettings.GetProductLine().Equals(ProductLine.DGCSP + ""))
                        {
                            await Navigation.PushAsync(new AvailableStocksWebScreen());
                        }
                        else
                        {
                            await Navigation.PushAsync(new AvailableStocksScreen());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Navigation failures are only logged, so a failed tap does not crash the
                        // page.
                        Console.WriteLine(ex.ToString());
                    }
                })
            });

            Frame_SoldadexNewsletter.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    openURL(soldadexNewsLetterPath);
                })
            });

            Frame_GIMAbioBrochure.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    openURL(gimabioPath);
                })
            });

            Frame_SoldadexBrochure.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    openURL(soldadexPath);
                })
            });

            // Runs on the main thread after being queued; the five setups share one try, so an
            // exception in one skips every setup after it.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    setUpWebViewLocation();
                    setUpWebViewSpinner();
                    setUpWebViewWeaving();
                    setUpWebViewProcessing();
                    setUpWebViewYouTube();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });
        }

        private void openURL(string url)
        {
            try
            {
                // new Uri throws on a null or relative string; the catch turns that into a console
                // log and the tap does nothing.
                Device.OpenUri(new Uri(url));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void setUpViews()
        {
            // The stocks frame is hidden only when the product line is not DGCSP and the menu is
            // disabled; DGCSP always keeps it visible.
            if (!AppSettings.GetProductLine().Equals(ProductLine.DGCSP + ""))
            {
                if (AppSettings.IsDisableMenu())
                {
                    Frame_AvailableStocks.IsVisible = false;
                }
            }

            // Of the three path fields, only this one is assigned, from stored app properties.
            soldadexPath = AppSettings.LoadAppProperty<String>(AppSettings.BROCHURE_PATH);

            // Each frame is hidden when its path is null, empty or whitespace, so its link frame
            // does not appear with nothing to open.
            if (string.IsNullOrWhiteSpace(soldadexNewsLetterPath))
            {
                Frame_SoldadexNewsletter.IsVisible = false;
            }

            if (string.IsNullOrWhiteSpace(gimabioPath))
            {
                Frame_GIMAbioBrochure.IsVisible = false;
            }

            if (string.IsNullOrWhiteSpace(soldadexPath))
            {
                Frame_SoldadexBrochure.IsVisible = false;
            }
        }

        private void setUpWebViewLocation()
        {
            // The body has zero margin and padding and the iframe is full width and 220 high, so
            // the embed fills the web view edge to edge; the same wrapper is used by the other
            // setups below.
            string html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m18!1m12!1m3!1d3735.902324158495!2d78.8319951!3d20.551177000000003!2m3!1f0!2f0!3f0!3m2!1i1024!2i768!4f13.1!3m3!1m2!1s0x3bd37aae0e6d9b17%3A0x64cfa40c03433d69!2sMileren+Industries+Pvt.+Ltd.%2CHinganghat!5e0!3m2!1sen!2sin!4v1471609946924\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            webViewMap.Source = new HtmlWebViewSource
            {
                Html = html
            };
        }

        private void setUpWebViewSpinner()
        {
            string html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!3m2!1sen!2sin!4v1438350079326!6m8!1m7!1snoHjoUMWG5cAAAQqznFXbA!2m2!1d20.532632!2d78.791071!3f269.75!4f8.760000000000005!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            webViewStreet1.Source = new HtmlWebViewSource
            {
                Html = html
            };
        }

        private void setUpWebViewWeaving()
        {
            string html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!3m2!1sen!2sin!4v1438400179080!6m8!1m7!1sFs4oINT26q4AAAQqz_uRlQ!2m2!1d20.534132!2d78.788467!3f276!4f0!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            webViewStreet2.Source = new HtmlWebViewSource
            {
                Html = html
            };
        }

        private void setUpWebViewProcessing()
        {
            string html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!4v1498901643411!6m8!1m7!1sF%3A-QTXFFEaMRms%2FWSmHqElpqlI%2FAAAAAAAA3LA%2FhdGfpDtM16MhQe0Kbkx8JIx12QKwa-nxQCLIB!2m2!1d22.7123377886441!2d72.4389344837649!3f0!4f0!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            webViewStreet3.Source = new HtmlWebViewSource
            {
                Html = html
            };
        }

        private void setUpWebViewYouTube()
        {
            // The embed URL asks for autoplay, so playback may start as soon as the page loads,
            // depending on the web view.
            string html = "<body style=\"margin: 0; padding: 0\"><iframe width=\"100%\" height=\"220\" src=\"https://www.youtube.com/embed/x7PCN6CpEpk?autoplay=1\" frameborder=\"0\" allowfullscreen></iframe></body>";
            webViewYouTube.Source = new HtmlWebViewSource
            {
                Html = html
            };
        }
    }
}
