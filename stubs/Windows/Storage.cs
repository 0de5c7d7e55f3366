// Stand-in for the Windows Runtime's Windows.Storage (app data: local folder and settings),
// Windows.Storage.Streams (buffers) and System.Runtime.InteropServices.WindowsRuntime (buffers
// from and to arrays), the members the app calls, with the real names and shapes.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Windows.Foundation.Collections;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    /// <summary>
    /// Stand-in: LocalFolder is the folder named by the THUNDERBOLT_APP_LOCAL_FOLDER environment
    /// variable, else one under the temp folder; LocalSettings persist in a file in it.
    /// </summary>
    public sealed class ApplicationData
    {
        /// <summary>
        /// A key that is not stored makes the indexer getter at 237 throw KeyNotFoundException
        /// here, where the real LocalSettings values give null. Values also come back as Json.NET
        /// reads them, so an int that was stored is read back as a long, unlike the real settings,
        /// which keep the stored type.
        /// </summary>
        internal const string LocalFolderVariable = "THUNDERBOLT_APP_LOCAL_FOLDER";

        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder { get; }

        public ApplicationDataContainer LocalSettings { get; }

        private ApplicationData()
        {
            var path = global::System.Environment.GetEnvironmentVariable(LocalFolderVariable)
                ?? Path.Combine(Path.GetTempPath(), "ThunderboltControlApp", "LocalState");
            Directory.CreateDirectory(path);
            LocalFolder = new StorageFolder(path);
            LocalSettings = new ApplicationDataContainer(Path.Combine(path, "settings.json"));
        }
    }

    public sealed class StorageFolder
    {
        public string Path { get; }

        internal StorageFolder(string path)
        {
            Path = path;
        }
    }

    public sealed class ApplicationDataContainer
    {
        public IPropertySet Values { get; }

        internal ApplicationDataContainer(string file)
        {
            Values = new FileBackedPropertySet(file);
        }

        /// <summary>
        /// Stand-in: every call reads the file, and every change writes it back.
        /// </summary>
        private sealed class FileBackedPropertySet : IPropertySet
        {
            private readonly string _file;

            internal FileBackedPropertySet(string file)
            {
                _file = file;
            }

            public object this[string key]
            {
                get { lock (this) return _Load()[key]; }
                set { lock (this) { var values = _Load(); values[key] = value; _Save(values); } }
            }

            public bool TryGetValue(string key, out object value)
            {
                lock (this) return _Load().TryGetValue(key, out value);
            }

            public bool Remove(string key)
            {
                lock (this)
                {
                    var values = _Load();
                    var removed = values.Remove(key);
                    _Save(values);
                    return removed;
                }
            }

            private Dictionary<string, object> _Load()
            {
                return File.Exists(_file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_file))
                    : new Dictionary<string, object>();
            }

            private void _Save(Dictionary<string, object> values)
            {
                File.WriteAllText(_file, JsonConvert.SerializeObject(values));
            }
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    /// <summary>
    /// Stand-in: a buffer over an array, shared, not copied.
    /// </summary>
    internal sealed class ArrayBuffer : IBuffer
    {
        internal byte[] Data { get; }

        public uint Capacity => (uint)Data.Length;

        public uint Length { get; set; }

        internal ArrayBuffer(byte[] data)
        {
            Data = data;
            Length = (uint)data.Length;
        }
    }

    public sealed class DataReader
    {
        private readonly byte[] _data;
        private int _position;

        private DataReader(byte[] data)
        {
            _data = data;
        }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader(global::System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.ToArray(buffer));
        }

        public void ReadBytes(byte[] value)
        {
            if (_data.Length - _position < value.Length)
            {
                throw new EndOfStreamException("Not enough data in the buffer");
            }
            global::System.Array.Copy(_data, _position, value, 0, value.Length);
            _position += value.Length;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new ArrayBuffer(source);
        }

        /// <summary>
        /// A copy of the buffer's first Length bytes.
        /// </summary>
        public static byte[] ToArray(this IBuffer source)
        {
            var data = new byte[source.Length];
            // Only a buffer made by AsBuffer works here: any other IBuffer throws
            // InvalidCastException on this cast, while the real ToArray accepts any buffer.
            System.Array.Copy(((ArrayBuffer)source).Data, data, data.Length);
            return data;
        }
    }
}
