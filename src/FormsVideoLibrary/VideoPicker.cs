using System.Threading.Tasks;
using Android.App;
using Android.Content;
using FormsVideoLibrary;


namespace ElteNex.Droid.FormsVideoLibrary
{
    public class VideoPicker : IVideoPicker
    {
        public Task<string> GetVideoFileAsync()
        {
            Intent videoIntent = new Intent();
            // The wildcard subtype accepts any video MIME type.
            videoIntent.SetType("video/*");
            videoIntent.SetAction(Intent.ActionGetContent);
            Activity curActivity = MainActivity.Instance;

            return null;
        }
    }
}
