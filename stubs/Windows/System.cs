// Stand-in for the Windows Runtime's Windows.System.Profile (hardware identification) and
// Windows.System.Threading (the thread pool), the members the app calls, with the real names
// and shapes.
using global::System;
using global::System.IO;
using global::System.Linq;
using global::System.Runtime.InteropServices.WindowsRuntime;
using global::System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.System.Profile
{
    public sealed class HardwareToken
    {
        public IBuffer Id { get; internal set; }
    }

    /// <summary>
    /// Stand-in: the token holds one processor item (4 bytes: 1, 0, then the value as a 16-bit
    /// little-endian number) taken from this machine's processor description.
    /// </summary>
    public static class HardwareIdentification
    {
        /// <summary>
        /// This machine's processor value; a test may set another, as a change of processor.
        /// </summary>
        internal static ushort ProcessorValue { get; set; } = _ReadProcessorValue();

        public static HardwareToken GetPackageSpecificToken(IBuffer nonce)
        {
            var value = BitConverter.GetBytes(ProcessorValue);
            return new HardwareToken { Id = new byte[] { 1, 0, value[0], value[1] }.AsBuffer() };
        }

        private static ushort _ReadProcessorValue()
        {
            string description = global::System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
            if (File.Exists("/proc/cpuinfo"))
            {
                // The first processor's identifying lines, not its speed.
                description += string.Join("\n", File.ReadLines("/proc/cpuinfo")
                    .TakeWhile(l => l.Trim().Length > 0)
                    .Where(l => !l.StartsWith("processor") && !l.Contains("MHz") && !l.StartsWith("BogoMIPS") && !l.StartsWith("bogomips")));
            }
            uint hash = 2166136261;
            foreach (char c in description)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (ushort)(hash ^ (hash >> 16));
        }
    }
}

namespace Windows.System.Threading
{
    public delegate void WorkItemHandler(IAsyncAction operation);

    public static class ThreadPool
    {
        /// <summary>
        /// Runs the handler on the thread pool; the action completes when the handler returns.
        /// </summary>
        public static IAsyncAction RunAsync(WorkItemHandler handler)
        {
            var started = new TaskCompletionSource<IAsyncAction>();
            var action = new StandinAsyncOperation<bool>(async token =>
            {
                var self = await started.Task.ConfigureAwait(false);
                await Task.Run(() => StandinSynchronizationContext.Run(() => handler(self)));
                return true;
            });
            started.SetResult(action);
            return action;
        }
    }
}
