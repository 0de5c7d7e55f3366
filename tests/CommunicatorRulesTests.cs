/*
 * Checks rules that the driver communicators apply according to API version. The tests cover how
 * enabled ports are reported, when the security level counts as valid, how failed or short I/O
 * control calls surface, and how a cancelled event wait ends. Each test plugs controllers of a
 * chosen version through PlugAndWait. It then calls the returned communicator, or calls the raw
 * device from CustomDeviceHandler through the Utilities I/O control helpers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;

namespace ThunderboltControlApp.Tests
{
    public class CommunicatorRulesTests : StandinTest
    {

        [Fact]
        public async Task EnabledPortsAreForcedBefore714AndOnlyFilledInWhenZeroFrom714()
        {
            var oldController = Controller(DeviceId(1), 7, 4);
            oldController.DeviceInfo.m_enabledPorts = 0b1010;
            var newController = Controller(DeviceId(2), 7, 14);
            newController.DeviceInfo.m_enabledPorts = 0b1010;
            var newZeroController = Controller(DeviceId(3), 7, 14);
            newZeroController.DeviceInfo.m_enabledPorts = 0;

            // Version 7.4 reports 3 even though the controller holds 0b1010 (10). Version 7.14
            // passes the 10 through unchanged, and only when the controller reports 0 does 7.14
            // put 3 in its place.
            Assert.Equal(3u, (await PlugAndWait(oldController).GetDeviceInfoAsync()).m_enabledPorts);
            Assert.Equal(0b1010u, (await PlugAndWait(newController).GetDeviceInfoAsync()).m_enabledPorts);
            Assert.Equal(3u, (await PlugAndWait(newZeroController).GetDeviceInfoAsync()).m_enabledPorts);
        }

        [Fact]
        public void SecurityLevelIsValidBefore75AndFrom75OnlyWithTheKdpValidFlag()
        {
            var old = PlugAndWait(Controller(DeviceId(1), 7, 4));
            var newer = PlugAndWait(Controller(DeviceId(2), 7, 5));
            var withFlag = new DeviceInfo { m_flags = (uint)(DeviceInfoFlags.kernelDmaProtectionInfoValid | DeviceInfoFlags.AutoConnectEnabled) };
            // withFlag carries kernelDmaProtectionInfoValid and withoutFlag carries only
            // KernelDmaProtectionEnabled, which shows that the enabled bit alone does not make the
            // level valid from 7.5 on.
            var withoutFlag = new DeviceInfo { m_flags = (uint)DeviceInfoFlags.KernelDmaProtectionEnabled };

            // Before 7.5 the flags are not consulted, so even withoutFlag counts as valid.
            Assert.True(old.IsSecurityLevelValid(withoutFlag));
            Assert.True(newer.IsSecurityLevelValid(withFlag));
            Assert.False(newer.IsSecurityLevelValid(withoutFlag));
        }

        [Fact]
        public async Task FailedAndShortIoControlsThrowDriverCommunicationException()
        {
            var driver = PlugAndWait(Controller(DeviceId(1)));
            var device = await CustomDeviceHandler.GetCustomDevice(DeviceId(1));

            await Assert.ThrowsAsync<DriverCommunicationException>(() =>
                driver.RemoveApprovedConnectionAsync(new RemoveApprovedConnectionFromAcl { m_uniqueID = new byte[] { 1 } }));
            await Assert.ThrowsAsync<DriverCommunicationException>(() =>
                Utilities.CallIoctlSimpleReadAsync<QueueControlIoctlData>(device, IoctlDefs.GetApiVersionIoctl));
            await Assert.ThrowsAsync<DriverCommunicationException>(() =>
                Utilities.CallIoctlDriverApiReadSimpleWriteAsync<DriverEventInputData, DriverEvent>(device, IoctlDefs.RetrieveEventDataIoctl, new DriverEventInputData { uniqueId = 99 }, CancellationToken.None, 64));
        }

        [Fact]
        public async Task ACancelledWaitEndsInTaskCanceledException()
        {
            PlugAndWait(Controller(DeviceId(1)));
            var device = await CustomDeviceHandler.GetCustomDevice(DeviceId(1));
            var queue = await Utilities.CallIoctlSimpleReadWriteAsync<AcquireEventsQueueInputData, AcquireEventsQueueOutputData>(device, IoctlDefs.AcquireEventsQueueIoctl, new AcquireEventsQueueInputData(), CancellationToken.None);
            var cancel = new CancellationTokenSource();

            // The wait is already pending on the acquired queue, where no event arrives, when the
            // token fires 50 ms later.
            var wait = Utilities.CallIoctlSimpleReadWriteAsync<InvertedCommunicationEventInputData, InvertedCommunicationEventData>(
                device, IoctlDefs.WaitForEventIoctl, new InvertedCommunicationEventInputData { uniqueId = queue.uniqueId }, cancel.Token);
            cancel.CancelAfter(50);

            // xUnit's ThrowsAsync matches the exact type, so a plain OperationCanceledException
            // would fail this check.
            await Assert.ThrowsAsync<TaskCanceledException>(() => wait);
        }
    }
}
