/*
 * Loads pictures for WPF Image controls on one background thread. Queue adds image and address
 * pairs under a lock and signals an AutoResetEvent. The worker takes them off in order and builds
 * a frozen BitmapImage from a local file, an http download, or an embedded resource for the "res"
 * and "logo" schemes. It then raises OnComplate through the target control's dispatcher. The class
 * never assigns the bitmap to the Image itself; subscribers must do that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TelroNor.Other;
using TelroNor.Properties;
namespace TelroNor.Controls
{
    /// <summary>
    /// 队列加载图片
    /// </summary>
    public static class ImageQueue
    {
        /// <summary>
        /// 队列中
        /// </summary>
        class ImageQueueInfo
        {
            public Image image { set; get; }
            public string url { set; get; }
        }
        /// <summary>
        /// Handlers receive the queued Image, the original address and the loaded bitmap, and run
        /// on that Image's dispatcher thread.
        /// </summary>
        public delegate void ComplateDelegate(Image image, String url, BitmapImage bitmap);
        public static event ComplateDelegate OnComplate;
        /// <summary>
        /// 队列集合
        /// </summary>
        private static Queue<ImageQueueInfo> PendingImages = new Queue<ImageQueueInfo>();
        /// <summary>
        /// 队列信号
        /// </summary>
        private static AutoResetEvent autoEvent = new AutoResetEvent(true);
        static ImageQueue()
        {
            //启动图片下载线程
            Thread thread = new Thread(DownloadImage);
            thread.Name = "imgqueue";
            // A background thread does not keep the process alive when the application exits.
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 队列下载
        /// </summary>
        private static void DownloadImage()
        {
            while (true)
            {
                ImageQueueInfo info = null;
                // The same lock object is used by Queue, so enqueue and dequeue never interleave.
                lock (PendingImages)
                {
                    if (PendingImages.Count > 0)
                    {
                        //取出队列中的图片
                        info = PendingImages.Dequeue();
                    }
                }
                if (info != null)
                    try
                    {
                        
                        Uri uri = new Uri(info.url);
                        BitmapImage bimg = null;
                        switch (uri.Scheme.ToLower())
                        {
                            //文件类型
                            case "file":
                                using (FileStream fs = new FileStream(uri.LocalPath, FileMode.Open))
                                {
                                    bimg = new BitmapImage();
                                    bimg.BeginInit();
                                    // OnLoad makes EndInit read the whole stream, so the bitmap
                                    // stays valid after the using block closes it.
                                    bimg.CacheOption = BitmapCacheOption.OnLoad;
                                    bimg.StreamSource = fs;
                                    bimg.EndInit();
                                }
                                break;
                            //图片服务器
                            case "http":
                                WebClient wc = new WebClient();
                                using (MemoryStream ms = new MemoryStream(wc.DownloadData(uri)))
                                {
                                    bimg = new BitmapImage();
                                    bimg.BeginInit();                                  
                                    bimg.CacheOption = BitmapCacheOption.OnLoad;                                    
                                    bimg.StreamSource = ms;
                                    bimg.EndInit();
                                }
                                break;
                            case"res":
                                if (uri.Host.ToLower().Equals("woman"))
                                {
                                    bimg = PublicFunction.BitmapToBitmapImage(Resources.defalutHead_woman45);
                                }
                                else
                                {
                                    bimg = PublicFunction.BitmapToBitmapImage(Resources.defalutHead_man45);
                                }
                                break;
                            case "logo":
                                bimg = PublicFunction.BitmapToBitmapImage(Resources.logo_48);
                                break;
                        }
                        // Schemes not listed, such as https, leave the bitmap null, and no event
                        // is raised.
                        if (bimg != null)
                        {
                            if (bimg.CanFreeze)
                            {
                                // Freezing lets a bitmap created on this worker thread be used on
                                // the UI thread.
                                bimg.Freeze();
                            }
                            // BeginInvoke queues the callback without waiting, so the worker moves
                            // straight on to the next item.
                            info.image.Dispatcher.BeginInvoke(new Action<ImageQueueInfo, BitmapImage>(Complate), info, bimg);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed item is dropped after its message is printed, and continue
                        // skips the wait so the queue is checked again.
                        Console.WriteLine(ex.Message);
                        continue;
                    }
                
                if (PendingImages.Count <= 0)
                {
                    autoEvent.WaitOne();
                }
            }
        }
        /// <summary>
        /// 把图片下载进队列
        /// </summary>
        public static void Queue(Image img, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            lock (PendingImages)
            {
                PendingImages.Enqueue(new ImageQueueInfo() { url = url, image = img });
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Runs on the UI thread and does nothing when no handler is attached.
        /// </summary>
        static void Complate(ImageQueueInfo i,BitmapImage bmp)
        {
            if (OnComplate != null)
            {
                OnComplate(i.image, i.url, bmp);
            }
        }



        
    }
}
