/*
 * Builds a list page with one stock entry and any brochures saved in app settings, and fills five
 * web views with embedded iframe pages. The constructor wires the selection handler and loads the
 * data. Tapping the stock row opens one of two stock screens, depending on the stored product
 * line. Tapping a brochure row opens its URL outside the app. Errors in loading or tapping are
 * caught and logged, so the page still opens with whatever was set before the failure.
 */
using System;
using System.Collections.Generic;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Pages.Reports;
using Mileren.Resx;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class DownloadScreenNew : ContentPage
    {
        public DownloadScreenNew()
        {
            // The generated fields such as listView only exist after InitializeComponent, so it
            // must run before the handler is attached and the data is set.
            InitializeComponent();

            listView.ItemSelected += listView_ItemSelected;
            SetUpViewData();
        }

        async void listView_ItemSelected( object sender, SelectedItemChangedEventArgs e )
        {
            if ( e.SelectedItem == null )
            {
                return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            }
            // Clearing the selection lets the same row be tapped again; it raises ItemSelected
            // once more with null, which the guard above ignores.
            listView.SelectedItem = null;
            try
            {
                // A row that is not a NameValueModel throws here; the catch below logs it and
                // nothing opens.
                var selectedItem = ( NameValueModel ) e.SelectedItem;
                // The stock row is found by its localized label, so any brochure whose Name
                // matches that label is treated as the stock row too.
                if ( selectedItem.Name == AppResources.Lbl_AvailableStock )
                {
                    // Appending "" turns the enum value into its name, which is compared with the
                    // stored product line string; a null product line throws and is logged by the
                    // catch.
                    if ( AppSettings.GetProductLine(  ).Equals( ProductLine.DGCSP + "" ) )
                    {
                        await Navigation.PushAsync( new AvailableStocksWebScreen(  ) );
                        return;
                    }

                    await Navigation.PushAsync( new AvailableStocksScreen(  ) );
                    return;
                }

                if ( !String.IsNullOrWhiteSpace( selectedItem.Url ) )
                {
                    // Brochure rows without a URL do nothing when tapped.
                    openURL( selectedItem.Url );
                }
            }
            catch ( Exception exception )
            {
                UtilsExceptionLogger.LogException( exception );
            }
        }

        // Set up data
        void SetUpViewData()
        {
            try
            {
                // The stock row is placed first, which is the index the removal below depends on.
                IList<NameValueModel> dataList = new List<NameValueModel>
                {
                    new NameValueModel
                    {
                        Name = AppResources.Lbl_AvailableStock,
                        Image = "ic_arrow_right.png"
                    },
                };

                // For product lines other than DGCSP, a disabled menu drops the stock row, leaving
                // only brochures; DGCSP always keeps it.
                if ( !AppSettings.GetProductLine(  ).Equals( ProductLine.DGCSP + "" ) && AppSettings.IsDisableMenu( ) )
                {
                    dataList.RemoveAt( 0 );
                }

                // Brochures are stored as a JSON array of NameValueModel; a null value means none
                // were saved, and the list holds only the stock row if it was kept.
                var serverBrochures = AppSettings.LoadAppProperty<String>( AppSettings.BROCHURE_PATH );
                if ( serverBrochures != null )
                {
                    var brochures = JsonConvert.DeserializeObject<IList<NameValueModel>>( serverBrochures );
                    // AddRange returns the combined list, so its result replaces dataList rather
                    // than changing it in place.
                    dataList = UtilsGenerics.AddRange( dataList, brochures );
                }

                // If deserializing the brochures throws, this line is skipped and the list view
                // keeps its previous source.
                listView.ItemsSource = dataList;

            }
            catch ( Exception exception )
            {
                UtilsExceptionLogger.LogException( exception );
            }

            // The five web views are filled on the main thread once the page is built; a failure in
            // one skips the rest, since they share one try block, and the error only reaches the
            // console, not the exception logger.
            Device.BeginInvokeOnMainThread( () =>
            {
                try
                {
                    setUpWebViewLocation( );
                    setUpWebViewSpinner( );
                    setUpWebViewWeaving( );
                    setUpWebViewProcessing( );
                    setUpWebViewYouTube( );
                }
                catch ( Exception exp )
                {
                    Console.WriteLine( exp.ToString( ) );
                }
            } );
        }


        // Open URL
        void openURL( string url )
        {
            try
            {
                // A relative or malformed URL makes the Uri constructor throw; the error only
                // reaches the console and the tap does nothing.
                Device.OpenUri( new Uri( url ) );

            }
            catch ( Exception e )
            {
                Console.WriteLine( e.ToString( ) );
            }
        }

        // Set up Web View
        void setUpWebViewLocation()
        {
            // Each web view gets an HTML body with no margin and a single iframe 100% wide and 220
            // high, passed as inline HTML rather than a URL.
            var html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m18!1m12!1m3!1d3735.902324158495!2d78.8319951!3d20.551177000000003!2m3!1f0!2f0!3f0!3m2!1i1024!2i768!4f13.1!3m3!1m2!1s0x3bd37aae0e6d9b17%3A0x64cfa40c03433d69!2sMileren+Industries+Pvt.+Ltd.%2CHinganghat!5e0!3m2!1sen!2sin!4v1471609946924\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            HtmlWebViewSource htmlSource = new HtmlWebViewSource( );
            htmlSource.Html = html;
            webViewMap.Source = htmlSource;
        }

        // Set up Web View
        void setUpWebViewSpinner()
        {
            var html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!3m2!1sen!2sin!4v1438350079326!6m8!1m7!1snoHjoUMWG5cAAAQqznFXbA!2m2!1d20.532632!2d78.791071!3f269.75!4f8.760000000000005!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            HtmlWebViewSource htmlSource = new HtmlWebViewSource( );
            htmlSource.Html = html;
            // Same pattern as the location view, aimed at the webViewStreet1 control.
            webViewStreet1.Source = htmlSource;
        }

        // Set up Web View
        void setUpWebViewWeaving()
        {
            var html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!3m2!1sen!2sin!4v1438400179080!6m8!1m7!1sFs4oINT26q4AAAQqz_uRlQ!2m2!1d20.534132!2d78.788467!3f276!4f0!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            HtmlWebViewSource htmlSource = new HtmlWebViewSource( );
            htmlSource.Html = html;
            // Same pattern, filling webViewStreet2.
            webViewStreet2.Source = htmlSource;
        }

        // Set up Web View
        void setUpWebViewProcessing()
        {
            var html = "<body style=\"margin: 0; padding: 0\"><iframe src=\"https://www.google.com/maps/embed?pb=!1m0!4v1498901643411!6m8!1m7!1sF%3A-QTXFFEaMRms%2FWSmHqElpqlI%2FAAAAAAAA3LA%2FhdGfpDtM16MhQe0Kbkx8JIx12QKwa-nxQCLIB!2m2!1d22.7123377886441!2d72.4389344837649!3f0!4f0!5f0.7820865974627469\" width=\"100%\" height=\"220\" frameborder=\"0\" style=\"border:0\" allowfullscreen></iframe></body>";
            HtmlWebViewSource htmlSource = new HtmlWebViewSource( );
            htmlSource.Html = html;
            // Same pattern, filling webViewStreet3, the last of the three street views.
            webViewStreet3.Source = htmlSource;
        }

        // Set up Web View
        void setUpWebViewYouTube()
        {
            // The embed URL asks the player to autoplay, so the video may start as soon as the
            // page loads.
            var html = "<body style=\"margin: 0; padding: 0\"><iframe width=\"100%\" height=\"220\" src=\"https://www.youtube.com/embed/x7PCN6CpEpk?autoplay=1\" frameborder=\"0\" allowfullscreen></iframe></body>";
            HtmlWebViewSource htmlSource = new HtmlWebViewSource( );
            htmlSource.Html = html;
            webViewYouTube.Source = htmlSource;
        }
    }
}
