using System;
using System.Linq;
using System.Threading.Tasks;
using drivers_api;
using StandinDriver;
using ThunderboltControlApp.ViewModels;
using ThunderboltControlApp.Views;
using Windows.ApplicationModel.Core;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;

namespace ThunderboltControlApp.Tests
{
    public class AboutViewModelTests : StandinTest
    {

        /// <summary>
        /// Each test builds its own page; the first argument is a no-op callback, so nothing the
        /// page triggers through it is observed.
        /// </summary>
        private static AboutViewModel NewPage() => new AboutViewModel(() => { }, PageDispatcher());

        [Fact]
        public async Task ShowsEachControllerInNumberOrderAndLeavesWhenRemoved()
        {
            var first = Controller(DeviceId(1), ports: 2);
            // Only the first controller carries the kernel DMA protection flag, and the second
            // loses its firmware version, so the lists below can show both the flagged text and
            // the Unknown fallback.
            first.DeviceInfo.m_flags |= (uint)DeviceInfoFlags.KernelDmaProtectionEnabled;
            var second = Controller(DeviceId(2), ports: 1, securityLevel: 2);
            second.DeviceInfo.m_hostRouterInfoValid = false;
            second.DeviceInfo.m_firmwareVersion = null;
            await PlugAndWait(first).GetControllerNumAsync();
            await PlugAndWait(second).GetControllerNumAsync();
            var page = NewPage();

            await page.Start();
            // Start returns before the hosts are listed, so the test polls for both entries.
            WaitUntil(() => page.HostInfos.Count == 2);

            var hosts = page.HostInfos;
            // Hosts come in controller-number order; the security text adds ", Kernel DMA
            // protection" only for the flagged controller, and the null firmware version is shown
            // as Unknown.
            Assert.Equal(new uint[] { 1, 2 }, hosts.Select(h => h.ControllerNum));
            Assert.Equal(new[] { "User authorization (SL1), Kernel DMA protection", "Secure connect (SL2)" }, hosts.Select(h => h.HostSecurity));
            Assert.Equal(new[] { "56.00", "Unknown" }, hosts.Select(h => h.FWVersion));
            Assert.Equal(new[] { "2", "1" }, hosts.Select(h => h.NumberOfPorts));
            Assert.Equal("Thunderbolt 4 (9A1B)", hosts[0].ThunderboltGeneration);
            Assert.Equal("1.41.1193.0", page.DriverVersion);
            Assert.False(page.ShowKdpHelp);
            Assert.True(page.ShowPcie);
            Assert.Equal("Enabled", page.PcieTunneling);
            Assert.Equal("1.0.3.0", page.AppVersion);

            // Unplugging a controller drops its entry while the page runs, leaving only controller
            // 2.
            ThunderboltDriver.Unplug(first);
            WaitUntil(() => page.HostInfos.Count == 1);
            Assert.Equal(2u, page.HostInfos[0].ControllerNum);
            await page.Stop();
        }

        [Fact]
        public async Task KdpHelpPcieAndInitializingRules()
        {
            var noKdpInfo = Controller(DeviceId(1), 7, 5, securityLevel: 5);
            // Clearing every flag removes kernel DMA protection, which the test expects to turn
            // ShowKdpHelp on, and security level 5 has no text, so HostSecurity is null.
            noKdpInfo.DeviceInfo.m_flags = 0;
            noKdpInfo.DeviceInfo.m_hostControllerDeviceId = 0x15D2;
            PlugAndWait(noKdpInfo);
            var initializing = Controller(DeviceId(2));
            // A controller still initializing is expected never to be listed.
            initializing.DeviceInfo.m_initializing = 1;
            PlugAndWait(initializing);
            var page = NewPage();

            await page.Start();
            WaitUntil(() => page.HostInfos.Count == 1);
            // The extra wait gives the page time to list the initializing controller before Single
            // checks that it did not.
            await Task.Delay(1500);

            Assert.Single(page.HostInfos);
            Assert.Null(page.HostInfos[0].HostSecurity);
            Assert.True(page.ShowKdpHelp);
            Assert.True(page.IsPcieTunnelingDisabled);
            Assert.Equal("Disabled", page.PcieTunneling);
            Assert.False(page.ShowPcie);
            await page.Stop();
        }

        [Fact]
        public void SecurityLevelTexts()
        {
            var kernel = DeviceInfoFlags.KernelDmaProtectionEnabled;

            Assert.Equal("No security (SL0)", AboutViewModel._GetSecurityLevelString(0, 0));
            Assert.Equal("No security (SL0), Kernel DMA protection", AboutViewModel._GetSecurityLevelString(0, kernel));
            // Level 3 ignores the kernel flag: no suffix is added, unlike level 0 above. Level 5
            // gives null whatever the flags.
            Assert.Equal("DisplayPort and USB only (SL3)", AboutViewModel._GetSecurityLevelString(3, kernel));
            Assert.Equal("USB docks only (SL4)", AboutViewModel._GetSecurityLevelString(4, 0));
            Assert.Null(AboutViewModel._GetSecurityLevelString(5, kernel));
        }
    }
}
