using Android.App;
using Android.OS;

namespace Mileren.Droid
{
    /// <summary>
    /// The activity the launcher icon starts; it only opens MainActivity and closes itself.
    /// </summary>
    [Activity(Label = "G-Force", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
