/*
 * Sends JSON POST requests to a backend and turns the replies into dialogs, stored settings, files
 * or model objects. Every request goes through PostRequest. It builds the address from the
 * MILEREN_API_URL environment variable or the built-in base URL, returns the body only on HTTP 200
 * and reports any other status itself, so the wrappers treat null as nothing left to report. Most
 * wrappers read a numeric status from the body and compare it with ServiceStatus.SUCCESS and
 * ServiceStatus.INVALID. The wrappers that show a progress dialog hide it in a finally block, so
 * it closes on success, failure and exception alike.
 */
using Acr.UserDialogs;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mileren.WebService
{
    public class ApiManager
    {
        //hosted URL
        private const string BASE_URL = "https://api.example/service";

        /// <summary>
        /// Each call creates a separate client whose default headers ask for a JSON reply.
        /// </summary>
        private static HttpClient GetHttpClient()
        {
            return new HttpClient
            {
                DefaultRequestHeaders = { { "Accept", "application/json" } },
            };
        }
        private static StringContent GetStringContent(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
        /// <summary>
        /// Returns the body only on HTTP 200. Any other status shows the body (a generic message if it
        /// is blank) as an error dialog on the main thread and returns null, so callers treat null as
        /// "already reported". Transport exceptions are rethrown to the caller. A given encoding
        /// decodes the 200 body's bytes in place of its declared charset.
        /// </summary>
        public static async Task<String> PostRequest(string Url, StringContent stringContent, Encoding encoding = null)
        {
            HttpClient client = GetHttpClient();
            try
            {
                // The path is appended to the base as plain text, so Url must begin with a slash.
                // For example, "/dispatches/mobile_lotprint.json" becomes the base URL followed by
                // that path. A set MILEREN_API_URL replaces the built-in base for every request.
                HttpResponseMessage response = await client.PostAsync((Environment.GetEnvironmentVariable("MILEREN_API_URL") ?? BASE_URL) + Url, stringContent);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return encoding == null ? await response.Content.ReadAsStringAsync() : encoding.GetString(await response.Content.ReadAsByteArrayAsync());
                }
                else
                {
                    var error = await response.Content.ReadAsStringAsync();

                    // UI work is posted to the main thread because the code after the awaits above
                    // may resume on a background thread.
                    Device.BeginInvokeOnMainThread(() => { UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, string.IsNullOrWhiteSpace(error) ? AppResources.Msg_SomethingWentWrong : error); });
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows the server's success_message and returns true when the reply's status is SUCCESS.
        /// It shows the server's error_message when the status is INVALID, and a generic error for
        /// any other status. A null body from PostRequest has already been reported and falls
        /// through to false. A reply without data throws on access, and the catch shows that
        /// exception instead.
        /// </summary>
        public static async Task<bool> ForgotPassRequest(string Url, JObject jObject)
        {
            UtilsFunctions.ShowHideProDialog(true, AppResources.Lbl_PleaseWait);
            try
            {
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)));
                if (json != null)
                {
                    LoginDataModel loginModel = JsonConvert.DeserializeObject<LoginDataModel>(json);
                    if (loginModel.data.response == (int)ServiceStatus.SUCCESS)
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Lbl_Success, loginModel.data.success_message);
                        return true;
                    }
                    else if (loginModel.data.response == (int)ServiceStatus.INVALID)
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, loginModel.data.error_message);
                    }
                    else
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, AppResources.Msg_SomethingWentWrong);
                    }
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            finally
            {
                UtilsFunctions.ShowHideProDialog(false);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the backend answers 101, after the returned user is persisted; 102
        /// shows the invalid-credentials message, anything else a generic error.
        /// </summary>
        public static async Task<bool> LoginRequest(string Url, JObject jObject)
        {
            UtilsFunctions.ShowHideProDialog(true, AppResources.Lbl_PleaseWait);
            try
            {
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)));
                if (json != null)
                {
                    LoginDataModel loginModel = JsonConvert.DeserializeObject<LoginDataModel>(json);
                    if (loginModel.data.response == (int)ServiceStatus.SUCCESS)
                    {
                        UtilsFunctions.ToastMsg(AppResources.Msg_LoginSuccessful);
                        // The user is saved before true is returned, so a caller that acts on true
                        // finds the login already stored.
                        await AppSettings.CreateLogin(loginModel.data.User);
                        return true;
                    }
                    else if (loginModel.data.response == (int)ServiceStatus.INVALID)
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_InvalidCredential, AppResources.Msg_InvalidUsernamePassword);
                    }
                    else
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, AppResources.Msg_SomethingWentWrong);
                    }
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            finally
            {
                UtilsFunctions.ShowHideProDialog(false);
            }
            return false;
        }

        /// <summary>
        /// Unlike the other wrappers, this one shows no progress dialog and catches nothing for
        /// display, so exceptions from the request or from parsing reach the caller. It returns the
        /// whole model only when data.response is SUCCESS, and null otherwise.
        /// </summary>
        public static async Task<SyncDataModel> SyncRecords(string Url, JObject jObject)
        {
            try
            {
                Url = Url ?? "/users/mobile_sync_1.json";
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)));
                if (json != null)
                {
                    var data = JObject.Parse(json)?.SelectToken("data");

                    SyncDataModel syncData = JsonConvert.DeserializeObject<SyncDataModel>(json);
                    if (syncData.data.response == (int)ServiceStatus.SUCCESS)
                    {
                        return syncData;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Expects a body shaped as result.status and result.response.cal_result. It returns
        /// cal_result only when status is exactly "Success", compared case-sensitively. A missing
        /// result, status or response throws, as does a cal_result that is not an object; the catch
        /// shows the exception and null is returned.
        /// </summary>
        public static async Task<JObject> PostRequestInstaquote(string Url, JObject jObject)
        {
            try
            {
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)));
                if (json != null)
                {
                    var result = JObject.Parse(json)["result"];
                    if (((string)result["status"]).Equals("Success"))
                    {
                        return (JObject)result["response"]["cal_result"];
                    }
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Uses the same status handling as ForgotPassRequest. On SUCCESS it also stores true under
        /// AppSettings.IS_FIRST_LOGIN before the success toast and returns true.
        /// </summary>
        public static async Task<bool> ChangePasswordRequest(string Url, JObject jObject)
        {
            UtilsFunctions.ShowHideProDialog(true, AppResources.Lbl_PleaseWait);
            try
            {
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)));
                if (json != null)
                {
                    LoginDataModel loginModel = JsonConvert.DeserializeObject<LoginDataModel>(json);
                    if (loginModel.data.response == (int)ServiceStatus.SUCCESS)
                    {
                        await AppSettings.SaveAppProperty(AppSettings.IS_FIRST_LOGIN, true);
                        UtilsFunctions.ToastMsg(AppResources.Msg_PasswordUpdatedSuccessfully);
                        return true;
                    }
                    else if (loginModel.data.response == (int)ServiceStatus.INVALID)
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, loginModel.data.error_message);
                    }
                    else
                    {
                        UtilsFunctions.ShowConfirmDialog(AppResources.Msg_Error, AppResources.Msg_SomethingWentWrong);
                    }
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            finally
            {
                UtilsFunctions.ShowHideProDialog(false);
            }
            return false;
        }

        /// <summary>
        /// Posts the request and writes the decoded reply as a file named fileName in a zipFolder
        /// folder of local storage, replacing any file of that name. It then opens the platform
        /// share flow for the file and returns its path. When the reply is blank or contains the
        /// text "cake-error", it shows a toast and returns null. A non-200 status reaches that
        /// branch too, so the user then sees PostRequest's error dialog followed by the toast.
        /// </summary>
        public static async Task<String> DownloadSharePdf(string Url, string fileName, JObject jObject)
        {
            UtilsFunctions.ShowHideProDialog(true, AppResources.Lbl_PleaseWait);
            try
            {
                // ISO-8859-1 maps each byte to one character and back, so the PDF's binary bytes
                // survive the text round trip.
                var latin1 = Encoding.GetEncoding("ISO-8859-1");
                var json = await PostRequest(Url, GetStringContent(JsonConvert.SerializeObject(jObject)), latin1);
                if (!string.IsNullOrWhiteSpace(json) && !json.Contains("cake-error"))
                {
                    byte[] bytes = latin1.GetBytes(json);
                    IFolder folder = FileSystem.Current.LocalStorage;
                    folder = await folder.CreateFolderAsync("zipFolder", CreationCollisionOption.OpenIfExists);
                    IFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                    using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                    {
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        UtilsFunctions.ShareFileViaOtherApp(file.Path, "SHARE", null);

                        // The path is returned from inside the using block, so the stream is
                        // disposed as the method returns.
                        return file.Path;
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.Msg_ProcessFailed);
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            finally
            {
                UtilsFunctions.ShowHideProDialog(false);
            }
            return null;
        }

        /// <summary>
        /// Asks for the quality certificates of one lot by posting {"Lotqc":{"id":lotNo}}; lotNo
        /// "L7" is sent as {"Lotqc":{"id":"L7"}}. On success, each element of data.response holds a
        /// Lotqc object that becomes one LotNoModel, in reply order. Any failure, including a
        /// non-200 status or a missing token, returns an empty list rather than null. Callers
        /// therefore cannot tell a failure from a lot with no certificates.
        /// </summary>
        public static async Task<IList<LotNoModel>> GetQualityCertificateDetails(string lotNo)
        {
            UtilsFunctions.ShowHideProDialog(true, AppResources.Lbl_PleaseWait);
            try
            {
                var lotQc = new JObject { { "id", lotNo } };
                var requestBody = new JObject { { "Lotqc", lotQc } };

                var json = await PostRequest("/dispatches/mobile_lotprint.json", GetStringContent(JsonConvert.SerializeObject(requestBody)));
                if (json != null)
                {
                    var data = JObject.Parse(json)?.SelectToken("data");
                    // This reply carries its status in data.result, not in data.response as the
                    // login replies do.
                    if ((int)data.SelectToken("result") == (int)ServiceStatus.SUCCESS)
                    {
                        var certificates = new List<LotNoModel>();
                        foreach (var dataToken in data.SelectToken("response"))
                        {
                            var certificate = JsonConvert.DeserializeObject<LotNoModel>(dataToken.SelectToken("Lotqc").ToString());
                            certificates.Add(certificate);
                        }
                        return certificates;
                    }
                }
            }
            catch (Exception ex)
            {
                UtilsFunctions.ShowExceptionMsg(AppResources.Msg_Error, ex.ToString());
            }
            finally
            {
                UtilsFunctions.ShowHideProDialog(false);
            }
            return new List<LotNoModel>();
        }

    }
}
