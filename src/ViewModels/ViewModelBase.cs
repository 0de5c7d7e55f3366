/*
 * Base for view models that react to drivers being added and removed. A DriverTracker given this
 * instance is started and stopped through Start and Stop. Subclasses supply the four driver
 * callbacks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.ViewModels
{
    public abstract class ViewModelBase : Observable, IEntityTrackingDriver
    {
        private readonly DriverTracker _drvTracker;
        private readonly IUiDispatcher _uiDispatcher;

        public ViewModelBase(IUiDispatcher uiDispatcher)
        {
            _uiDispatcher = uiDispatcher;
            _drvTracker = new DriverTracker(this);
        }

        public async Task Start()
        {
            await _drvTracker.Start();
        }

        public async Task Stop()
        {
            await _drvTracker.Stop();
        }

        /// <summary>
        /// When the caller is already on the dispatcher's thread, the action runs inline and
        /// finishes before this returns. Otherwise it is queued on the dispatcher, and the call
        /// waits for it.
        /// </summary>
        protected async Task EnqueueToUiThread(Action a)
        {
            if (_uiDispatcher.HasThreadAccess)
            {
                a();
            }
            else
            {
                await _uiDispatcher.RunAsync(a);
            }
        }

        public abstract Task OnDriverAddedAsync(IDriverCommunicator drv);
        public abstract Task OnDriverRemovedAsync(IDriverCommunicator drv);
        public abstract void AddDriverEventListeners(IDriverCommunicator drv);
        public abstract void RemoveDriverEventListeners(IDriverCommunicator drv);
    }
}
