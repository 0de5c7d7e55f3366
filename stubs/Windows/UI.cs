// Stand-in for the Windows Runtime's Windows.UI.Core (the UI thread's dispatcher), the members
// the app calls, with the real names and shapes; and the namespaces the app imports without
// using anything in them, declared empty.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Idle = -2,
        Low = -1,
        Normal = 0,
        High = 1
    }

    /// <summary>
    /// Stand-in: one UI thread running queued callbacks in order; RunAsync completes when the
    /// callback has run.
    /// </summary>
    public sealed class CoreDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        internal CoreDispatcher()
        {
            _thread = new Thread(() =>
            {
                foreach (var callback in _queue.GetConsumingEnumerable())
                {
                    callback();
                }
            })
            { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool HasThreadAccess => Thread.CurrentThread == _thread;

        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.Add(() =>
            {
                try
                {
                    agileCallback();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return new StandinAsyncOperation<bool>(_ => done.Task);
        }
    }
}

namespace Windows.UI.Xaml { }
namespace Windows.UI.Popups { }
namespace Windows.UI.ViewManagement { }
namespace Windows.Security.Cryptography.Core { }
