/*
 * Dependency-service implementation of IVideoPicker that opens the system chooser for any video
 * type. It returns the task of a completion source stored on MainActivity, so the task finishes
 * only when that source is completed.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using FormsVideoLibrary;


[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.FormsVideoLibrary.VideoPicker))]
namespace ElteNex.Droid.FormsVideoLibrary
{
    public class VideoPicker : IVideoPicker
    {
        public Task<string> GetVideoFileAsync()
        {
            Intent videoIntent = new Intent();
            videoIntent.SetType("video/*");
            videoIntent.SetAction(Intent.ActionGetContent);
            Activity curActivity = MainActivity.Instance;

            // The source must be stored before the chooser starts, because the picked result
            // arrives through the activity and not through this method.
            var pick = MainActivity.Instance.PickVideoTaskCompletionSource = new TaskCompletionSource<string>();
            curActivity.StartActivityForResult(Intent.CreateChooser(videoIntent, "Select Video"), MainActivity.PickVideoRequestId);
            return pick.Task;
        }
    }
}
