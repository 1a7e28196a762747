// Stand-in for Xamarin.Essentials' Share: the request goes to the share sheet of the Host.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Completes at once and no share sheet appears.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            Android.App.Host.Offer(request.Title, request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
