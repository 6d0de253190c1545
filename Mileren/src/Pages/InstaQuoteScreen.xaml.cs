/*
 * Code-behind for a quote page that creates its own view model as the binding context and passes
 * radio-button and entry choices into it. The radio handlers set trade type, app type and
 * destination-mode strings. The destination handlers also switch between the predefined frame and
 * the custom freight and destination entries. The text-change handler clears the commission entry
 * when a value is over 100 or can't be parsed.
 */
using System;
using Xamarin.Forms;
using Mileren.Enums;
using Mileren.Other;
using Mileren.Resx;
using Mileren.ViewModels;

namespace Mileren.Pages
{
    public partial class InstaQuoteScreen : ContentPage
    {
        InstaQuoteViewModel viewModel;

        public InstaQuoteScreen()
        {
            InitializeComponent();
            // The same instance is kept in the field so that the handlers change the object the
            // XAML bindings read.
            this.BindingContext = viewModel = new InstaQuoteViewModel();
        }
        private void RadioPreDefined(System.Object sender, System.EventArgs e)
        {
            // Switching to predefined drops any typed custom values and takes the view model's
            // Freight as the selected freight.
            viewModel.CustomFreight = "";
            viewModel.CustomDestination = "";

            viewModel.selectedFreight = viewModel.Freight;
            viewModel.destinationType = "predefined";
            showHideDestination(true);
        }

        private void RadioCustomFreight(System.Object sender, System.EventArgs e)
        {
            // Clearing selectedFreight stops an earlier predefined choice from carrying into a
            // custom quote.
            viewModel.selectedFreight = "";

            viewModel.destinationType = "custom";
            showHideDestination(false);
        }
        void showHideDestination(bool isShowPreDefined)
        {
            if (isShowPreDefined)
            {
                spFrame_PreDefined.IsVisible = true;
                entry_Freight.IsVisible = false;
                entry_CustDestination.IsVisible = false;
            }
            else
            {
                spFrame_PreDefined.IsVisible = false;
                entry_Freight.IsVisible = true;
                entry_CustDestination.IsVisible = true;
            }
        }
        void Entry_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                // Empty text counts as 0 and is kept. For example, "150" parses to 150, which is
                // over 100, so the entry is cleared. "abc" throws and goes to the catch.
                if((!string.IsNullOrEmpty(e.NewTextValue) ?float.Parse(e.NewTextValue): 0) > 100)
                {
                    entry_Commission.Text = "";
                }
                
            }
            catch (Exception ex)
            {
                entry_Commission.Text = "";
                // The toast and log calls are not awaited, so the handler returns without waiting
                // for them.
                _ = UtilsFunctions.ToastMsgShort("Invalid Input");
                _ = UtilsExceptionLogger.LogException(ex.ToString());
            }
        }
        private void RB_INR_Clicked(System.Object sender, System.EventArgs e)
        {
            viewModel.DomExp = TradeType.DOM.ToString();
        }
        private void RB_USD_Clicked(System.Object sender, System.EventArgs e)
        {
            viewModel.DomExp = TradeType.EXP.ToString();
        }
        private void RB_Weaving_Clicked(System.Object sender, System.EventArgs e)
        {
            viewModel.appType = "weaving";
        }
        private void RB_Knitting_Clicked(System.Object sender, System.EventArgs e)
        {
            viewModel.appType = "knitting";
        }
    }
}
