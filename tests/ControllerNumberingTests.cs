/*
 * Checks how each controller gets its controller number and first system port number, which the
 * app saves under ControllersInSystemMappingV2 in local settings. The numbers survive a clear and
 * repopulate of the driver list. They restart at 1 when the processor identification changes. The
 * older ControllersInSystemMapping entry is ignored and removed. Ids that end up with the same
 * unique id share their numbers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using StandinDriver;
using ThunderboltControlApp.Models;
using Windows.Storage;
using Windows.System.Profile;
using Xunit;
using static ThunderboltControlApp.Tests.StandinHost;

namespace ThunderboltControlApp.Tests
{
    public class ControllerNumberingTests : StandinTest
    {
        /// <summary>
        /// Captured at construction so that Dispose can undo the processor change made in
        /// ANewProcessorRestartsTheNumbering.
        /// </summary>
        private readonly ushort _processor = HardwareIdentification.ProcessorValue;

        public override void Dispose()
        {
            HardwareIdentification.ProcessorValue = _processor;
            base.Dispose();
        }

        private static async Task<(int, int)> NumbersOf(IDriverCommunicator driver)
        {
            return (await driver.GetControllerNumAsync(), await driver.GetFirstSystemPortNumAsync());
        }

        private static IDriverCommunicator Driver(string id)
        {
            IDriverCommunicator driver = null;
            // The condition assigns the found driver as it polls, so the variable holds that
            // driver once WaitUntil returns.
            WaitUntil(() => (driver = DriverList.Current.Drivers.FirstOrDefault(d => d.Id == id)) != null);
            return driver;
        }

        [Fact]
        public async Task ControllersKeepTheirNumbersAcrossRepopulationFromTheSavedSettings()
        {
            var first = PlugAndWait(Controller(DeviceId(1)));
            Assert.Equal((1, 1), await NumbersOf(first));
            var second = PlugAndWait(Controller(DeviceId(2)));
            // Controllers have two ports by default, so the first controller takes ports 1 and 2
            // and the second starts at 3.
            Assert.Equal((2, 3), await NumbersOf(second));

            DriverList.Current.Clear();
            DriverList.Current.Populate();

            // The drivers are asked in reverse order after repopulating, so matching numbers must
            // come from the saved mapping and not from the order of discovery.
            Assert.Equal((2, 3), await NumbersOf(Driver(DeviceId(2))));
            Assert.Equal((1, 1), await NumbersOf(Driver(DeviceId(1))));
            // The mapping is keyed by the instance part of the id, which for DeviceId(2) is
            // 3&11583659&0&62.
            Assert.Contains("\"DeviceUniqueId\":\"3&11583659&0&62\"", (string)ApplicationData.Current.LocalSettings.Values["ControllersInSystemMappingV2"]);
        }

        [Fact]
        public async Task ANewProcessorRestartsTheNumbering()
        {
            await NumbersOf(PlugAndWait(Controller(DeviceId(1))));
            var second = Controller(DeviceId(2));
            Assert.Equal((2, 3), await NumbersOf(PlugAndWait(second)));

            ThunderboltDriver.UnplugAll();
            WaitUntil(() => DriverList.Current.Drivers.Count == 0);
            // The processor value changes while nothing is plugged, and the device handler is
            // reset next, so the replugged controller is seen under a new processor.
            HardwareIdentification.ProcessorValue = (ushort)(_processor + 1);
            CustomDeviceHandler.Reset();

            Assert.Equal((1, 1), await NumbersOf(PlugAndWait(second)));
        }

        [Fact]
        public async Task TheOldMappingFormatIsDropped()
        {
            ApplicationData.Current.LocalSettings.Values["ControllersInSystemMapping"] =
                "{\"LastAllocatedController\":4,\"LastAllocatedPortNum\":8,\"controllers\":[{\"Bdf\":\"00:0d.2\",\"ControllerNum\":4,\"FirstPortNum\":7}]}";

            // Getting (1, 1) shows that the old entry's allocations were not carried over.
            Assert.Equal((1, 1), await NumbersOf(PlugAndWait(Controller(DeviceId(1)))));
            Assert.False(ApplicationData.Current.LocalSettings.Values.TryGetValue("ControllersInSystemMapping", out _));
        }

        [Fact]
        public async Task IdsWithoutRevisionShareOneUniqueIdAndSoOneNumber()
        {
            // These ids have no REV_ part, and the test expects both to map to one unique id and
            // so to the same numbers.
            var first = PlugAndWait(Controller(@"PCI\VEN_8086&DEV_9A1B\A"));
            var second = PlugAndWait(Controller(@"PCI\VEN_8086&DEV_9A1B\B"));

            Assert.Equal((1, 1), await NumbersOf(first));
            Assert.Equal((1, 1), await NumbersOf(second));
        }
    }
}
