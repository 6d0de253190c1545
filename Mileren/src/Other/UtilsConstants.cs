using Mileren.Enums;
using Xamarin.Forms;

namespace Mileren.Other
{
    public class UtilsConstants
    {
        /// <summary>
        /// The DeviceType number of the running platform, as the login request sends it.
        /// </summary>
        public static int GetDeviceType()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return (int)DeviceType.ANDROID;
                case Device.iOS:
                    return (int)DeviceType.IOS;
                default:
                    return (int)DeviceType.WEB;
            }
        }
    }
}
