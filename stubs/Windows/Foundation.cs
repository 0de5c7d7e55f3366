// Stand-in for the Windows Runtime's Windows.Foundation (async operations, events, API
// information, diagnostics logging), the members the app calls, with the real names and shapes.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public interface IAsyncInfo
    {
        void Cancel();
    }

    public interface IAsyncAction : IAsyncInfo
    {
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
    }

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    /// <summary>
    /// Stand-in: an async operation running as a task; Cancel signals the token the work was given.
    /// </summary>
    internal sealed class StandinAsyncOperation<TResult> : IAsyncOperation<TResult>, IAsyncAction
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        internal Task<TResult> Task { get; }

        internal StandinAsyncOperation(Func<CancellationToken, Task<TResult>> work)
        {
            Task = work(_cancel.Token);
        }

        public void Cancel() => _cancel.Cancel();
    }

    /// <summary>
    /// Stand-in: runs callbacks on the thread pool as the context of async code, so that an async
    /// void handler that fails is reported instead of taking the host process down.
    /// </summary>
    internal sealed class StandinSynchronizationContext : SynchronizationContext
    {
        internal static readonly StandinSynchronizationContext Instance = new StandinSynchronizationContext();

        public override void Post(SendOrPostCallback d, object state)
        {
            ThreadPool.QueueUserWorkItem(_ => Run(() => d(state)));
        }

        internal static void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(Instance);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Unhandled error in the app: {ex.GetType().Name}: {ex.Message}");
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}

namespace Windows.Foundation.Metadata
{
    public static class ApiInformation
    {
        public static bool IsTypePresent(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetType(typeName) != null);
        }
    }
}

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// The members of the real IPropertySet that the app calls.
    /// </summary>
    public interface IPropertySet
    {
        object this[string key] { get; set; }
        bool TryGetValue(string key, out object value);
        bool Remove(string key);
    }
}

namespace Windows.Foundation.Diagnostics
{
    public enum LoggingLevel
    {
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Critical = 4
    }

    public sealed class LoggingChannelOptions
    {
    }

    /// <summary>
    /// Stand-in: appends each message as a line to a file named after the channel in LocalFolder.
    /// </summary>
    public sealed class LoggingChannel
    {
        private static readonly object _fileLock = new object();
        private readonly string _path;

        public LoggingChannel(string name, LoggingChannelOptions options, Guid id)
        {
            _path = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, name + ".log");
        }

        public void LogMessage(string eventString, LoggingLevel level)
        {
            lock (_fileLock)
            {
                File.AppendAllText(_path, eventString + Environment.NewLine);
            }
        }
    }
}

namespace System
{
    using global::Windows.Foundation;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Stand-in: awaiting and converting the Windows Runtime's async operations.
    /// </summary>
    public static class WindowsRuntimeSystemExtensions
    {
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => source.AsTask().GetAwaiter();

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => ((StandinAsyncOperation<TResult>)source).Task;

        public static Task AsTask(this IAsyncAction source) => ((StandinAsyncOperation<bool>)source).Task;

        /// <summary>
        /// The token cancels the operation, which then ends as cancelled.
        /// </summary>
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            cancellationToken.Register(source.Cancel);
            return source.AsTask();
        }
    }
}
