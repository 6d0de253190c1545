using CsvHelper;
using CsvHelper.Configuration;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Messages;
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using Mileren.WebService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mileren.Services
{
    /// <summary>
    /// Fills the local database from the server: one sync request per kind of data, one kind after
    /// another. A kind that fails is logged and the others still run.
    /// </summary>
    public static class SyncRecordsService
    {
        /// <summary>
        /// Master data first, since the reports join their rows to customers and sales persons.
        /// </summary>
        static readonly SyncType[] Kinds = { SyncType.MASTER_DATA, SyncType.INSTA_QUOTE_DATA, SyncType.ORDER, SyncType.DISPATCHES, SyncType.AGEING };

        static readonly HashSet<SyncType> _Pending = new HashSet<SyncType>();
        static readonly HttpClient _HttpClient = new HttpClient();
        static bool _IsRunning;

        public static bool IsRunning
        {
            get { lock (_Pending) { return _IsRunning; } }
        }

        /// <summary>
        /// True while the given kind is part of a running sync and not yet stored.
        /// </summary>
        public static bool IsSyncing(SyncType kind)
        {
            lock (_Pending)
            {
                return _Pending.Contains(kind);
            }
        }

        /// <summary>
        /// The sync entry point. Runs off the UI thread; a call made while a sync runs returns at
        /// once. Ends by writing LAST_SYNC_DATE (unless every kind failed) and sending
        /// StopServiceMessage.
        /// </summary>
        public static async Task SyncAllAsync()
        {
            lock (_Pending)
            {
                if (_IsRunning)
                {
                    return;
                }
                _IsRunning = true;
                _Pending.UnionWith(Kinds);
            }

            int synced = 0;
            try
            {
                string userId = AppSettings.GetUserId();
                UserType userType = AppSettings.GetUserType();
                foreach (SyncType kind in Kinds)
                {
                    if (await SyncKind(kind, userId, userType))
                    {
                        synced++;
                    }
                }

                if (synced > 0)
                {
                    await Device.InvokeOnMainThreadAsync(() => AppSettings.SaveAppProperty(AppSettings.LAST_SYNC_DATE, UtilsFunctions.GetCurrentDate()));
                }
            }
            catch (Exception ex)
            {
                UtilsExceptionLogger.LogException(ex);
            }
            finally
            {
                lock (_Pending)
                {
                    _Pending.Clear();
                    _IsRunning = false;
                }
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(new StopServiceMessage(), "StopServiceMessage"));
            }
        }

        static async Task<bool> SyncKind(SyncType kind, string userId, UserType userType)
        {
            try
            {
                ShowToast(kind, false);
                var model = new SyncModel { date = "", action = kind, type = userType, user_id = userId, offset = 0, is_summery = false };
                SyncDataModel reply = await ApiManager.SyncRecords(null, JObject.FromObject(model));
                SyncData data = reply?.data;
                if (data == null)
                {
                    throw new Exception("Sync of " + kind + " got no data from the server.");
                }

                Store(data.Freight);
                Store(data.PaymentTerm);
                Store(data.Cost);
                Store(data.Availablestock);
                Store(data.Notification);
                if (data.Brochures != null)
                {
                    string brochures = JsonConvert.SerializeObject(data.Brochures);
                    await Device.InvokeOnMainThreadAsync(() => AppSettings.SaveAppProperty(AppSettings.BROCHURE_PATH, brochures));
                }
                if (data.AndroidCurrVer != null || data.IOSCurrVer != null)
                {
                    await Device.InvokeOnMainThreadAsync(() => AppSettings.SetServerAppVersion(data.IOSCurrVer, data.AndroidCurrVer));
                }
                foreach (ZipFiles zipFile in data.ZipFiles ?? new List<ZipFiles>())
                {
                    await StoreZipFile(zipFile);
                }

                ShowToast(kind, true);
                return true;
            }
            catch (Exception ex)
            {
                UtilsExceptionLogger.LogException(ex);
                return false;
            }
            finally
            {
                lock (_Pending)
                {
                    _Pending.Remove(kind);
                }
            }
        }

        static void ShowToast(SyncType kind, bool synced)
        {
            switch (kind)
            {
                case SyncType.ORDER:
                    UtilsFunctions.ToastMsg(synced ? AppResources.Msg_OrdersSynced : AppResources.Msg_OrdersSyncing);
                    break;
                case SyncType.DISPATCHES:
                    UtilsFunctions.ToastMsg(synced ? AppResources.Msg_DispatchesSynced : AppResources.Msg_DispatchesSyncing);
                    break;
                case SyncType.AGEING:
                    UtilsFunctions.ToastMsg(synced ? AppResources.Msg_AgeingsSynced : AppResources.Msg_AgeingsSyncing);
                    break;
            }
        }

        /// <summary>
        /// A list the reply lacks (null) leaves its table alone; DeleteSaveAllItem also keeps the
        /// rows when the list is empty.
        /// </summary>
        static void Store<T>(List<T> items) where T : new()
        {
            if (items != null)
            {
                App.GetDbInstance().DeleteSaveAllItem(items);
            }
        }

        #region Zip files of CSV

        /// <summary>
        /// Downloads the zip into LocalStorage/SyncFiles and stores each "&lt;Model&gt;.csv" entry in
        /// that model's table. Entries with other names are skipped.
        /// </summary>
        static async Task StoreZipFile(ZipFiles zipFile)
        {
            byte[] bytes = await _HttpClient.GetByteArrayAsync(zipFile.url);
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SyncFiles", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync((int)zipFile.syncType + ".zip", CreationCollisionOption.ReplaceExisting);
            using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
                stream.Position = 0;
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        switch (Path.GetFileNameWithoutExtension(entry.Name))
                        {
                            case nameof(OrderModel): Store(ReadCsv<OrderModel>(entry)); break;
                            case nameof(Dispatches): Store(ReadCsv<Dispatches>(entry)); break;
                            case nameof(Ageing): Store(ReadCsv<Ageing>(entry)); break;
                            case nameof(Customer): Store(ReadCsv<Customer>(entry)); break;
                            case nameof(SalesPerson): Store(ReadCsv<SalesPerson>(entry)); break;
                            case nameof(ItemMaster): Store(ReadCsv<ItemMaster>(entry)); break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Header names are the model's property names; columns the model lacks and properties the
        /// file lacks are both let pass.
        /// </summary>
        static List<T> ReadCsv<T>(ZipArchiveEntry entry)
        {
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HeaderValidated = null,
                MissingFieldFound = null
            };
            using (var reader = new StreamReader(entry.Open()))
            using (var csv = new CsvReader(reader, config))
            {
                return csv.GetRecords<T>().ToList();
            }
        }

        #endregion
    }
}
