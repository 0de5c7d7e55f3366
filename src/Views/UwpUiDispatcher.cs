using System;
using System.Threading.Tasks;
using Windows.UI.Core;
using ThunderboltControlApp.Helpers;

namespace ThunderboltControlApp.Views
{
    /// <summary>
    /// UI Dispatcher implementation in native UWP.
    /// </summary>
    internal sealed class UwpUiDispatcher : IUiDispatcher
    {
        private readonly CoreDispatcher _uiDispatcher;


        /// <summary>
        /// Holds the dispatcher of the view that created this page; calls from any thread are
        /// marshalled to it.
        /// </summary>
        public UwpUiDispatcher(CoreDispatcher uiDispatcher)
        {
            _uiDispatcher = uiDispatcher;
        }

        public bool HasThreadAccess => _uiDispatcher.HasThreadAccess;

        /// <summary>
        /// Will enqueue a task to be called from UI thread.
        /// </summary>
        public async Task RunAsync(Action callback)
        {
            // Await completes once the callback has been queued on the dispatcher, not when it
            // finishes running, so callers must not rely on its effects afterwards.
            await _uiDispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(callback));
        }
    }
}
