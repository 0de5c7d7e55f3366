/*
 * Pairs each SaveAsync with a ReadAsync that uses the same name or key. Both go through Json for
 * the text. For a StorageFolder, the JSON is written to and read from name plus ".json" inside the
 * folder's path, synchronously through System.IO. For an ApplicationDataContainer, the JSON string
 * is the value stored under the key.
 */
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    /// Stores objects as JSON in settings and in files; a missing key or file gives default(T).
    /// </summary>
    internal static class SettingsStorageExtensions
    {
        private const string FileExtension = ".json";

        public static async Task SaveAsync<T>(this StorageFolder folder, string name, T content)
        {
            // Overwrites any earlier file, so saving "state" twice leaves one state.json holding
            // the second value.
            File.WriteAllText(Path.Combine(folder.Path, name + FileExtension), await Json.StringifyAsync(content));
        }

        public static async Task<T> ReadAsync<T>(this StorageFolder folder, string name)
        {
            var path = Path.Combine(folder.Path, name + FileExtension);
            if (!File.Exists(path))
            {
                return default(T);
            }
            return await Json.ToObjectAsync<T>(File.ReadAllText(path));
        }

        public static async Task SaveAsync<T>(this ApplicationDataContainer settings, string key, T value)
        {
            settings.Values[key] = await Json.StringifyAsync(value);
        }

        public static async Task<T> ReadAsync<T>(this ApplicationDataContainer settings, string key)
        {
            if (settings.Values.TryGetValue(key, out object obj))
            {
                // The stored value must be the string that SaveAsync wrote; any other type stored
                // under the key makes this cast throw InvalidCastException.
                return await Json.ToObjectAsync<T>((string)obj);
            }
            return default(T);
        }

        public static void DeleteKey(this ApplicationDataContainer settings, string key)
        {
            // Removing a key that is not there changes nothing.
            settings.Values.Remove(key);
        }
    }
}
