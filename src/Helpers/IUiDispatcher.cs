using System;
using System.Threading.Tasks;

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IUiDispatcher
    {
        bool HasThreadAccess { get; }

        Task RunAsync(Action callback);
    }
}
