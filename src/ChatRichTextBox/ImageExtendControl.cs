/*
 * A WPF Image that plays an animated GIF by driving a GDI+ Bitmap with ImageAnimator and turning
 * its current frame into a BitmapSource. The Bitmap comes from the GifSource string, as a file
 * path or an application pack resource, or from the Image property, and both routes end in
 * CreateGifAnimation. Frame changes arrive off the UI thread and go through the Dispatcher, where
 * each new frame replaces Source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace TelroNor.ChatRichTextBox
{
    public class ImageExtendControl : System.Windows.Controls.Image
    {
        private delegate void OnFrameChangedDelegate();

        private Bitmap m_Bitmap;
        private BitmapSource bitmapSource;

        /// <summary>
        /// GifSource must not be set to null, because this callback calls ToString on it before
        /// loading.
        /// </summary>
        public static readonly DependencyProperty GifSourceProperty = DependencyProperty.Register("GifSource", typeof(string), typeof(ImageExtendControl), new UIPropertyMetadata(null, (s, e) =>
        {
            ImageExtendControl c = s as ImageExtendControl;
            string gifSource = c.GifSource.ToString();
            c.CreateFromSourceString(gifSource);
        }));

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(System.Drawing.Image), typeof(ImageExtendControl), new UIPropertyMetadata(null, ImagePropertyChanged));

        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        private void LoadAnimation(string path)
        {
            m_Bitmap = (Bitmap)System.Drawing.Image.FromFile(path);
            CreateGifAnimation(m_Bitmap);
        }

        private void LoadAnimation(StreamResourceInfo imageStream)
        {
            m_Bitmap = new Bitmap(imageStream.Stream);
            CreateGifAnimation(m_Bitmap);
        }

        private void CreateGifAnimation(Bitmap bitmap)
        {
            // This reads the m_Bitmap field rather than the parameter, so each of the three
            // callers sets m_Bitmap first. The first frame is shown at once instead of after the
            // first frame change.
            ImageAnimator.Animate(m_Bitmap, OnFrameChanged);
            bitmapSource = GetBitmapSource();
            Source = bitmapSource;
        }

        private void CreateFromSourceString(string source)
        {
            Uri uri;
            try
            {
                // An absolute URI, such as a rooted file path, is read from disk with
                // Image.FromFile. A relative one such as "images/a.gif" goes on to the pack
                // lookup. Any failure while parsing or loading an absolute source becomes a
                // FileNotFoundException.
                uri = new Uri(source, UriKind.RelativeOrAbsolute);
                if (uri.IsAbsoluteUri)
                {
                    LoadAnimation(source);
                    return;
                }
            }
            catch (Exception)
            {
                throw new FileNotFoundException("Gif source not found", source);
            }

            LoadAnimation(GetGifStreamFromPack(uri));
        }

        private StreamResourceInfo GetGifStreamFromPack(Uri uri)
        {
            StreamResourceInfo info = null;
            try
            {
                // Content files are tried before embedded resources. A null from both, or any
                // exception, gives the same FileNotFoundException.
                info = Application.GetContentStream(uri);
                if (info == null) info = Application.GetResourceStream(uri);
                if (info == null)
                    throw new FileNotFoundException("Gif source not found", uri.ToString());
            }
            catch (Exception)
            {
                throw new FileNotFoundException("Gif source not found", uri.ToString());
            }

            return info;
        }

        public string GifSource
        {
            get { return (string)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }

        public System.Drawing.Image Image
        {
            get { return (System.Drawing.Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        static void ImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageExtendControl c = d as ImageExtendControl;
            // The assigned Image must be a Bitmap; any other Image subtype throws
            // InvalidCastException here.
            c.m_Bitmap = (Bitmap)c.Image;
            c.CreateGifAnimation(c.m_Bitmap);
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator calls back on its own thread, so the frame update is queued to the
            // dispatcher that owns this control.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OnFrameChangedDelegate(OnFrameChangedInMainThread));
        }

        private void OnFrameChangedInMainThread()
        {
            // UpdateFrames moves m_Bitmap to its current frame before the frame is copied out.
            ImageAnimator.UpdateFrames();
            if (bitmapSource != null) bitmapSource.Freeze();
            bitmapSource = GetBitmapSource();
            Source = bitmapSource;
            InvalidateVisual();
        }

        private BitmapSource GetBitmapSource()
        {
            // GetHbitmap creates a new GDI handle on every frame, and DeleteObject releases it so
            // handles do not pile up. The result is also stored in bitmapSource.
            IntPtr handle = m_Bitmap.GetHbitmap();
            bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(handle);
            return bitmapSource;
        }
    }
}
