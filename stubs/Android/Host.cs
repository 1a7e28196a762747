// Stand-in for the phone that runs the app: it launches the MainLauncher activity, inflates its layout,
// types and taps, and shows dialogs, the camera (a picture given to Camera) and the share sheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Host
    {
        public const int ScreenWidth = 720, ScreenHeight = 1280;
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static XDocument manifest;
        public static string Camera;
        public static readonly List<string> Dialogs = new();
        public static readonly List<(string Title, string File)> Shares = new();
        public static Activity Activity { get; private set; }

        public static Activity Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            manifest = XDocument.Load(app.GetManifestResourceStream("AndroidManifest.xml"));
            Dialogs.Clear();
            Shares.Clear();
            Console.WriteLine(type.GetCustomAttribute<ActivityAttribute>().Label);
            Activity = (Activity)Activator.CreateInstance(type);
            Activity.Create();
            return Activity;
        }

        internal static string PackageName => (string)manifest.Root.Attribute("package");

        internal static bool Declares(string authority) =>
            manifest.Descendants("provider").Any(p => (string)p.Attribute(android + "authorities") == authority);

        internal static void Inflate(Activity activity, int layoutResID)
        {
            var app = activity.GetType().Assembly;
            var resource = app.GetTypes().First(t => t.Name == "Resource");
            var layout = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResID).Name;
            foreach (var element in XDocument.Load(app.GetManifestResourceStream(layout + ".xml")).Descendants())
            {
                // Only elements with an android:id become views, each created from Android.Widget
                // with no parent, while Android inflates every element, containers included.
                var id = ((string)element.Attribute(android + "id"))?.Replace("@+id/", "");
                if (id == null)
                    continue;
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName));
                view.Id = (int)resource.GetNestedType("Id").GetField(id).GetValue(null);
                view.Width = Size((string)element.Attribute(android + "layout_width"), ScreenWidth);
                view.Height = Size((string)element.Attribute(android + "layout_height"), ScreenHeight);
                if (view is TextView text)
                    text.Text = (string)element.Attribute(android + "text") ?? "";
                activity.views[id] = view;
            }
        }

        /// <summary>
        /// dp is read as plain pixels, and wrap_content or any other unparsed value gives 0, while
        /// Android scales dp by screen density and measures wrap_content from the content.
        /// </summary>
        static int Size(string value, int parent) =>
            value == "match_parent" ? parent : int.TryParse(value?.Replace("dp", "").Replace("px", ""), out var size) ? size : 0;

        public static void Act(string action)
        {
            var parts = action.Split('=', 2);
            var view = Activity.views[parts[0]];
            if (parts.Length == 2)
                ((TextView)view).Text = parts[1];
            else
                view.PerformClick();
        }

        public static string Describe(string id) => id + ": " + Activity.views[id] switch
        {
            TextView text => text.Text,
            ImageView { bitmap: { } bitmap } => bitmap.Width + "x" + bitmap.Height,
            _ => "empty"
        };

        public static IEnumerable<string> Screen() => Activity.views.Keys.Select(Describe);

        internal static void Show(string dialog)
        {
            Dialogs.Add(dialog);
            Console.WriteLine(dialog);
        }

        internal static void Start(Activity activity, Content.Intent intent, int requestCode)
        {
            if (intent.Action != Provider.MediaStore.ActionImageCapture)
                throw new ArgumentException("No Activity found to handle " + intent.Action);
            if (Camera != null)
                File.Copy(Camera, ((Net.Uri)intent.extras[Provider.MediaStore.ExtraOutput]).file, true);
            // The result arrives synchronously inside StartActivityForResult with null data, while
            // Android calls OnActivityResult only after the camera activity has finished.
            activity.Answer(requestCode, Camera == null ? Result.Canceled : Result.Ok);
        }

        internal static void Offer(string title, string file)
        {
            Shares.Add((title, file));
            Console.WriteLine("Share " + title + ": " + file);
        }
    }
}
