/*
 * Extension method that deletes every occurrence of a substring by replacing it with an empty
 * string.
 */
namespace TaldeNex.Neurons.Framework.Helpers {
    public static class StringHelper {
        public static string Remove(this string str, string StringToRemove)
        {
            return str.Replace(StringToRemove, string.Empty);
        }
    }
}
