using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Mileren.Services;

namespace Mileren.Droid.Services
{
    /// <summary>
    /// Started by MainActivity on StartServiceMessage; runs the shared sync off the UI thread. The
    /// sync sends StopServiceMessage when it ends, on which MainActivity stops this service.
    /// </summary>
    [Service]
    public class BackgroundService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Task.Run(() => SyncRecordsService.SyncAllAsync());
            return StartCommandResult.NotSticky;
        }
    }
}
