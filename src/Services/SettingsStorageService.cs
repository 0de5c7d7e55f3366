using Windows.Storage;

using Newtonsoft.Json;

namespace ThunderboltControlApp.Services
{
    /// <summary>
    /// Used for reading and storing user's window state to the Local Settings
    /// </summary>
    internal sealed class SettingsStorageService
    {
        // User Local Setting container
        ApplicationDataContainer _localSettings = ApplicationData.Current.LocalSettings;

        /// <summary>
        /// Caches setting for later retrieval
        /// </summary>
        /// <param name="key">Setting's key</param>
        /// <param name="value">Setting's value to write</param>
        internal void Save(string key, string value)
        {
            // Only the key is replaced; earlier values under other keys remain.
            _localSettings.Values[key] = value;
        }

        /// <summary>
        /// Retrieves setting from cache
        /// </summary>
        /// <param name="key">Setting's key</param>
        /// <returns>Setting's value(if key exists)</returns>
        internal string Retrieve(string key)
        {
            object obj = null;

            // A missing key or a stored null both end up returning an empty string, so callers
            // cannot tell them apart.
            _localSettings.Values.TryGetValue(key, out obj);
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }
    }
}
