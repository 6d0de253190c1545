using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Mileren.Droid;
using Mileren.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ShareImplementation))]
namespace Mileren.Droid
{
    /// <summary>
    /// Hands a file to Android's share chooser, with the title as subject and the message as text.
    /// </summary>
    public class ShareImplementation : IShare
    {
        public Task Show(string title, string message, string filePath)
        {
            var intent = new Intent(Intent.ActionSend);
            // The extension test ignores case, so Report.PDF gets the PDF type and any other
            // extension gets the wildcard type.
            intent.SetType(Path.GetExtension(filePath).ToLowerInvariant() == ".pdf" ? "application/pdf" : "*/*");
            intent.PutExtra(Intent.ExtraSubject, title ?? string.Empty);
            intent.PutExtra(Intent.ExtraText, message ?? string.Empty);
            intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse("file://" + filePath));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            var chooser = Intent.CreateChooser(intent, title);
            chooser.AddFlags(ActivityFlags.NewTask);
            Xamarin.Essentials.Platform.CurrentActivity.StartActivity(chooser);
            // Completes as soon as the chooser is started, not when the user finishes sharing.
            return Task.CompletedTask;
        }
    }
}
