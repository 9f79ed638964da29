/*
 * Stores and reads back app settings as objects under string keys.
 */
namespace TaldeNex.RalbeZo.Framework
{
    public interface IIsolatedStorageHelper
    {
        void SetSetting(string key, object value);
        object GetSetting(string key);
    }
}
