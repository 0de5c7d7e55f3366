using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using StandinDriver;
using ThunderboltControlApp.Models;
using ThunderboltControlApp.ViewModels;
using ThunderboltControlApp.Views;
using Windows.ApplicationModel.Core;

namespace ThunderboltControlApp.Example
{
    /// <summary>
    /// Does the host's part: the hardware (one controller on the stand-in driver) and the four
    /// pages' view models, made and started as the pages do, then prints what each page shows.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            // A new GUID in the folder name gives each run a folder of its own.
            Environment.SetEnvironmentVariable("THUNDERBOLT_APP_LOCAL_FOLDER", Path.Combine(Path.GetTempPath(), "tbt-example-" + Guid.NewGuid().ToString("N")));

            // The DeviceInfo describes a two-port controller whose flags set only
            // kernelDmaProtectionInfoValid.
            var controller = new ThunderboltController(@"PCI\VEN_8086&DEV_9A1B&SUBSYS_00000000&REV_01\3&11583659&0&68#{b5a25a4a}", 7, 14, new DeviceInfo
            {
                m_busDeviceFunction = "00:0d.2", m_numberOfPorts = 2, m_enabledPorts = 3, m_securityLevel = 1,
                m_hostControllerDeviceId = 0x9A1B, m_thunderboltGeneration = 4, m_flags = (uint)DeviceInfoFlags.kernelDmaProtectionInfoValid,
                m_driverVersion = "1.41.1193.0", m_firmwareVersion = "56:00", m_hostRouterInfoValid = true
            });
            // Each endpoint is in a different state. Its id byte serves as both its unique ID and
            // its connection ID.
            controller.EndPoints.Add(_EndPoint("Dock", new byte[] { 0, 1 }, EndPointInfo.State.WaitingForUserApproval, 1));
            controller.EndPoints.Add(_EndPoint("Disk", new byte[] { 0, 1, 1 }, EndPointInfo.State.UpstreamNotTunneled, 2));
            // Screen alone gets inAcl 1, and its unique ID { 3 } equals the approved connection's,
            // so the manage page is waited on for one device.
            controller.EndPoints.Add(_EndPoint("Screen", new byte[] { 0, 3 }, EndPointInfo.State.Tunneled, 3, 1));
            controller.ApprovedConnections.Add(new ApprovedConnection { m_vendorName = "Acme", m_modelName = "Screen", m_uniqueID = new byte[] { 3 } });
            // With the three endpoints this makes the four devices the attached page must show,
            // while the approve page is waited on for three.
            controller.InterDomainConnections.Add(new InterDomainConnectionInfo { m_state = 4, m_remoteHostName = "Laptop", m_routeString = new byte[] { 0, 4 } });
            ThunderboltDriver.Plug(controller);
            // Waits until the driver list has taken in the one plugged controller, and throws
            // after ten seconds.
            _WaitUntil(() => DriverList.Current.Drivers.Count == 1);

            // This one callback is handed to the three view models that take a navigation action;
            // the approve page's view model takes none.
            Action toApprovePage = () => Console.WriteLine("(the page would now navigate to Approve devices)");
            // All four view models share one dispatcher over the main view's CoreDispatcher.
            var dispatcher = new UwpUiDispatcher(CoreApplication.MainView.Dispatcher);
            var about = new AboutViewModel(toApprovePage, dispatcher);
            var attached = new AttachedDevicesViewModel(toApprovePage, dispatcher);
            var approve = new ApproveDevicesViewModel(dispatcher);
            var manage = new ManageApprovedDevicesViewModel(toApprovePage, dispatcher);
            foreach (var page in new ViewModelBase[] { about, attached, approve, manage })
            {
                // Each Start is awaited before the next view model starts.
                await page.Start();
            }
            // The counts tie the wait to the setup above: one host, four attached devices, three
            // to approve and one approved device.
            _WaitUntil(() => about.HostInfos.Count == 1 && attached.TopologyPorts.Sum(p => p.Devices.Count) == 4
                && approve.TopologyPorts.Sum(p => p.Devices.Count) == 3 && manage.ACLDevices.Count == 1);

            Console.WriteLine("== About");
            foreach (var host in about.HostInfos)
            {
                Console.WriteLine($"Controller {host.ControllerNum}: {host.ThunderboltGeneration}, security {host.HostSecurity}, FW {host.FWVersion}, {host.NumberOfPorts} ports");
            }
            Console.WriteLine($"PCIe tunneling: {about.PcieTunneling}; driver {about.DriverVersion}; app {about.AppVersion}");

            Console.WriteLine("== Attached devices");
            foreach (var port in attached.TopologyPorts)
            {
                // An empty PowerMode is left out, so a device prints as "Disk (status)" and not
                // "Disk (status, )".
                Console.WriteLine($"Port {port.PortNum}: " + string.Join("; ", port.Devices.Select(d => $"{d.DeviceName} ({d.ConnectionStatus}{(d.PowerMode == "" ? "" : ", " + d.PowerMode)})")));
            }
            Console.WriteLine($"Selected: {attached.SelectedDevice?.DeviceName}");

            Console.WriteLine("== Approve devices");
            string[] choices = { "once", "always", "reject" };
            foreach (var port in approve.TopologyPorts)
            {
                Console.WriteLine($"Port {port.PortNum}: " + string.Join("; ", port.Devices.Select(d =>
                    $"{d.DeviceName}: {choices[d.SelectedIndex]}{(d.ChoiceEnabled ? "" : " (locked)")} {d.DeviceInACL}".TrimEnd())));
            }
            // CanExecute(null) gives whether the Approve button would be enabled.
            Console.WriteLine($"Approve button enabled: {approve.ApproveDevicesCommand.CanExecute(null)}");

            Console.WriteLine("== Manage approved devices");
            foreach (var device in manage.ACLDevices)
            {
                Console.WriteLine($"{device.DeviceName}, attached: {device.IsAttachedMsg}");
            }

            // Each view model is stopped only after everything has been printed.
            foreach (var page in new ViewModelBase[] { about, attached, approve, manage })
            {
                await page.Stop();
            }
        }

        /// <summary>
        /// Every endpoint gets vendor "Acme" and bus power. inAcl defaults to 0, so it is outside
        /// the ACL unless the caller passes 1.
        /// </summary>
        private static EndPointInfo _EndPoint(string model, byte[] routeString, EndPointInfo.State state, byte id, byte inAcl = 0)
        {
            return new EndPointInfo
            {
                m_vendorName = "Acme", m_modelName = model, m_uniqueID = new[] { id }, m_routeString = routeString,
                m_state = (uint)state, m_devicePower = (uint)EndPointInfo.PowerMode.Bus, m_ConnectionID = id, m_isInAcl = inAcl
            };
        }

        /// <summary>
        /// Checks the condition, then sleeps 20 ms and checks again, blocking the calling thread.
        /// If the condition turns true after 100 ms, that is about five sleeps. After ten seconds
        /// it throws TimeoutException.
        /// </summary>
        private static void _WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The pages did not take the controller in");
                }
                Thread.Sleep(20);
            }
        }
    }
}
