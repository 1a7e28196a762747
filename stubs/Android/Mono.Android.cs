// Stand-in for Mono.Android: the Android API that the app calls, run by the Host beside it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Content.Context
    {
        internal readonly Dictionary<string, Views.View> views = new();
        public string PackageName => Host.PackageName;
        /// <summary>
        /// This is the system temp folder, shared by every app and run, while Android gives a cache
        /// folder private to the app.
        /// </summary>
        public Java.IO.File CacheDir => new(System.IO.Path.GetTempPath());
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Content.Intent data) { }
        internal void Create() => OnCreate(null);
        internal void Answer(int requestCode, Result resultCode) => OnActivityResult(requestCode, resultCode, null);
        public void SetContentView(int layoutResID) => Host.Inflate(this, layoutResID);
        public T FindViewById<T>(int id) where T : Views.View => (T)views.Values.FirstOrDefault(v => v.Id == id);
        public void StartActivityForResult(Content.Intent intent, int requestCode) => Host.Start(this, intent, requestCode);
    }

    public class Dialog
    {
        internal string title, message;
        public void Show() => Host.Show(title + ": " + message);
        public void Dispose() { }
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            readonly AlertDialog dialog = new();
            public Builder(Content.Context context) { }
            public Builder SetTitle(string title) { dialog.title = title; return this; }
            public Builder SetMessage(string message) { dialog.message = message; return this; }
            /// <summary>
            /// The text and handler are dropped, so the dialog gets no button and the handler never
            /// runs; Android adds a button that calls it.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler handler) => this;
            public AlertDialog Create() => dialog;
            public void Dispose() { }
        }
    }
}

namespace Android.Content
{
    public class Context { }

    public class Intent
    {
        internal readonly Dictionary<string, object> extras = new();
        public Intent(string action) { Action = action; }
        public string Action { get; }
        public Intent PutExtra(string name, Net.Uri value) { extras[name] = value; return this; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Net
{
    public sealed class Uri
    {
        internal readonly string file;
        internal Uri(string file) { this.file = file; }
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        /// <summary>
        /// These are set once from the layout's size attributes at inflation, while Android takes
        /// them from the measured layout and gives 0 before layout.
        /// </summary>
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public event EventHandler Click;
        public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public string Text { get; set; } = "";
    }

    public class EditText : TextView { }

    public class Button : TextView { }

    public class ImageView : Views.View
    {
        internal Graphics.Bitmap bitmap;
        public void SetImageBitmap(Graphics.Bitmap bm) { bitmap = bm; }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string pathname) { AbsolutePath = System.IO.Path.GetFullPath(pathname); }
        public string AbsolutePath { get; }
    }
}
