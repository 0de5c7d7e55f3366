/*
 * Connects one IEntityTrackingDriver to the shared DriverList. The entity gets listeners on every
 * driver present at construction and on each one added later, and loses them when a driver is
 * removed. Start starts the current drivers' monitors and then reports each driver as added. Later
 * changes arrive through the list's Changed event until Stop, which detaches the listeners and the
 * subscription but leaves driver monitors running.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ThunderboltControlApp.Helpers;

namespace ThunderboltControlApp.Models
{
    public sealed class DriverTracker
    {
        private readonly IEntityTrackingDriver _entity;

        internal DriverTracker(IEntityTrackingDriver entity)
        {
            _entity = entity;
            DriverList.Current.Changed += _OnDriversListChangedAsync;

            _AssignEventHandlers(DriverList.Current.Drivers);
        }

        public async Task Start()
        {
            await DriverList.StartDriversMonitorsAsync(DriverList.Current.Drivers);
            // Monitors are awaited first, so the entity hears of a driver only after its monitor
            // has started.
            await Task.WhenAll(DriverList.Current.Drivers.Select(
                drv => _entity.OnDriverAddedAsync(drv)));
        }

        public async Task Stop()
        {
            _RemoveEventHandlers(DriverList.Current.Drivers);

            if(DriverList.Current.Changed != null) DriverList.Current.Changed -= _OnDriversListChangedAsync;

            await Task.CompletedTask;
        }

        /// <summary>
        /// Runs as async void from the event, so the list's Changed call returns before monitors
        /// finish starting or stopping, and exceptions here are not seen by that caller.
        /// </summary>
        private async void _OnDriversListChangedAsync(object sender, NotifyCollectionChangedEventArgs args)
        {
            Logger.LogInfo($"Driver list has changed! The action is {args.Action}");

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Enumerate added drivers
                    var newDrivers = args.NewItems.OfType<IDriverCommunicator>().ToArray();
                    // Listeners are attached before the monitor starts, so events raised once
                    // monitoring begins reach the entity.
                    _AssignEventHandlers(newDrivers);
                    await DriverList.StartDriversMonitorsAsync(newDrivers);
                    await Task.WhenAll(newDrivers.Select(
                        drv => _entity.OnDriverAddedAsync(drv)));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    var oldDrivers = args.OldItems.OfType<IDriverCommunicator>().ToArray();
                    // The reverse of the add case: listeners are removed first, then the monitor
                    // stops, then the entity is told.
                    _RemoveEventHandlers(oldDrivers);
                    await DriverList.StopDriversMonitorsAsync(oldDrivers);
                    await Task.WhenAll(oldDrivers.Select(
                        drv => _entity.OnDriverRemovedAsync(drv)));
                    break;

                default:
                    Logger.LogInfo($"Unsupported action: {args.Action}");
                    break;
            }
        }

        private void _RemoveEventHandlers(IEnumerable<IDriverCommunicator> oldDrivers)
        {
            foreach (IDriverCommunicator drv in oldDrivers)
            {
                this._entity.RemoveDriverEventListeners(drv);
            }
        }

        private void _AssignEventHandlers(IEnumerable<IDriverCommunicator> newDrivers)
        {
            foreach (IDriverCommunicator drv in newDrivers)
            {
                this._entity.AddDriverEventListeners(drv);
            }
        }
    }
}
