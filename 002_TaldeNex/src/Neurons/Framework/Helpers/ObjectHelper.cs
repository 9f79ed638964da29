/*
 * Extension method that casts any object to T with a plain cast.
 */
namespace TaldeNex.Neurons.Framework.Helpers
{
    public static partial class ObjectHelper
    {
        public static T As<T>(this object obj)
        {
            return (T)obj;
        }
    }
}
