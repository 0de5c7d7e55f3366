using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using StandinDriver;
using ThunderboltControlApp.ViewModels;
using ThunderboltControlApp.Views;
using Windows.ApplicationModel.Core;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;
using Approval = drivers_api.ApprovePciDeviceConnectionData.ApprovalTypes;

namespace ThunderboltControlApp.Tests
{
    public class ApproveDevicesViewModelTests : StandinTest
    {
        private static ApproveDevicesViewModel NewPage() => new ApproveDevicesViewModel(PageDispatcher());

        /// <summary>
        /// The route strings place Disk at {0,1,1} below Dock at {0,1}, so Dock's choice decides
        /// whether Disk may be changed.
        /// </summary>
        private static ThunderboltController ControllerWithDevices(uint securityLevel = 1)
        {
            var controller = Controller(DeviceId(1), securityLevel: securityLevel);
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.WaitingForUserApproval));
            controller.EndPoints.Add(EndPoint("Disk", new byte[] { 0, 1, 1 }, EndPointInfo.State.UpstreamNotTunneled));
            controller.EndPoints.Add(EndPoint("Known", new byte[] { 0, 3 }, EndPointInfo.State.WaitingForUserApproval, inAcl: 1));
            controller.EndPoints.Add(EndPoint("Screen", new byte[] { 0, 4 }, EndPointInfo.State.Tunneled));
            return controller;
        }

        /// <summary>
        /// Names are shown as "Vendor, " plus the model name; Single throws if a name is found
        /// twice or not at all.
        /// </summary>
        private static ApproveDeviceInfo Device(ApproveDevicesViewModel page, string name) =>
            page.TopologyPorts.SelectMany(p => p.Devices).Single(d => d.DeviceName == "Vendor, " + name);

        [Fact]
        public async Task SendsEveryChoiceToTheDriverAndEndsTheApp()
        {
            var controller = ControllerWithDevices();
            PlugAndWait(controller);
            var page = NewPage();

            await page.Start();
            WaitUntil(() => page.TopologyPorts.Sum(p => p.Devices.Count) == 4);

            // Starting choices follow the endpoint state: waiting or not tunneled gives Rejected,
            // waiting but already in the list gives ApprovedAlwaysAddToPreBoot, and tunneled gives
            // ApprovedOnce.
            Assert.Equal(new[] { Approval.Rejected, Approval.Rejected, Approval.ApprovedAlwaysAddToPreBoot, Approval.ApprovedOnce },
                new[] { "Dock", "Disk", "Known", "Screen" }.Select(n => Device(page, n).ApproveType));
            // Disk is locked because its parent Dock starts rejected; approving Dock at 633
            // unlocks it.
            Assert.False(Device(page, "Disk").ChoiceEnabled);
            Assert.Equal("In the approved list", Device(page, "Known").DeviceInACL);
            // Here the command is enabled before any change; with every device tunneled, as in the
            // last test, it is not.
            Assert.True(page.ApproveDevicesCommand.CanExecute(null));

            Device(page, "Dock").SelectedIndex = 1;
            Assert.True(Device(page, "Disk").ChoiceEnabled);
            Device(page, "Screen").SelectedIndex = 2;
            page.ApproveDevicesCommand.Execute(null);
            // Running the command is expected to end the app exactly once, which the test observes
            // through the Exits count.
            WaitUntil(() => Exits == 1);

            // Each device's choice is sent once, a queued rejection too.
            Assert.Equal(new[] { "Dock", "Screen", "Disk" }, controller.ReceivedChoices.Select(c => string.Concat(c.m_uniqueID.Select(b => (char)b))));
            // Screen, set to index 2, ends rejected; Dock is tunneled, added to the approved
            // connections and marked as in the list; Disk stays rejected from its queued choice.
            Assert.Equal((uint)EndPointInfo.State.Rejected, controller.EndPoints[3].m_state);
            Assert.Equal((uint)EndPointInfo.State.Tunneled, controller.EndPoints[0].m_state);
            Assert.Equal((uint)EndPointInfo.State.Rejected, controller.EndPoints[1].m_state);
            Assert.Equal(new[] { "Dock" }, controller.ApprovedConnections.Select(c => c.m_modelName));
            Assert.Equal(1, controller.EndPoints[0].m_isInAcl);
            await page.Stop();
        }

        [Fact]
        public async Task SecurityLevelsWithoutUserApproval()
        {
            var noSecurity = NewPage();
            var controller = ControllerWithDevices(securityLevel: 0);
            PlugAndWait(controller);
            await noSecurity.Start();
            // At security level 0 the page reports no security and expects no approval actions.
            WaitUntil(() => noSecurity.NoSecurity);
            Assert.False(noSecurity.ApprovalActionsAreExpected);
            await noSecurity.Stop();
            // The driver is reset so that the second half sees only the level 3 controller.
            Reset();

            var dpOnly = NewPage();
            controller = ControllerWithDevices(securityLevel: 3);
            PlugAndWait(controller);
            await dpOnly.Start();
            WaitUntil(() => !dpOnly.ApprovalActionsAreExpected);
            controller.SendEvent(DriverEvent.Event.ApproveDeviceRequired);
            await Task.Delay(300);

            Assert.False(dpOnly.NoSecurity);
            Assert.Empty(dpOnly.TopologyPorts);
            await dpOnly.Stop();
        }

        [Fact]
        public async Task ApproveQueueAndLockingRules()
        {
            var controller = Controller(DeviceId(1));
            // Hub, Dock and Disk form a chain, each route extending the one before it, so one
            // rejection can lock two levels.
            controller.EndPoints.Add(EndPoint("Hub", new byte[] { 0, 1 }, EndPointInfo.State.Tunneled));
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 1, 1 }, EndPointInfo.State.Tunneled));
            controller.EndPoints.Add(EndPoint("Disk", new byte[] { 0, 1, 1, 2 }, EndPointInfo.State.Tunneled));
            controller.EndPoints.Add(EndPoint("Far", new byte[] { 0, 9 }, EndPointInfo.State.Tunneled));
            PlugAndWait(controller);
            var page = NewPage();
            await page.Start();
            WaitUntil(() => page.TopologyPorts.Sum(p => p.Devices.Count) == 3);

            // A device whose port group has no port is not shown; nothing to send yet.
            Assert.DoesNotContain(page.TopologyPorts.SelectMany(p => p.Devices), d => d.DeviceName == "Vendor, Far");
            // Every device starts tunneled, so there is no choice to send until one is changed.
            Assert.False(page.ApproveDevicesCommand.CanExecute(null));

            // Back to the first choice: nothing to send again.
            Device(page, "Dock").SelectedIndex = 1;
            Assert.True(page.ApproveDevicesCommand.CanExecute(null));
            Device(page, "Dock").SelectedIndex = 0;
            Assert.False(page.ApproveDevicesCommand.CanExecute(null));

            // Rejecting a parent locks every device below it, and drops their queued choices.
            Device(page, "Disk").SelectedIndex = 1;
            // Hub passes through index 1 before index 2; the locks are checked only after the
            // rejecting index 2.
            Device(page, "Hub").SelectedIndex = 1;
            Device(page, "Hub").SelectedIndex = 2;
            Assert.False(Device(page, "Dock").ChoiceEnabled);
            Assert.False(Device(page, "Disk").ChoiceEnabled);
            // Back to Hub's first choice, the devices below it can be changed again.
            Device(page, "Hub").SelectedIndex = 0;
            Assert.True(Device(page, "Disk").ChoiceEnabled);
            await page.Stop();
        }
    }
}
