/*
 * Runs Newtonsoft.Json deserialization and serialization inside Task.Run, so callers await them
 * instead of doing the work on their own thread.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

#nullable enable

namespace ThunderboltControlApp.Helpers
{
    public static class Json
    {
        public async static Task<T> ToObjectAsync<T>(string value) => await Task.Run(() => JsonConvert.DeserializeObject<T>(value));

        public async static Task<string> StringifyAsync(object? value) => await Task.Run(() => JsonConvert.SerializeObject(value));
    }
}
