// Stand-in for Android.Graphics: bitmaps, canvas, matrix and paint, handed on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum Config { Argb8888 }
        public enum CompressFormat { Png }

        internal readonly SKBitmap skia;
        internal Bitmap(SKBitmap skia) { this.skia = skia; }
        public int Width => skia.Width;
        public int Height => skia.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new(new SKBitmap(width, height));

        /// <summary>
        /// Unlike Android, which throws when the x, y, width and height window leaves the source or
        /// a size is not positive, this stub checks nothing and always returns a new bitmap, where
        /// Android may return the source itself for an identity matrix over the whole bitmap.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.skia.MapRect(SKRect.Create(width, height));
            var bitmap = CreateBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), Config.Argb8888);
            using var canvas = new SKCanvas(bitmap.skia);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(m.skia);
            using var image = SKImage.FromBitmap(source.skia);
            canvas.DrawImage(image, SKRect.Create(x, y, width, height), SKRect.Create(width, height), Sampling(filter));
            return bitmap;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream) => skia.Encode(stream, SKEncodedImageFormat.Png, quality);

        internal static SKSamplingOptions Sampling(bool filter) => filter ? new SKSamplingOptions(SKFilterMode.Linear) : SKSamplingOptions.Default;
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName) => SKBitmap.Decode(pathName) is { } skia ? new Bitmap(skia) : null;
    }

    public class Canvas
    {
        readonly SKCanvas skia;
        public Canvas(Bitmap bitmap) { skia = new SKCanvas(bitmap.skia); }

        /// <summary>
        /// A null paint throws here because FilterBitmap is read from it, while Android accepts a
        /// null paint.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            using var image = SKImage.FromBitmap(bitmap.skia);
            skia.Save();
            skia.Concat(matrix.skia);
            skia.DrawImage(image, 0, 0, Bitmap.Sampling(paint.FilterBitmap));
            skia.Restore();
        }
    }

    public class Matrix
    {
        internal SKMatrix skia = SKMatrix.Identity;
        public bool PostTranslate(float dx, float dy) { skia = skia.PostConcat(SKMatrix.CreateTranslation(dx, dy)); return true; }
        public bool PreScale(float sx, float sy) { skia = skia.PreConcat(SKMatrix.CreateScale(sx, sy)); return true; }
        public bool PostRotate(float degrees) { skia = skia.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
    }

    public class Paint
    {
        public bool FilterBitmap { get; set; }
    }
}
