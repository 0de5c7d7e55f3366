/*
 * Checks the driver list and the per-driver event monitor. It covers which communicator class each
 * API version gets and the added and removed calls that a DriverTracker passes to its entity. It
 * also covers how driver events map to communicator events and when the monitor ends the app,
 * counted through Exits. Tests that send events first wait until the controller reports one waited
 * queue, so every event reaches a queue the monitor is already waiting on.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using StandinDriver;
using ThunderboltControlApp.Models;
using Windows.ApplicationModel.Core;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;

namespace ThunderboltControlApp.Tests
{
    public class DriverListTests : StandinTest
    {
        [Fact]
        public async Task DiscoveryPicksCommunicatorByApiVersionAndTellsTrackers()
        {
            var entity = new RecordingEntity();
            // Built before the controllers are plugged, so the added calls checked below come from
            // discovery.
            var tracker = new DriverTracker(entity);

            var newest = PlugAndWait(Controller(DeviceId(1), 7, 14));
            var middle = PlugAndWait(Controller(DeviceId(2), 7, 13));
            var oldest = PlugAndWait(Controller(DeviceId(3), 7, 4));
            var otherMajor = PlugAndWait(Controller(DeviceId(4), 8, 20));

            // Version 7.13 gets DriverCommunicator_7_5_13, and both 7.4 and major version 8 get
            // DriverCommunicator_7_0_4.
            Assert.IsType<DriverCommunicator_7_14>(newest);
            Assert.IsType<DriverCommunicator_7_5_13>(middle);
            Assert.IsType<DriverCommunicator_7_0_4>(oldest);
            Assert.IsType<DriverCommunicator_7_0_4>(otherMajor);
            WaitUntil(() => entity.Count("added " + DeviceId(1)) == 1);

            ThunderboltDriver.Unplug(ThunderboltDriver.PresentControllers().First(c => c.DeviceId == DeviceId(1)));
            WaitUntil(() => entity.Count("removed " + DeviceId(1)) == 1);
            Assert.DoesNotContain(DriverList.Current.Drivers, d => d.Id == DeviceId(1));

            DriverList.Current.Clear();
            // Clear empties the list at once, but the removed calls reach the tracker later, hence
            // the wait.
            Assert.Empty(DriverList.Current.Drivers);
            WaitUntil(() => entity.Count("removed " + DeviceId(2)) == 1);
            DriverList.Current.Populate();
            WaitUntil(() => DriverList.Current.Drivers.Count == 3);
            // Populate finds the three controllers still plugged, so DeviceId(2) is now reported
            // as added a second time.
            WaitUntil(() => entity.Count("added " + DeviceId(2)) == 2);
            await tracker.Stop();
        }

        [Fact]
        public async Task MonitorRaisesTheMatchingEventForEachDriverEvent()
        {
            var controller = Controller(DeviceId(1));
            PlugAndWait(controller);
            var entity = new RecordingEntity();
            var tracker = new DriverTracker(entity);
            await tracker.Start();
            WaitUntil(() => controller.WaitedQueues == 1);

            foreach (var kind in new[] { DriverEvent.Event.ApproveDeviceRequired, DriverEvent.Event.TopologyChanged, DriverEvent.Event.DeviceConnected,
                DriverEvent.Event.DeviceDisconncted, DriverEvent.Event.DeviceTunneled, DriverEvent.Event.InterDomainConnected, DriverEvent.Event.InterDomainDisconnected })
            {
                controller.SendEvent(kind, EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.Tunneled));
            }
            WaitUntil(() => entity.Events.Count == 7);

            // DeviceConnected and DeviceDisconncted are raised as TopologyChanged, and both
            // inter-domain kinds are raised as InterdomainConnectionChanged.
            Assert.Equal(new[] { "ApproveDeviceRequired", "TopologyChanged", "TopologyChanged", "TopologyChanged", "DeviceTunneled",
                "InterdomainConnectionChanged", "InterdomainConnectionChanged" }, entity.Events.Select(e => e.Event));
            // The third raised event still carries the driver's original DeviceConnected in its
            // args.
            Assert.Equal(DriverEvent.Event.DeviceConnected, entity.Events.ElementAt(2).Args.EventFromDriver.m_event);
            Assert.Equal("Dock", entity.Events.ElementAt(4).Args.EventFromDriver.m_endPointInfo.m_modelName);
            Assert.Equal(0, Exits);
            await tracker.Stop();
        }

        [Fact]
        public async Task StoppingTheMonitorReleasesTheQueueWithoutEndingTheApp()
        {
            var controller = Controller(DeviceId(1));
            var driver = PlugAndWait(controller);
            await driver.StartDriverMonitorAsync();
            WaitUntil(() => controller.WaitedQueues == 1);

            await driver.StopDriverMonitorAsync();
            // Stopping releases the acquired queue at once, and the cancelled wait does not count
            // as a failure, so the app does not exit.
            Assert.Equal(0, controller.OpenQueues);
            await Task.Delay(200);
            Assert.Equal(0, Exits);

            // Stopped and started again while the worker is still handling an event: that worker
            // leaves, so when the device goes only the new worker's failed wait ends the app.
            var handling = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The handler signals that the worker is inside an event and then blocks it until
            // release, which keeps the old worker busy across the stop and restart.
            driver.TopologyChanged += (s, e) => { handling.Set(); release.Wait(); };
            await driver.StartDriverMonitorAsync();
            WaitUntil(() => controller.WaitedQueues == 1);
            controller.SendEvent(DriverEvent.Event.TopologyChanged);
            Assert.True(handling.Wait(5000));
            await driver.StopDriverMonitorAsync();
            await driver.StartDriverMonitorAsync();
            release.Set();
            WaitUntil(() => controller.WaitedQueues == 1);
            await Task.Delay(200);
            ThunderboltDriver.Unplug(controller);
            // After the first exit, the extra delay leaves time for a second exit from the old
            // worker to show up.
            WaitUntil(() => Exits > 0);
            await Task.Delay(200);
            Assert.Equal(1, Exits);
        }

        [Fact]
        public async Task DriverAboutToRemoveOrAWaitFailingEndsTheApp()
        {
            var controller = Controller(DeviceId(1));
            var driver = PlugAndWait(controller);
            await driver.StartDriverMonitorAsync();
            WaitUntil(() => controller.WaitedQueues == 1);

            controller.SendEvent(DriverEvent.Event.DriverAboutToRemove);
            // DriverAboutToRemove alone ends the app, before any unplug.
            WaitUntil(() => Exits == 1);

            ThunderboltDriver.Unplug(controller);
            // Unplugging makes the pending wait fail, which ends the app a second time.
            WaitUntil(() => Exits == 2);
        }

        [Fact]
        public async Task SystemActivationRaisesApprovalRequiredOnceBeforeTheFirstWait()
        {
            // Set before plugging, so the new communicator raises ApproveDeviceRequired once with
            // null args before its first wait.
            DriverList.SystemActivated = true;
            var entity = new RecordingEntity();
            var tracker = new DriverTracker(entity);
            var controller = Controller(DeviceId(1));
            PlugAndWait(controller);
            WaitUntil(() => controller.WaitedQueues == 1);

            controller.SendEvent(DriverEvent.Event.ApproveDeviceRequired);
            WaitUntil(() => entity.Events.Count == 2);

            // The first event is the activation one with null args, and the second comes from the
            // driver with args.
            Assert.Null(entity.Events.First().Args);
            Assert.NotNull(entity.Events.Last().Args);
            await tracker.Stop();
        }
    }
}
