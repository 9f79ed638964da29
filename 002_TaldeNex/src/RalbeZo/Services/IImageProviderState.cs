/*
 * Pairs a callback taking an ImageSource and an object with a state object.
 */
using System;
using System.Windows.Media;

namespace TaldeNex.RalbeZo.Services
{
    public class IImageProviderState
    {
        public Action<ImageSource, object> Action;
        public object State;
    }
}
