/*
 * Keeps a display model of every Thunderbolt host controller reported by connected drivers, plus
 * app and driver versions and PCIe tunneling state, for an About view. When a driver is added, its
 * device info is polled until it finishes initializing, turned into display strings, and added on
 * the UI thread to a list kept sorted by controller number. When a driver is removed, its entry is
 * filtered out by driver id. Driver approval events are only forwarded to the callback given at
 * construction, and listeners must be removed with the same driver object they were added with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.System;
using Windows.UI.Core;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.ViewModels
{
    /// <summary>
    /// One row per host controller, with values already formatted as display strings. ControllerNum
    /// is the sort key, and ControllerId holds the driver id used to find the row again when that
    /// driver is removed.
    /// </summary>
    public sealed class HostControllerInfo
    {
        public string ThunderboltGeneration { get; set; }
        public string NumberOfPorts { get; set; }
        public string HostSecurity { get; set; }
        public string FWVersion { get; set; }
        public uint ControllerNum { get; set; }
        public string ControllerId { get; set; }
    };

    public sealed class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Compared against the device info security level to decide whether PCIe tunneling is
        /// shown as disabled.
        /// </summary>
        private const uint PcieTunnelingDisabledSecurityLevel = 5;

        /// <summary>
        /// Computed once from the package identity when the type is first used, then shared by
        /// every instance.
        /// </summary>
        private static string _AppVersion = _GetVersionDescription();
        /// <summary>
        /// Replaced by a new list on each change instead of being changed in place, so bindings on
        /// HostInfos receive a new reference.
        /// </summary>
        private List<HostControllerInfo> _hostInfos = new List<HostControllerInfo>();
        private string _DriverVersion = ResourceExtensions.GetLocalized("NOT_APPLICABLE");
        private static string _PcieTunneling;
        private static bool _isPcieTunnelingDisabled;
        private bool _showKdpHelp;
        private bool _showPcie;
        private readonly Action _approvalIsRequiredCallback;

        public List<HostControllerInfo> HostInfos
        {
            get { return _hostInfos;}
            set
            {
                Set(ref _hostInfos, value);
            }
        }

        public string AppVersion => _AppVersion;

        public string DriverVersion
        {
            get { return _DriverVersion;}
            set
            {
                Set(ref _DriverVersion, value);
            }
        }

        public string PcieTunneling
        {
            get { return _PcieTunneling; }
            set
            {
                Set(ref _PcieTunneling, value);
            }
        }

        public bool IsPcieTunnelingDisabled
        {
            get => _isPcieTunnelingDisabled;
            set
            {
                Set(ref _isPcieTunnelingDisabled, value);
            }
        }

        public bool ShowKdpHelp
        {
            get => _showKdpHelp;
            private set
            {
                Set(ref _showKdpHelp, value);
            }
        }

        public bool ShowPcie
        {
            get => _showPcie;
            private set
            {
                Set(ref _showPcie, value);
            }
        }

        /// <summary>
        /// A null callback is allowed; approval events are then logged and dropped. The dispatcher
        /// goes to ViewModelBase.
        /// </summary>
        public AboutViewModel(Action approvalIsRequiredCallback, IUiDispatcher uiDispatcher)
            :base(uiDispatcher)
        {
            _approvalIsRequiredCallback = approvalIsRequiredCallback;
        }

        public override void AddDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo("Adding device listeners for driver: " + drv.Id);
            // Subscribing with a method group lets RemoveDriverEventListeners detach it later,
            // because delegates for the same method on the same instance compare equal.
            drv.ApproveDeviceRequired += _ApproveDeviceRequiredHandler;
        }

        public override void RemoveDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo("Removing device listeners for driver: " + drv.Id);
            drv.ApproveDeviceRequired -= _ApproveDeviceRequiredHandler;
        }

        public override async Task OnDriverAddedAsync(IDriverCommunicator drv)
        {
            await _UpdateHostInfo(drv);
        }

        public override async Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
             await EnqueueToUiThread(() =>
            {
                // Keeps every row except those whose ControllerId equals the removed driver's id,
                // so a row is dropped even if it was added twice.
                HostInfos = _hostInfos.Where(h => h.ControllerId != drv.Id).ToList();
            });
        }

        /// <summary>
        /// Nothing is shown for a driver whose info never finishes initializing or fails to load.
        /// GetControllerNumAsync sits outside the try, so its failures reach the caller of
        /// OnDriverAddedAsync.
        /// </summary>
        private async Task _UpdateHostInfo(IDriverCommunicator drv)
        {
            drivers_api.DeviceInfo devInfo = null;
            try
            {
                int tries = 0;
                // Polls up to 10 times, 100 ms apart, so it waits about one second in all. A
                // success breaks out before the increment, so even success on the last poll leaves
                // tries at 9.
                while (tries < 10)
                {
                    devInfo = await drv.GetDeviceInfoAsync(true);
                    if (devInfo.m_initializing == 0)
                    {
                        break;
                    }
                    await Task.Delay(TimeSpan.FromMilliseconds(100));
                    ++tries;
                }
                if (tries == 10)
                {
                    Logger.LogErr($"It took too much time for device info to initialize");
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.LogErr($"Failed on update Host info for {drv.Id}: {ex.Message}");
                return;
            }

            uint controllerNum = (uint)(await drv.GetControllerNumAsync());

            await EnqueueToUiThread(() =>
            {
                // Set before the safe-mode check, so the driver version still appears when the
                // host row is not added.
                DriverVersion = devInfo.m_driverVersion;

                if (devInfo.m_inSafeMode)
                {
                    Logger.LogInfo("host in safe mode or still not initialized");
                    return;
                }

                // ShowKdpHelp and a null HostSecurity below come from the same validity test, so
                // help is shown exactly when no security string is.
                ShowKdpHelp = !drv.IsSecurityLevelValid(devInfo);
                IsPcieTunnelingDisabled = devInfo.m_securityLevel == PcieTunnelingDisabledSecurityLevel;
                PcieTunneling = IsPcieTunnelingDisabled
                      ? ResourceExtensions.GetLocalized("DISABLE_STRING")
                      : ResourceExtensions.GetLocalized("ENABLE_STRING");
                ShowPcie = !_IsLegacyHost(devInfo.m_hostControllerDeviceId);

                Logger.LogInfo("Adding controller " + drv.Id + " to be shown");

                // FWVersion uses the localized UNKNOWN text when host router info is invalid or
                // the firmware reads "Unknown", and colons become dots, e.g. "1:2" becomes "1.2".
                // The device id is printed in uppercase hex, e.g. generation 3 with id 0x1abc
                // gives "Thunderbolt 3 (1ABC)".
                _hostInfos.Add(new HostControllerInfo
                {
                    ControllerNum = controllerNum,
                    ThunderboltGeneration = $"Thunderbolt {devInfo.m_thunderboltGeneration} ({devInfo.m_hostControllerDeviceId:X})",
                    NumberOfPorts = devInfo.m_numberOfPorts.ToString(),
                    FWVersion = (!devInfo.m_hostRouterInfoValid || devInfo.m_firmwareVersion == "Unknown"
                    ? ResourceExtensions.GetLocalized("UNKNOWN")
                    : devInfo.m_firmwareVersion).Replace(':', '.'),
                    HostSecurity = drv.IsSecurityLevelValid(devInfo)
                        ? _GetSecurityLevelString(devInfo.m_securityLevel, (drivers_api.DeviceInfoFlags)devInfo.m_flags)
                        : null,
                    ControllerId = drv.Id
                });

                // Sorting produces a new list that also becomes the backing field, so later adds
                // append to this sorted copy.
                HostInfos = _hostInfos.OrderBy(h => h.ControllerNum).ToList();
                Logger.LogInfo($"Number of hosts shown - {HostInfos.Count}");

                RaisePropertyChanged(nameof(HostInfos));
            });
        }

        /// <summary>
        /// Returns true only for the listed device ids, which hides the PCIe row; any other id,
        /// including unlisted ones, shows it.
        /// </summary>
        private bool _IsLegacyHost(uint devId)
        {
            switch (devId)
            {
                case 0x1575:
                case 0x1577:
                case 0x15bf:
                case 0x15D2:
                case 0x15d9:
                case 0x15DC:
                case 0x15DD:
                case 0x15DE:
                case 0x15E8:
                case 0x15EB:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Raised by the driver; forwarding it to the callback is all it does.
        /// </summary>
        private void _ApproveDeviceRequiredHandler(object sender, EventArgs e)
        {
            Logger.LogInfo("approve devices event is arrived");
            if (_approvalIsRequiredCallback == null)
            {
                Logger.LogWarn("The view is not listening!");
                return;
            }
            _approvalIsRequiredCallback();
        }

        private static string _GetVersionDescription()
        {
            Windows.ApplicationModel.PackageVersion version = Windows.ApplicationModel.Package.Current.Id.Version;
            return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
        }

        /// <summary>
        /// With the kernel DMA protection flag set, the first three levels use the "-Kernel"
        /// resource keys, while DpOnly and None02 map to the same keys as without it. A level
        /// outside the five cases returns null in either branch.
        /// </summary>
        public static string _GetSecurityLevelString(uint securityLevel, drivers_api.DeviceInfoFlags flags)
        {
            Logger.LogInfo($"security level - {securityLevel}, flags - {flags}");

            if (flags.HasFlag(drivers_api.DeviceInfoFlags.KernelDmaProtectionEnabled))
            {
                switch (securityLevel)
                {
                    case (uint)drivers_api.SecurityLevel.None:
                        return ResourceExtensions.GetLocalized("SL0-Kernel");
                    case (uint)drivers_api.SecurityLevel.Daisy:
                        return ResourceExtensions.GetLocalized("SL1-Kernel");
                    case (uint)drivers_api.SecurityLevel.Ubs:
                        return ResourceExtensions.GetLocalized("SL2-Kernel");
                    case (uint)drivers_api.SecurityLevel.DpOnly:
                        return ResourceExtensions.GetLocalized("SL3");
                    case (uint)drivers_api.SecurityLevel.None02:
                        return ResourceExtensions.GetLocalized("SL4");
                }
                return null;
            }

            switch (securityLevel)
            {
                case (uint)drivers_api.SecurityLevel.None:
                    return ResourceExtensions.GetLocalized("SL0");
                case (uint)drivers_api.SecurityLevel.Daisy:
                    return ResourceExtensions.GetLocalized("SL1");
                case (uint)drivers_api.SecurityLevel.Ubs:
                    return ResourceExtensions.GetLocalized("SL2");
                case (uint)drivers_api.SecurityLevel.DpOnly:
                    return ResourceExtensions.GetLocalized("SL3");
                case (uint)drivers_api.SecurityLevel.None02:
                    return ResourceExtensions.GetLocalized("SL4");
            }
            return null;
        }
    }
}
