using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Interfaces;
using Mileren.Resx;
using Xamarin.Forms;

namespace Mileren.Other
{
    /// <summary>
    /// Toasts, the busy indicator, alerts, sharing and the small conversions the screens share.
    /// </summary>
    public class UtilsFunctions
    {
        public static IDisposable ToastMsg(string message)
        {
            return UserDialogs.Instance.Toast(message);
        }

        public static IDisposable ToastMsgLong(string message)
        {
            return UserDialogs.Instance.Toast(new ToastConfig(message).SetDuration(3500));
        }

        public static IDisposable ToastMsgShort(string message)
        {
            return UserDialogs.Instance.Toast(new ToastConfig(message).SetDuration(2000));
        }

        /// <summary>
        /// Shows the busy indicator with the message, or hides it.
        /// </summary>
        public static void ShowHideProDialog(bool show, string message = null)
        {
            if (show)
            {
                UserDialogs.Instance.ShowLoading(message);
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public static void ShowConfirmDialog(string title, string message)
        {
            Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(title, message, AppResources.Msg_Ok));
        }

        /// <summary>
        /// Logs the error, then shows it like ShowConfirmDialog.
        /// </summary>
        public static void ShowExceptionMsg(string title, string message)
        {
            _ = UtilsExceptionLogger.LogException(message);
            ShowConfirmDialog(title, message);
        }

        public static Task ShareFileViaOtherApp(string path, string title, string message)
        {
            return DependencyService.Get<IShare>()?.Show(title, message, path) ?? UtilsExceptionLogger.LogException("No IShare to share " + path);
        }

        /// <summary>
        /// Today as yyyy-MM-dd, the format the stored dates are compared with as text.
        /// </summary>
        public static string GetCurrentDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The quote's country_port from the chosen freight entry, as "COUNTRY - PORT": a domestic
        /// port gets "INDIA - ", an export entry already has that form, and the defaults EXMILL / FOB
        /// stay as they are. Nothing picked yet means the default the screen shows.
        /// </summary>
        public static string GetCountryPortFromString(string selectedFreight, string domExp)
        {
            bool isDom = domExp == TradeType.DOM.ToString();
            if (string.IsNullOrEmpty(selectedFreight))
            {
                return isDom ? "EXMILL" : "FOB";
            }
            return isDom && selectedFreight != "EXMILL" ? "INDIA - " + selectedFreight : selectedFreight;
        }

        /// <summary>
        /// Whether the commission row belongs in the quote: the given quote_commission value, or
        /// the logged-in user's when none is given, must be set and not "0" / "false" / "no".
        /// </summary>
        public static bool canAddCommission(string quoteCommission)
        {
            string value = (string.IsNullOrEmpty(quoteCommission) ? AppSettings.LoadAppProperty<object>(AppSettings.QUOTE_COMMISSION)?.ToString() : quoteCommission)?.Trim().ToLowerInvariant();
            return !string.IsNullOrEmpty(value) && value != "0" && value != "false" && value != "no";
        }
    }
}
