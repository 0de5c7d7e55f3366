/*
 * Keeps one opened CustomDevice per controller id, so that repeated lookups share a single handle
 * instead of reopening the driver interface. GetCustomDevice first checks the static dictionary.
 * Otherwise it opens the device for read/write in shared mode and stores it only when the open
 * returned a device. Reset drops every cached handle, forces a garbage collection and waits for
 * pending finalizers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ThunderboltControlApp.Helpers;
using Windows.Devices.Custom;

namespace ThunderboltControlApp.Models
{
    static class CustomDeviceHandler
    {
        /// <summary>
        /// Keys are the controller id strings exactly as passed, compared with the default
        /// case-sensitive string comparer.
        /// </summary>
        private static readonly Dictionary<string, CustomDevice> _controllerIdToCustomDeviceDictionary = new Dictionary<string, CustomDevice>();

        public static async Task<CustomDevice> GetCustomDevice(string controllerId)
        {
            if (_controllerIdToCustomDeviceDictionary.ContainsKey(controllerId))
            {
                Logger.LogInfo("Custom device " + controllerId + " already acquired. Returning saved instance");
                return _controllerIdToCustomDeviceDictionary[controllerId];
            }

            Logger.LogInfo("Acquiring new custom device " + controllerId);
            // Shared sharing mode lets other handles to the same device stay open alongside this
            // one.
            CustomDevice device = await CustomDevice.FromIdAsync(controllerId, DeviceAccessMode.ReadWrite, DeviceSharingMode.Shared);
            Logger.LogInfo("Custom device " + controllerId + " acquired");
            // A device that could not be opened is not kept, so the next call tries again.
            if (device != null)
            {
                _controllerIdToCustomDeviceDictionary.Add(controllerId, device);
            }

            return device;
        }

        public static void Reset()
        {
            Logger.LogInfo("Clearing the CustomDeviceHandler");
            _controllerIdToCustomDeviceDictionary.Clear();

            // Collecting and waiting here lets the finalizers of the dropped device objects run
            // before Reset returns, rather than at some later time.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            Logger.LogInfo("CustomDeviceHandler is cleared");
        }
    }
}
