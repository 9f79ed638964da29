/*
 * Loads images by address and keeps decoded bitmaps in a static cache keyed by the caller's key,
 * shared by all instances. A cache hit calls the callback at once on the caller's thread.
 * Otherwise the callback joins a waiting list for that key, and only the first caller for a key
 * starts a download. When the response arrives, the bitmap is decoded on the UI thread and every
 * waiting callback receives it, or receives null if the stream is missing or fails to decode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TaldeNex.Neurons.Framework;

namespace TaldeNex.Neurons.Services
{
    /// <summary>
    /// Pairs a waiting callback with the state object that is passed back to it.
    /// </summary>
    public class ImageServiceState
    {
        public Action<ImageSource, object> Action;
        public object State;
    }
    public class ImageService : IImageService
    {
        /// <summary>
        /// Cached bitmaps by key. After each response, if more than 20 are held, one entry is
        /// removed, namely the first the dictionary enumerates.
        /// </summary>
        private static Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();
        private static Dictionary<string, List<ImageServiceState>> requestQueue = new Dictionary<string, List<ImageServiceState>>();
        private static int maxSize = 20;
        private static object mutex = new Object();

        [Dependency]
        public IWebRequestMaker WebRequestMaker { get; set; }
        public ImageService()
        {
            IoC.BuildUp(this);
        }

        /// <summary>
        /// The key, not the address, identifies cache entries and merges requests, so two addresses
        /// given the same key share one result.
        /// </summary>
        public void GetImageData(string url, string key, Action<ImageSource, object> action, object state)
        {
            lock (mutex)
            {
                if (images.ContainsKey(key))
                {
                    action(images[key], state);
                    return;
                }

                if (requestQueue.ContainsKey(key))
                {
                    requestQueue[key].Add(new ImageServiceState() { Action = action, State = state });
                    return;
                }

                requestQueue.Add(key, new List<ImageServiceState>() { new ImageServiceState() { Action = action, State = state } });
            }
            WebRequestMaker.StartWithoutTimeout(url,
                (stream, ex, asyncState) => Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    BitmapImage bitmap = null;
                    if (stream != null)
                    {
                        try
                        {
                            bitmap = new BitmapImage();
                            bitmap.CreateOptions = BitmapCreateOptions.None;
                            bitmap.SetSource(stream);
                            images.Add(key, bitmap);
                        }
                        catch
                        {
                            bitmap = null;
                        }
                    }
                    lock (mutex)
                    {
                        if (images.Count > maxSize)
                        {
                            images.Remove(images.Keys.First());
                        }
                        if (requestQueue.ContainsKey(key))
                        {
                            foreach (var item in requestQueue[key])
                            {
                                item.Action(bitmap, item.State);
                            }
                            requestQueue.Remove(key);
                        }

                    }
                })
                , state);
        }
    }
}
