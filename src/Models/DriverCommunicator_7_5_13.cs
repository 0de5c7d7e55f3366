/*
 * Later driver versions of the communicator. The first adds a flag check on device info for the
 * security level, and the next keeps the enabled ports the driver reports, setting 3 only when the
 * driver reports 0.
 */
using Windows.ApplicationModel;
using Windows.Devices.Custom;
using Windows.Foundation;
using Windows.Storage;

using Windows.Security.Cryptography.Core;

using ThunderboltControlApp.Helpers;

using drivers_api;

namespace ThunderboltControlApp.Models
{
    class DriverCommunicator_7_5_13 : DriverCommunicator_7_0_4
    {
        public DriverCommunicator_7_5_13(string id, CustomDevice device, bool systemActivated) : base(id, device, systemActivated) 
        {
        }

        /// <summary>
        /// Valid only if m_flags, cast to DeviceInfoFlags, has kernelDmaProtectionInfoValid set.
        /// </summary>
        public override bool IsSecurityLevelValid(DeviceInfo info)
        {
            return ((DeviceInfoFlags)info.m_flags).HasFlag(DeviceInfoFlags.kernelDmaProtectionInfoValid);
        }
    }

    class DriverCommunicator_7_14 : DriverCommunicator_7_5_13
    {
        public DriverCommunicator_7_14(string id, CustomDevice device, bool systemActivated) : base(id, device, systemActivated) { }

        /// <summary>
        /// Unlike the base class, a nonzero port mask from the driver is kept unchanged.
        /// </summary>
        protected override void _PrepareEnabledPorts(DeviceInfo devInfo)
        {
            if (devInfo.m_enabledPorts == 0)
            {
                Logger.LogInfo($"Got enabled ports = 0, working with platforms where ports queries are not supported in BIOS.");
                devInfo.m_enabledPorts = 3;
            }
        }
    }
}
