using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using StandinDriver;
using ThunderboltControlApp.Models;
using ThunderboltControlApp.Views;
using Windows.ApplicationModel.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThunderboltControlApp.Tests
{
    /// <summary>
    /// Each test starts and ends with no controllers, and counts the times the app ended.
    /// </summary>
    public abstract class StandinTest : IDisposable
    {
        private int _exits;

        protected int Exits => Volatile.Read(ref _exits);

        protected StandinTest()
        {
            StandinHost.Reset();
            CoreApplication.Exiting += _OnExit;
        }

        public virtual void Dispose()
        {
            CoreApplication.Exiting -= _OnExit;
            StandinHost.Reset();
        }

        private void _OnExit(object sender, object e) => Interlocked.Increment(ref _exits);
    }

    /// <summary>
    /// Plays the hardware and the host for the tests: a fresh local folder, controllers to plug,
    /// and waiting for the app to take them in.
    /// </summary>
    internal static class StandinHost
    {
        [ModuleInitializer]
        internal static void UseFreshLocalFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tbt-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("THUNDERBOLT_APP_LOCAL_FOLDER", folder);
        }

        /// <summary>
        /// Unplugs every controller and forgets the controller numbering, so each test starts
        /// with no drivers.
        /// </summary>
        internal static void Reset()
        {
            ThunderboltDriver.UnplugAll();
            // A driver whose creation was under way when it went is added late: let that settle.
            WaitUntil(() => DriverList.Current.Drivers.Count == 0);
            Thread.Sleep(100);
            foreach (var driver in DriverList.Current.Drivers.ToList())
            {
                DriverList.Current.Drivers.Remove(driver);
            }
            DriverList.Current.Changed = null;
            CustomDeviceHandler.Reset();
            DriverList.SystemActivated = false;
            Windows.Storage.ApplicationData.Current.LocalSettings.Values.Remove("ControllersInSystemMappingV2");
        }

        internal static ThunderboltController Controller(string id, ushort major = 7, ushort minor = 14, uint ports = 2, uint securityLevel = 1)
        {
            return new ThunderboltController(id, major, minor, new DeviceInfo
            {
                m_busDeviceFunction = "00:0d.2",
                m_numberOfPorts = ports,
                m_enabledPorts = 3,
                m_securityLevel = securityLevel,
                m_hostControllerDeviceId = 0x9A1B,
                m_thunderboltGeneration = 4,
                m_flags = (uint)DeviceInfoFlags.kernelDmaProtectionInfoValid,
                m_driverVersion = "1.41.1193.0",
                m_firmwareVersion = "56:00",
                m_hostRouterInfoValid = true
            });
        }

        /// <summary>
        /// What a page hands its view model: the UI thread's dispatcher.
        /// </summary>
        internal static UwpUiDispatcher PageDispatcher() => new UwpUiDispatcher(CoreApplication.MainView.Dispatcher);

        internal static string DeviceId(int n) => $@"PCI\VEN_8086&DEV_9A1B&SUBSYS_00000000&REV_0{n}\3&11583659&0&6{n}#{{b5a25a4a}}";

        internal static EndPointInfo EndPoint(string name, byte[] routeString, EndPointInfo.State state, byte inAcl = 0)
        {
            return new EndPointInfo
            {
                m_vendorName = "Vendor",
                m_modelName = name,
                m_uniqueID = name.Select(c => (byte)c).ToArray(),
                m_routeString = routeString,
                m_state = (uint)state,
                m_devicePower = (uint)EndPointInfo.PowerMode.Self,
                m_ConnectionID = 1,
                m_isInAcl = inAcl
            };
        }

        /// <summary>
        /// Plugs the controller and waits until the driver list holds it.
        /// </summary>
        internal static IDriverCommunicator PlugAndWait(ThunderboltController controller)
        {
            ThunderboltDriver.Plug(controller);
            IDriverCommunicator driver = null;
            WaitUntil(() => (driver = DriverList.Current.Drivers.FirstOrDefault(d => d.Id == controller.DeviceId)) != null);
            return driver;
        }

        internal static void WaitUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for the app");
                Thread.Sleep(10);
            }
        }
    }
}
