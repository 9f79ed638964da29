/*
 * Key/value persistence over the application's isolated-storage settings. It saves to disk on
 * every write and returns null for missing keys.
 */
using System.IO.IsolatedStorage;
using TaldeNex.Neurons.Framework;

namespace TaldeNex.RalbeZo.Framework
{
    public class IsolatedStorageHelper : IIsolatedStorageHelper
    {
        IsolatedStorageSettings Settings
        {
            get
            {
                // If the first read throws, the same property is read once more; a second
                // exception propagates to the caller.
                try
                {
                    return IsolatedStorageSettings.ApplicationSettings;
                }
                catch
                {
                    return IsolatedStorageSettings.ApplicationSettings;
                }
            }
        }

        public void SetSetting(string key, object value)
        {
            Settings[key] = value;
            // Saving after each set persists the value right away rather than waiting for the app
            // to close.
            Settings.Save();
        }

        public object GetSetting(string key)
        {
            // A missing key and a stored null both come back as null.
            if (!Settings.Contains(key))
                return null;

            return Settings[key];
        }
    }
}
