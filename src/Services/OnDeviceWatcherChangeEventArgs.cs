using System;

namespace ThunderboltControlApp.Services
{
    // Summary:
    //     Provides data for a PnP device watcher event.
    internal sealed class OnDeviceWatcherChangeEventArgs : EventArgs
    {
        // Summary:
        //     Gets the unique device ID that is the primary identifier of the device being
        //     surprise-removed.
        //
        // Returns:
        //     The unique device ID that is the primary identifier of the PnP device being
        //     surprise-removed.
        public string Id { get; private set; }

        /// <summary>
        /// Id identifies the device that the watcher reported as changed.
        /// </summary>
        public OnDeviceWatcherChangeEventArgs(string id) : base() {
            this.Id = id;
        }
    }
}
