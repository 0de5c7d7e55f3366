/*
 * Drives ManageApprovedDevicesViewModel against a plugged controller's approved connections. It
 * lists them with whether each is attached, removes one after confirmation, and removes all
 * through a choose-then-confirm pair of commands. It also covers a refused removal and cancelled
 * confirmations. Commands finish asynchronously, so the tests wait on the view model's state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using drivers_api;
using ThunderboltControlApp.ViewModels;
using ThunderboltControlApp.Views;
using Windows.ApplicationModel.Core;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;

namespace ThunderboltControlApp.Tests
{
    public class ManageApprovedDevicesViewModelTests : StandinTest
    {

        private static ApprovedConnection Approved(string name) =>
            new ApprovedConnection { m_vendorName = "Vendor", m_modelName = name, m_uniqueID = name.Select(c => (byte)c).ToArray() };

        [Fact]
        public async Task ShowsTheApprovedListAndRemovesOneThenAll()
        {
            var controller = Controller(DeviceId(1));
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.Tunneled, inAcl: 1));
            controller.ApprovedConnections.AddRange(new[] { Approved("Dock"), Approved("Disk"), Approved("Screen") });
            PlugAndWait(controller);
            var page = new ManageApprovedDevicesViewModel(() => { }, PageDispatcher());

            await page.Start();
            WaitUntil(() => page.ACLDevices.Count == 3);
            // Only Dock matches a plugged endpoint's id, so only Dock shows as attached.
            Assert.Equal(new[] { "Yes", "No", "No" }, page.ACLDevices.Select(d => d.IsAttachedMsg));

            page.DeviceToRemove = page.ACLDevices[1];
            page.RemoveOneConfirmCommand.Execute(null);
            // DeviceToRemove returns to null when the removal finishes, which is what the test
            // waits on.
            WaitUntil(() => page.DeviceToRemove == null);
            Assert.Equal(new[] { "Vendor, Dock", "Vendor, Screen" }, page.ACLDevices.Select(d => d.DeviceName));
            Assert.Equal(new[] { "Dock", "Screen" }, controller.ApprovedConnections.Select(c => c.m_modelName));

            page.RemoveAllCommand.Execute(null);
            // RemoveAllCommand only marks the choice, and nothing is removed until
            // RemoveAllConfirmCommand runs.
            Assert.True(page.RemoveAllChosen);
            page.RemoveAllConfirmCommand.Execute(null);
            WaitUntil(() => !page.RemoveAllChosen);
            Assert.Empty(page.ACLDevices);
            Assert.Empty(controller.ApprovedConnections);
            // Removing all also clears the attached endpoint's m_isInAcl.
            Assert.Equal(0, controller.EndPoints[0].m_isInAcl);
            Assert.False(page.RemoveAllCommand.CanExecute(null));
            await page.Stop();
        }

        [Fact]
        public async Task ARefusedRemovalKeepsItsRowAndCancelsCloseTheConfirmations()
        {
            var controller = Controller(DeviceId(1));
            controller.ApprovedConnections.Add(Approved("Disk"));
            PlugAndWait(controller);
            var page = new ManageApprovedDevicesViewModel(() => { }, PageDispatcher());
            await page.Start();
            WaitUntil(() => page.ACLDevices.Count == 1);

            // The connection is cleared on the controller behind the page, so the page's removal
            // is refused and its row stays.
            controller.Update(c => c.ApprovedConnections.Clear());
            page.DeviceToRemove = page.ACLDevices[0];
            page.RemoveOneConfirmCommand.Execute(null);
            WaitUntil(() => page.DeviceToRemove == null);
            Assert.Single(page.ACLDevices);

            page.DeviceToRemove = page.ACLDevices[0];
            page.RemoveOneCancelCommand.Execute(null);
            Assert.Null(page.DeviceToRemove);
            page.RemoveAllCommand.Execute(null);
            page.RemoveAllCancelCommand.Execute(null);
            Assert.False(page.RemoveAllChosen);
            await page.Stop();
        }
    }
}
