// Stand-in for Acr.UserDialogs (UserDialogs, IUserDialogs, ToastConfig): only the members the app calls.
// On the device a toast is the line Log.Info("Toast", text); the loading indicator is
// Log.Info("Loading", title) when shown and Log.Info("Loading", "hidden") when hidden.
using System;
using Android.Util;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message);
        IDisposable Toast(ToastConfig config);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public class ToastConfig
    {
        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);

        public ToastConfig(string message)
        {
            Message = message;
        }

        /// <summary>Duration in milliseconds.</summary>
        public ToastConfig SetDuration(int millis)
        {
            Duration = TimeSpan.FromMilliseconds(millis);
            return this;
        }
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        public static void Init(Android.App.Activity activity)
        {
        }

        public IDisposable Toast(string message)
        {
            return Toast(new ToastConfig(message));
        }

        public IDisposable Toast(ToastConfig config)
        {
            Log.Info("Toast", config.Message);
            return new Shown();
        }

        public void ShowLoading(string title = null)
        {
            Log.Info("Loading", title ?? "");
        }

        public void HideLoading()
        {
            Log.Info("Loading", "hidden");
        }

        /// <summary>What a toast returns; the line is already printed, so there is nothing to take back.</summary>
        class Shown : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
