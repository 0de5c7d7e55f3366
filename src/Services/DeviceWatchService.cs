/*
 * Keeps one shared DeviceWatcher over the devices that expose IoctlDefs.DeviceInterfaceGuid. It
 * forwards the watcher's Added and Removed notifications as DeviceAdded and DeviceRemoved, each
 * carrying the device id. Start and Stop are meant to be paired. Stop detaches the handlers and
 * clears the watcher, so the next Start builds a new watcher and lists the present devices again.
 */
using System;
using ThunderboltControlApp.Helpers;
using Windows.Devices.Custom;
using Windows.Devices.Enumeration;

namespace ThunderboltControlApp.Services
{
    /// <summary>
    /// Reports the Thunderbolt controllers' driver interfaces as they appear and go.
    /// </summary>
    internal sealed class DeviceWatchService
    {
        /// <summary>
        /// The one instance is built when the type is first used and is never replaced.
        /// </summary>
        public static DeviceWatchService Current { get; } = new DeviceWatchService();

        public event EventHandler<OnDeviceWatcherChangeEventArgs> DeviceAdded;
        public event EventHandler<OnDeviceWatcherChangeEventArgs> DeviceRemoved;

        private DeviceWatcher _watcher;

        /// <summary>
        /// Does nothing while the watcher is running; each start enumerates the present devices
        /// again.
        /// </summary>
        public void StartDeviceWatcher()
        {
            // A non-null _watcher is the only sign that the watcher is running.
            if (_watcher != null)
            {
                Logger.LogInfo("Device watcher is already running");
                return;
            }

            Logger.LogInfo("Starting device watcher");
            // The selector matches only device interfaces of the driver's interface GUID.
            _watcher = DeviceInformation.CreateWatcher(CustomDevice.GetDeviceSelector(drivers_api.IoctlDefs.DeviceInterfaceGuid));
            _watcher.Added += _OnAdded;
            _watcher.Removed += _OnRemoved;
            // Without an Updated handler the watcher reports no devices added after enumeration.
            _watcher.Updated += _OnUpdated;
            _watcher.Start();
        }

        public void StopDeviceWatcher()
        {
            if (_watcher == null)
            {
                return;
            }

            Logger.LogInfo("Stopping device watcher");
            // The handlers are detached before Stop, so this instance stops forwarding
            // notifications to its subscribers.
            _watcher.Added -= _OnAdded;
            _watcher.Removed -= _OnRemoved;
            _watcher.Updated -= _OnUpdated;
            _watcher.Stop();
            // Clearing the field lets a later StartDeviceWatcher build a fresh watcher.
            _watcher = null;
        }

        private void _OnAdded(DeviceWatcher sender, DeviceInformation info)
        {
            // Subscribers get the device interface id, the same kind of id that Removed reports.
            DeviceAdded?.Invoke(this, new OnDeviceWatcherChangeEventArgs(info.Id));
        }

        private void _OnRemoved(DeviceWatcher sender, DeviceInformationUpdate update)
        {
            DeviceRemoved?.Invoke(this, new OnDeviceWatcherChangeEventArgs(update.Id));
        }

        private void _OnUpdated(DeviceWatcher sender, DeviceInformationUpdate update)
        {
        }
    }
}
