/*
 * Keeps the signed-in user's session and a few flags in Application.Current.Properties, a
 * key-value dictionary that is written to storage when SavePropertiesAsync runs. CreateLogin
 * stores the user's fields under the string keys declared at the top, and the getters read them
 * back through LoadAppProperty, which returns the type's default when a key was never written.
 * Each writer sets the dictionary entry before saving, so a read in the same session sees the new
 * value even before the save finishes.
 */
using System.Threading.Tasks;
using Mileren.Enums;
using Mileren.WebService;
using Xamarin.Forms;

namespace Mileren.Database
{
  internal class AppSettings
  {
    /// <summary>
    /// These strings are the dictionary keys; renaming one leaves values already saved under the
    /// old string unreachable on installed devices.
    /// </summary>
    public static string IS_LOGGED_IN = "is_logged_in";
    public static string REMEMBER_ME = "key_remember_me";
    public static string USERNAME = "username";
    public static string PASSWORD = "password";
    public static string USER_ID = "user_id";
    public static string ERP_CODE = "erp_code";
    public static string USER_TYPE = "user_type";
    public static string PRODUCT_LINE = "product_line";
    public static string NO_OF_QUOTES_ALLOWES = "no_of_quotes_allowes";
    public static string COMPANY = "company";
    public static string IS_FIRST_LOGIN = "is_first_login";
    public static string IS_DISABLE_MENU = "is_disable_menu";
    public static string IS_EXPORT_USER = "Is_Export_User";
    public static string USER_DOM_EXP = "user_dom_exp";
    public static string BROCHURE_PATH = "brochure_path";
    public static string QUOTE_COMMISSION = "quote_commission";
    public static string SERVER_APP_VERSION = "server_app_version";
    public static string LAST_SYNC_DATE = "last_sync_date";

    public static async Task CreateLogin(User user)
    {
      Application.Current.Properties[IS_LOGGED_IN] = true;
      Application.Current.Properties[REMEMBER_ME] = user.RememberMe;
      Application.Current.Properties[USERNAME] = user.username;
      Application.Current.Properties[USER_ID] = user.id;
      Application.Current.Properties[ERP_CODE] = user.ERP_Code;
      Application.Current.Properties[USER_TYPE] = user.Type;
      Application.Current.Properties[COMPANY] = user.company;
      Application.Current.Properties[PRODUCT_LINE] = user.ProductLine;
      Application.Current.Properties[QUOTE_COMMISSION] = user.quote_commission;
      Application.Current.Properties[NO_OF_QUOTES_ALLOWES] = user.NoOfQuotesAllowes;
      Application.Current.Properties[IS_FIRST_LOGIN] = user.is_first_login;
      Application.Current.Properties[IS_DISABLE_MENU] = user.isDisableMenu;
      Application.Current.Properties[IS_EXPORT_USER] = user.is_export;
      Application.Current.Properties[USER_DOM_EXP] = user.dom_exp;
      // Awaited, so the caller resumes only after the whole dictionary has been saved.
      await Application.Current.SavePropertiesAsync();
    }

    public static void ClearLogin()
    {
      // Only the logged-in flag changes; username, id and the other user fields stay stored.
      Application.Current.Properties[IS_LOGGED_IN] = false;
      // The save is not awaited, so the method returns before the write completes.
      Application.Current.SavePropertiesAsync();
    }

    public static string GetErpCode()
    {
      return LoadAppProperty<string>(ERP_CODE);
    }

    public static string GetUsername()
    {
      return LoadAppProperty<string>(USERNAME);
    }

    public static string GetUserId()
    {
      return LoadAppProperty<string>(USER_ID);
    }

    public static UserType GetUserType()
    {
      // The stored object must be an int or an int-based enum for the unboxing cast to succeed;
      // with no key stored, 0 becomes the UserType member with value 0.
      return (UserType)LoadAppProperty<int>(USER_TYPE);
    }

    public static string GetProductLine()
    {
      return LoadAppProperty<string>(PRODUCT_LINE);
    }

    public static bool IsDisableMenu()
    {
      return LoadAppProperty<bool>(IS_DISABLE_MENU);
    }

    public static bool IsFirstLogin(string key)
    {
      // A missing key counts as a first login and returns true, unlike LoadAppProperty, which
      // would give false for a bool.
      if (!Application.Current.Properties.ContainsKey(key))
      {
        return true;
      }

      return (bool)Application.Current.Properties[key];
    }

    public static async Task SetServerAppVersion(string IosVersion, string AndroidVersion)
    {
      // Only iOS and Android set a value; on any other platform the previous value stays but the
      // dictionary is still saved.
      switch (Device.RuntimePlatform)
      {
        case Device.iOS:

          Application.Current.Properties[SERVER_APP_VERSION] = IosVersion;
          break;

        case Device.Android:

          Application.Current.Properties[SERVER_APP_VERSION] = AndroidVersion;
          break;
      }

      await Application.Current.SavePropertiesAsync();
    }

    public static async Task SaveAppProperty<T>(string key, T value)
    {
      // Overwrites any value already held under the key.
      Application.Current.Properties[key] = value;
      await Application.Current.SavePropertiesAsync();
    }

    public static T LoadAppProperty<T>(string key)
    {
      if (Application.Current.Properties.ContainsKey(key))
      {
        // An unboxing cast: it throws InvalidCastException when the stored type differs from T,
        // for example a long stored but read as int.
        return (T)Application.Current.Properties[key];
      }

      // Absent keys give null for strings, false for bool and 0 for int.
      return default(T);
    }
  }
}
