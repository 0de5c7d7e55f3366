/*
 * Keeps the process-wide list of driver communicators in step with the devices that
 * DeviceWatchService reports. The first access to the type builds the single Current instance,
 * subscribes it to device add and remove events and starts watching. Each addition creates a
 * communicator through the factory, and each removal releases one. Every change is announced
 * through Changed with the affected items, so listeners such as DriverTracker can react. Clear and
 * Populate stop and restart the watcher around a full reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Services;

namespace ThunderboltControlApp.Models
{
    internal sealed class DriverList 
    {
        /// <summary>
        /// SynchronizedCollection locks each single call, but enumeration and multi-step updates
        /// need its SyncRoot lock taken explicitly.
        /// </summary>
        internal IList<IDriverCommunicator> Drivers { get; } = new System.Collections.Generic.SynchronizedCollection<IDriverCommunicator>();

        internal static DriverList Current { get; }

        static DriverList()
        {
            Logger.LogInfo("constructor");
            Current = new DriverList();

            // Hook up to the device watcher
            DeviceWatchService.Current.DeviceAdded += Current._OnDriverAddition;
            DeviceWatchService.Current.DeviceRemoved += Current._OnDriverRemoval;
            DeviceWatchService.Current.StartDeviceWatcher();
        }

        internal void Clear()
        {
            Logger.LogInfo("Cleaning the drivers list");
            DeviceWatchService.Current.StopDeviceWatcher();
            var removedDrivers = new List<IDriverCommunicator>();
            // Enumerates a reversed copy, because removing from Drivers while iterating it
            // directly would fail; drivers are removed from last to first.
            foreach (var driver in Drivers.Reverse().ToList())
            {
                Drivers.Remove(driver);
                removedDrivers.Add(driver);
            }

            // A single event covers all removed drivers; when the list was already empty, it is
            // still raised with an empty OldItems.
            Changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedDrivers));

            //first raise removed for multiple drivers, then release their communication
            foreach (var driver in removedDrivers)
            {
                driver.ReleaseCommunication();
            }
            CustomDeviceHandler.Reset();
        }

        internal void Populate()
        {
            Logger.LogInfo("Start populating the drivers list");
            // Only restarts the watcher; the list refills through _OnDriverAddition as devices are
            // reported.
            DeviceWatchService.Current.StartDeviceWatcher();
        }

        internal static async Task StartDriversMonitorsAsync(IEnumerable<IDriverCommunicator> drivers)
        {
            // All monitors start concurrently; the returned task finishes once every one has, and
            // faults if any of them failed.
            await Task.WhenAll(drivers.Select(drv => drv.StartDriverMonitorAsync()));
        }
        internal static async Task StopDriversMonitorsAsync(IEnumerable<IDriverCommunicator> drivers)
        {
            await Task.WhenAll(drivers.Select(drv => drv.StopDriverMonitorAsync()));
        }

        public EventHandler<NotifyCollectionChangedEventArgs> Changed;

#region Drivers event handlers

        private async void _OnDriverAddition(object sender, OnDeviceWatcherChangeEventArgs e)
        {
            Logger.LogInfo("Driver added : " + e.Id);
            // SystemActivated is read when the communicator is created, so a later change does not
            // affect communicators that already exist.
            IDriverCommunicator newDriver = await DriverCommunicatorsFactory.CreateDriverCommunicatorAsync(e.Id, SystemActivated);
            // The add happens after the await, so overlapping additions can finish in a different
            // order than the watcher reported them.
            Drivers.Add(newDriver);

            // Notify
            List<IDriverCommunicator> addedDrivers = new List<IDriverCommunicator> { newDriver };
            Changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedDrivers));
        }

        private void _OnDriverRemoval(object sender, OnDeviceWatcherChangeEventArgs e)
        {
            Logger.LogInfo("Driver removed : " + e.Id);

            // Only the first entry with a matching Id is removed; as in Clear, removed is raised
            // first and the communication released after it.
            IDriverCommunicator foundDriver;
            // The collection locks single calls only, so an addition could change it mid-search.
            lock (((System.Collections.ICollection)Drivers).SyncRoot)
            {
                foundDriver = Drivers.FirstOrDefault(entry => entry.Id == e.Id);
            }
            if (foundDriver != null)
            {
                // Remove from collection
                Drivers.Remove(foundDriver);

                // Notify
                List<IDriverCommunicator> removedDrivers = new List<IDriverCommunicator> { foundDriver };
                Changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedDrivers));
                foundDriver.ReleaseCommunication();
            }
            else
            {
                Logger.LogErr("OnDriverRemoval the driver with id " + e.Id + " doesn't exist!");
            }
        }

#endregion

        public static bool SystemActivated { get; internal set; }

        public DriverList() { }
    }
}
