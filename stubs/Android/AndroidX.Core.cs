// Stand-in for AndroidX.Core's FileProvider: a content Uri for a file, under an authority that the app's manifest declares.
using System;

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            if (!Android.App.Host.Declares(authority))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return new Android.Net.Uri(file.AbsolutePath);
        }
    }
}
