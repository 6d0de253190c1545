/*
 * Plain data classes that Newtonsoft.Json fills from, or writes to, request and reply bodies, with
 * property names standing for the JSON keys. Replies to login, password reset and password change
 * are read into LoginDataModel. Its data member carries the status code, the messages and the
 * user.
 */
using Mileren.Enums;
using System;

namespace Mileren.WebService
{
    public class LoginModel
    {
        /// <summary>
        /// Status code that ApiManager compares with ServiceStatus.SUCCESS and
        /// ServiceStatus.INVALID.
        /// </summary>
        public int response { get; set; }
        public string success_message { get; set; }
        public string error_message { get; set; }
        /// <summary>
        /// LoginRequest hands this object to AppSettings.CreateLogin when the status is SUCCESS.
        /// </summary>
        public User User { get; set; }
    }

    public class LoginDataModel
    {
        public LoginModel data { get; set; }
    }

    public class User
    {
        public string id { get; set; }
        public int Type { get; set; }
        public string ProductLine { get; set; }
        public string ERP_Code { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string company { get; set; }

        /// <summary>
        /// The dates, limits and counts in this class are kept as strings, so any parsing is left
        /// to the code that reads them.
        /// </summary>
        public string PasswordExpiryDate { get; set; }
        public string LastPasswordUpdateDate { get; set; }
        public bool WillValidateOnMacID { get; set; }
        public string MobileMacId { get; set; }
        public string device_type { get; set; }
        public string device_info { get; set; }
        public string NoOfAttemptAllowed { get; set; }
        public string PerDayLogins { get; set; }
        public string LoginTimeOut { get; set; }
        public string LoginGrace { get; set; }
        public string NoOfQuotesAllowes { get; set; }
        public bool IsActive { get; set; }
        public string InActiveRemark { get; set; }
        public bool is_export { get; set; }
        public bool is_first_login { get; set; }
        public string quote_commission { get; set; }
        public string dom_exp { get; set; }
        public bool isDisableMenu { get; set; }
        public bool RememberMe { get; set; }
    }

    public class SyncModel
    {
        public string date { get; set; }
        public SyncType action { get; set; }
        public UserType type { get; set; }
        public string user_id { get; set; }
        public int offset { get; set; }
        public bool is_summery { get; set; }
    }

    /// <summary>
    /// SyncRecords reads the whole sync reply into this wrapper and checks data.response.
    /// </summary>
    public class SyncDataModel
    {
        public SyncData data { get; set; }
    }
}
