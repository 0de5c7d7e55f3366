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
    public class AttachedDevicesViewModelTests : StandinTest
    {
        /// <summary>
        /// Counts calls of the callback given to the page; xUnit builds a new class instance for
        /// each test, so each test starts from zero.
        /// </summary>
        private int _approvalRequests;


        private AttachedDevicesViewModel NewPage() =>
            new AttachedDevicesViewModel(() => _approvalRequests++, PageDispatcher());

        [Fact]
        public async Task ShowsDevicesOnTheirPortsAndSendsConnectionChangesToApproval()
        {
            var controller = Controller(DeviceId(1));
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.Tunneled));
            controller.EndPoints.Add(EndPoint("Disk", new byte[] { 0, 3 }, EndPointInfo.State.Rejected));
            controller.EndPoints[1].m_devicePower = (uint)EndPointInfo.PowerMode.Both;
            // The connection with state 4 is expected on the page as Connected; the one with state
            // 2 is not listed at all.
            controller.InterDomainConnections.Add(new InterDomainConnectionInfo { m_state = 4, m_remoteHostName = "Laptop", m_routeString = new byte[] { 0, 4 } });
            controller.InterDomainConnections.Add(new InterDomainConnectionInfo { m_state = 2, m_remoteHostName = "Gone", m_routeString = new byte[] { 0, 2 } });
            await PlugAndWait(Controller(DeviceId(2), ports: 1)).GetControllerNumAsync();
            PlugAndWait(controller);
            var page = NewPage();

            await page.Start();
            // The selection is awaited too, as the page picks the first device on its own once the
            // topology is filled.
            WaitUntil(() => page.TopologyPorts.Count == 3 && page.TopologyPorts.Sum(p => p.Devices.Count) == 3 && page.SelectedDevice != null);

            var ports = page.TopologyPorts.Where(p => p.PortNum > 1).ToList();
            Assert.Equal(new uint[] { 2, 3 }, ports.Select(p => p.PortNum));
            Assert.Equal(new[] { "Vendor, Dock" }, ports[0].Devices.Select(d => d.DeviceName));
            Assert.Equal(new[] { "Vendor, Disk", "Laptop" }, ports[1].Devices.Select(d => d.DeviceName));
            Assert.Equal(new[] { "Not connected", "Connected" }, ports[1].Devices.Select(d => d.ConnectionStatus));
            // The rejected Disk shows Not connected; its Both power mode shows as Bus powered, and
            // an inter-domain connection shows an empty power mode.
            Assert.Equal(new[] { "Bus powered", "" }, ports[1].Devices.Select(d => d.PowerMode));
            Assert.Equal("Connected", ((EndPointTopologyInfo)ports[0].Devices[0]).State);
            Assert.Same(ports[0].Devices[0], page.SelectedDevice);

            Assert.True(page.ChangeConnectionStateCommand.CanExecute(null));
            // The command only calls the page's callback, seen here as one approval request.
            page.ChangeConnectionStateCommand.Execute(null);
            Assert.Equal(1, _approvalRequests);
            // Selecting on another port moves the page's selection and clears the first port's; an
            // inter-domain device cannot have its connection changed.
            ports[1].SelectedDevice = ports[1].Devices[1];
            Assert.True(page.SelectedDevice.IsInterdomain);
            Assert.False(page.ChangeConnectionStateCommand.CanExecute(null));
            Assert.Null(ports[0].SelectedDevice);

            controller.Update(c => c.EndPoints.Add(EndPoint("Screen", new byte[] { 0, 2 }, EndPointInfo.State.Tunneled)));
            // The page refreshes on the driver's event, so Screen at {0,2} joins Dock on port 2.
            controller.SendEvent(DriverEvent.Event.DeviceConnected);
            WaitUntil(() => page.TopologyPorts.FirstOrDefault(p => p.PortNum == 2)?.Devices.Count == 2);
            await page.Stop();
        }

        [Fact]
        public async Task PortsTakeTheEnabledGroupsInOrderAndStopWhenTheMaskRunsOut()
        {
            var controller = Controller(DeviceId(1), ports: 3);
            // With three ports but a mask of 0b1010, only two bits are set, so only two ports are
            // expected, numbered 1 and 2.
            controller.DeviceInfo.m_enabledPorts = 0b1010;
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 3 }, EndPointInfo.State.Tunneled));
            controller.EndPoints.Add(EndPoint("Disk", new byte[] { 0, 8 }, EndPointInfo.State.Tunneled));
            PlugAndWait(controller);
            var page = NewPage();

            await page.Start();
            WaitUntil(() => page.TopologyPorts.Sum(p => p.Devices.Count) == 2);

            Assert.Equal(new uint[] { 1, 2 }, page.TopologyPorts.Select(p => p.PortNum));
            Assert.Equal(new[] { "Vendor, Dock", "Vendor, Disk" }, page.TopologyPorts.Select(p => p.Devices.Single().DeviceName));
            await page.Stop();
        }

        [Fact]
        public async Task AControllerInSafeModeShowsTheNoticeAndNoTopology()
        {
            var controller = Controller(DeviceId(1));
            // In safe mode no topology is shown, even though the controller reports an endpoint.
            controller.DeviceInfo.m_inSafeMode = true;
            controller.EndPoints.Add(EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.Tunneled));
            PlugAndWait(controller);
            var page = NewPage();

            await page.Start();
            WaitUntil(() => page.NeedToShowSafeModeNotification);

            Assert.Empty(page.TopologyPorts);
            await page.Stop();
        }
    }
}
