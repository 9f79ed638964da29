/*
 * Fetches an image by address and key, passing it and a state to a callback.
 */
using System;
using System.Windows.Media;

namespace TaldeNex.Neurons.Services
{
    public interface IImageService
    {
        void GetImageData(string url, string key, Action<ImageSource, object> action, object state);
    }
}
