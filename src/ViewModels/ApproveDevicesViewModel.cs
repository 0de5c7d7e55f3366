/*
 * Lets the user approve or reject the Thunderbolt devices connected through each driver, and sends
 * those choices to the drivers. Driver events and driver additions make the embedded topology view
 * model rebuild its ports, using _GetAllDevices to build an ApproveDeviceInfo for each endpoint;
 * the rebuilt ports are then mirrored into TopologyPorts. Changing a device's SelectedIndex calls
 * back into _OnApproveSelectionChanged, which keeps the _devicesToApprove queue and each device's
 * ChoiceEnabled up to date. The approve command adds the still-rejected enabled devices to the
 * queue, sends one approval per device in order, clears the queue and exits the application.
 */
using drivers_api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.ViewModels
{
    public sealed class ApproveDevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// Setting true also clears ApprovalActionsAreExpected, so driver events stop refreshing
        /// the topology; setting false does not restore it.
        /// </summary>
        public bool NoSecurity
        {
            get => _noSecurity;
            set
            {
                if (value)
                {
                    ApprovalActionsAreExpected = false;
                }
                Set(ref _noSecurity, value);
            }
        }

        public ObservableCollection<TbtPortInfoForApprove> TopologyPorts
        {
            get => _topologyPorts;
        }

        /// <summary>
        /// Created lazily on first access; its enabled state is re-queried only when
        /// _NotifyDevicesToApproveWereChanged raises CanExecuteChanged.
        /// </summary>
        public ICommand ApproveDevicesCommand => _approveDevicesCommand ?? (_approveDevicesCommand = new RelayCommand(_ApproveDevicesHandler, _ApproveDevicesEnabled));

        public bool ApprovalActionsAreExpected
        {
            get => _approvalActionsAreExpected;
            set => Set(ref _approvalActionsAreExpected, value);
        }

        public bool IsAutoConnectEnable
        {
            get => _isAutoConnectEnable;
            set => Set(ref _isAutoConnectEnable, value);
        }

        public ApproveDevicesViewModel(IUiDispatcher uiDispatcher) : base(uiDispatcher)
        {
            // _GetAllDevices is the factory the topology view model uses to turn a driver's
            // topology into device rows.
            _topologyVm = new TopologyViewModel<ApproveDeviceInfo>(uiDispatcher, _GetAllDevices, null);
            _topologyVm.TopologyPortsChanged += _TopologyPortsCollectionWasChanged;
        }

        /// <summary>
        /// Discards all wrappers and rebuilds one per current topology port, so TopologyPorts
        /// always matches _topologyVm.TopologyPorts in count and order.
        /// </summary>
        private void _TopologyPortsCollectionWasChanged(object sender, EventArgs e)
        {
            TopologyPorts.Clear();
            foreach (var topologyPort in _topologyVm.TopologyPorts)
            {
                TopologyPorts.Add(new TbtPortInfoForApprove(topologyPort));
            }
        }

        /// <summary>
        /// All three driver events go to one handler, which refreshes the whole topology for the
        /// sending driver whatever the event type.
        /// </summary>
        public sealed override void AddDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo("Adding device listeners for driver: " + drv.Id);

            drv.ApproveDeviceRequired += _DriverEventHandler;
            drv.TopologyChanged += _DriverEventHandler;
            drv.DeviceTunneled += _DriverEventHandler;
        }

        public sealed override void RemoveDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo("Removing device listeners for driver: " + drv.Id);
            drv.ApproveDeviceRequired -= _DriverEventHandler;
            drv.TopologyChanged -= _DriverEventHandler;
            drv.DeviceTunneled -= _DriverEventHandler;
        }


        public sealed override async Task OnDriverAddedAsync(IDriverCommunicator drv)
        {
            try
            {

                // In safe mode the method returns before the topology refresh at its end, so no
                // devices are shown for this driver.
                bool isSafeMode = await Utilities.GetSafeModeIndicationAsync(drv);

                if (isSafeMode)
                {
                    Logger.LogInfo("The controller is in safe mode, nothing to do.");
                    return;
                }

                DeviceInfo deviceInfo = await drv.GetDeviceInfoAsync(false);

                if (deviceInfo.m_securityLevel == (uint) USBCSecurityLevel.NoSecurity)
                {
                    Logger.LogInfo("Security level is SL0. Nothing to approve");
                    await EnqueueToUiThread(() => NoSecurity = true);
                    return;
                }

                // Levels above Ubs are decided by the driver itself, so the UI stops expecting
                // user actions and skips the refresh.
                if (deviceInfo.m_securityLevel > (uint)SecurityLevel.Ubs)
                {
                    Logger.LogInfo($"Security level is {deviceInfo.m_securityLevel}. Handling automatically");
                    await EnqueueToUiThread(() => ApprovalActionsAreExpected = false);
                    return;
                }
                else
                {
                    IsAutoConnectEnable = ((DeviceInfoFlags)deviceInfo.m_flags).HasFlag(DeviceInfoFlags.AutoConnectEnabled);
                }
            }
            catch (Exception e)
            {
                Logger.LogInfo("Got error while communicating with the added driver: " + drv.Id);
                Logger.LogInfo("Message is : " + e.Message);
                Logger.LogInfo("Stack is : " + e.StackTrace);
            }

            // Also reached after a caught exception, because the catch only logs, so a
            // communication error still refreshes this driver's ports.
            await _topologyVm.UpdatePortsWithDevicesForDriver(drv);
            _NotifyDevicesToApproveWereChanged();
        }

        public sealed override async Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
            // Ports are updated first; queued choices for the removed driver are then dropped on
            // the UI thread, and the command is re-queried only if at least one was removed.
            await _topologyVm.OnDriverRemovedAsync(drv);
            await EnqueueToUiThread(() =>
            {
                if (_devicesToApprove.RemoveAll(d => d.DrvCom.Id == drv.Id) > 0)
                {
                    _NotifyDevicesToApproveWereChanged();
                }
            });
        }

        /// <summary>
        /// async void because it is an event handler; any exception thrown after the await is not
        /// observed by the driver raising the event.
        /// </summary>
        private async void _DriverEventHandler(object sender, DriverEventArgs e)
        {
            Logger.LogInfo(e.EventFromDriver.m_event + " event is arrived.");
            if (!ApprovalActionsAreExpected)
            {
                return; // nothing to do - choice wil be made automatically by driver
            }
            // Events whose sender is not an IDriverCommunicator cannot be tied to a driver, so
            // only an error is logged.
            IDriverCommunicator drv = sender as IDriverCommunicator;
            if (drv != null)
            {
                await _topologyVm.UpdatePortsWithDevicesForDriver(drv);
                _NotifyDevicesToApproveWereChanged();
            }
            else
            {
                Logger.LogErr("DriverCommunicator is Null");
            }
        }

        private void _NotifyDevicesToApproveWereChanged()
        {
            ((RelayCommand) (ApproveDevicesCommand)).OnCanExecuteChanged();
        }

        /// <summary>
        /// Builds one row per topology endpoint, each wired to _OnApproveSelectionChanged, and sets
        /// ChoiceEnabled across the new list before it is returned.
        /// </summary>
        private List<ApproveDeviceInfo> _GetAllDevices(IDriverCommunicator drv, TopologyInfo topology)
        {
            List<ApproveDeviceInfo> childDevicesOfPort = topology.m_endPoints.Select(
                                                        ep => new ApproveDeviceInfo(drv, ep, _OnApproveSelectionChanged)).ToList();
            _UpdateChoiceEnabled(childDevicesOfPort);
            return childDevicesOfPort;
        }

        /// <summary>
        /// The first change to a device queues it, whatever the choice. A later change to Rejected
        /// removes it and its descendants, a change back to the initial type removes it alone, and
        /// any other change keeps it queued. Example: initial ApprovedOnce, user picks Rejected
        /// (queued), then ApprovedOnce (removed).
        /// </summary>
        private void _OnApproveSelectionChanged(ApproveDeviceInfo dev)
        {
            if (_devicesToApprove.IndexOf(dev) < 0)
            {
                _devicesToApprove.Add(dev);
            }
            else
            {
                // Rejected counts as not approved. This removes the device and every queued
                // device whose route string starts with its route string, which covers the device
                // itself and all its descendants.
                if (dev.ApproveType == ApprovePciDeviceConnectionData.ApprovalTypes.Rejected)
                {
                    _devicesToApprove.RemoveAll(d => _DeviceHasThisAncestor(d, dev));
                }
                else if (dev.ApproveType == dev.InitialApproveType)
                {
                    // Returning to the starting choice means there is nothing to send for this
                    // device.
                    _devicesToApprove.Remove(dev);
                }
            }
            // ChoiceEnabled is recomputed only for the port that holds the changed device, since
            // parents are looked up within one port's device list.
            var changedPort = TopologyPorts.FirstOrDefault(p => p.Devices.FirstOrDefault(ep => ep == dev) != null);
            _UpdateChoiceEnabled(changedPort.Devices);
            _NotifyDevicesToApproveWereChanged();
        }

        /// <summary>
        /// Compares the first ancestor-length bytes of the device's route string with the
        /// ancestor's whole route string.
        /// </summary>
        private bool _DeviceHasThisAncestor(ApproveDeviceInfo device, ApproveDeviceInfo ancestor)
        {
            return (device.RouteString.Take(ancestor.RouteString.Length).SequenceEqual(ancestor.RouteString));
        }

        /// <summary>
        /// A device's choice is enabled only when no device above it in the same list is Rejected.
        /// </summary>
        private void _UpdateChoiceEnabled(IEnumerable<ApproveDeviceInfo> devices)
        {
            foreach (ApproveDeviceInfo dev in devices)
            {
                dev.ChoiceEnabled = _IsParentApproved(devices, dev.RouteString);
            }
        }

        /// <summary>
        /// Walks upward through _GetParent until a root is reached; any Rejected device on the way
        /// makes the result false.
        /// </summary>
        private static bool _IsParentApproved(IEnumerable<ApproveDeviceInfo> devices, byte[] rs)
        {
            ApproveDeviceInfo parent = _GetParent(devices, rs);
            if (parent == null)
            {
                return true;
            }
            return (IsDeviceApproved(parent) && _IsParentApproved(devices, parent.RouteString));
        }

        private static bool IsDeviceApproved(ApproveDeviceInfo parent)
        {
            return (parent.ApproveType != ApprovePciDeviceConnectionData.ApprovalTypes.Rejected);
        }

        /// <summary>
        /// Route strings of two bytes or fewer count as roots, so their ChoiceEnabled is always
        /// true.
        /// </summary>
        private static ApproveDeviceInfo _GetParent(IEnumerable<ApproveDeviceInfo> devices, byte[] childRouteString)
        {
            if (childRouteString.Length <= 2)
            {
                return null; // Root device, which have Null parent
            }
            // Otherwise returns the first device in the sequence whose route string starts with
            // the same bytes as the child's route string without its last byte.
            return devices.FirstOrDefault(item => item.RouteString.Take(childRouteString.Length - 1)
                                              .SequenceEqual(childRouteString.Take(childRouteString.Length - 1)));
        }

        private async void _ApproveDevicesHandler()
        {
            ApprovePciDeviceConnectionData pcieDeviceEndPointApproveData = new ApprovePciDeviceConnectionData();
            Logger.LogInfo("Starting to send approve on connected devices");
            try
            {
                // Rejections are gathered at send time, so devices left Rejected are sent even if
                // the user never touched them. Only devices whose choice is enabled and that are
                // not queued already are included.
                _devicesToApprove.AddRange(_GetDevicesToReject().Except(_devicesToApprove));
                Logger.LogInfo("Number of devices to approve " + _devicesToApprove.Count);
                // Devices are sent one at a time; _SendApprove rethrows, so a failure skips every
                // device after it in the queue.
                foreach (var device in _devicesToApprove)
                {
                    Logger.LogInfo("Device: " + Utilities.ByteArrToStr(device.UniqueID));
                    Logger.LogInfo("RouteString: " + Utilities.ByteArrToStr(device.RouteString));
                    Logger.LogInfo("ConnectionId: " + device.ConnectionId.ToString());
                    Logger.LogInfo("User choice: " + device.ApproveType.ToString());

                    // One data object is reused, with all four fields overwritten before each
                    // send.
                    pcieDeviceEndPointApproveData.m_ConnectionID = device.ConnectionId;
                    pcieDeviceEndPointApproveData.m_routeString = device.RouteString;
                    pcieDeviceEndPointApproveData.m_uniqueID = device.UniqueID;
                    pcieDeviceEndPointApproveData.m_approvalType = device.ApproveType;
                    await _SendApprove(device.DrvCom, pcieDeviceEndPointApproveData);
                }
            }
            catch (Exception e)
            {
                Logger.LogInfo("Sending Approve on devices fail: " + e);
            }
            Logger.LogInfo("Sending approves is finished!");
            // The queue is cleared and the application exits even when a send failed.
            _devicesToApprove.Clear();
            _NotifyDevicesToApproveWereChanged();
            App.ExitGracefully();
        }

        /// <summary>
        /// The command is enabled while any device is queued or any enabled device is still set to
        /// Rejected.
        /// </summary>
        private bool _ApproveDevicesEnabled()
        {
            return ((_GetDevicesToReject().Count > 0) || (_devicesToApprove.Count > 0));
        }

        /// <summary>
        /// Collects, across all ports, the devices whose choice is enabled and whose ApproveType is
        /// Rejected; disabled devices under a rejected parent are left out.
        /// </summary>
        private IList<ApproveDeviceInfo> _GetDevicesToReject()
        {
            List<ApproveDeviceInfo> userRejects = new List<ApproveDeviceInfo>();
            foreach (var port in TopologyPorts)
            {
                userRejects.AddRange(port.Devices.Where(d => d.ChoiceEnabled && (d.ApproveType == ApprovePciDeviceConnectionData.ApprovalTypes.Rejected)));
            }
            return userRejects;
        }

        private async Task _SendApprove(IDriverCommunicator drv, ApprovePciDeviceConnectionData deviceApproveData)
        {
            try
            {
                await drv.ApprovePciDeviceAsync(deviceApproveData);
                Logger.LogInfo("Device Approve sent for " + Utilities.ByteArrToStr(deviceApproveData.m_uniqueID));
            }
            catch (Exception e)
            {
                Logger.LogInfo("Error Sending Device Approve: " + e.Message);
                // The caught exception is rethrown so that _ApproveDevicesHandler stops sending.
                throw e;
            }
        }

        private ObservableCollection<TbtPortInfoForApprove> _topologyPorts = new ObservableCollection<TbtPortInfoForApprove>();
        private bool _noSecurity;
        /// <summary>
        /// Starts true so that driver events are handled until OnDriverAddedAsync sees a security
        /// level that the driver decides on its own.
        /// </summary>
        private bool _approvalActionsAreExpected = true;
        private ICommand _approveDevicesCommand;
        /// <summary>
        /// Holds the device objects that are also listed in TopologyPorts, and is changed by
        /// reference.
        /// </summary>
        private readonly List<ApproveDeviceInfo> _devicesToApprove = new List<ApproveDeviceInfo>();
        private bool _isAutoConnectEnable;
        private TopologyViewModel<ApproveDeviceInfo> _topologyVm;
    }

    /// <summary>
    /// One endpoint row in the approval list; a change of SelectedIndex changes ApproveType and
    /// notifies the owning view model.
    /// </summary>
    public sealed class ApproveDeviceInfo : Observable, ITbtDeviceBase
    {
        public string DeviceName => _ep.DeviceName;
        public byte[] UniqueID => _ep.UniqueID;
        public byte[] RouteString { get; }
        public byte ConnectionId { get; }
        /// <summary>
        /// Localized text for devices flagged in the ACL, otherwise empty.
        /// </summary>
        public string DeviceInACL => _isInACL ?
                "DEVICE_IN_ACL".GetLocalized() :
                "";

        public bool ChoiceEnabled
        {
            get => _choiceEnabled;
            set => Set(ref _choiceEnabled, value);
        }

        /// <summary>
        /// True when the endpoint is in neither the Tunneled nor the Tunneling state; fixed at
        /// construction.
        /// </summary>
        public bool DontChoiceEnabled { get; }

        public int SelectedIndex
        {
            get => _SelectedIndex;
            set
            {
                // Re-selecting the same index does nothing, so the callback runs only on real
                // changes.
                if (value != _SelectedIndex)
                {
                    _SelectedIndex = value;
                    ApproveType = _IndexToApproveType(value);
                    _approveSelectionChangedCallback(this);
                }
            }
        }

        public IDriverCommunicator DrvCom => _ep.DrvCom;
        public  ApprovePciDeviceConnectionData.ApprovalTypes InitialApproveType { get; }

        /// <summary>
        /// Defaults to ApprovedOnce, which matches the default SelectedIndex of 0.
        /// </summary>
        public ApprovePciDeviceConnectionData.ApprovalTypes ApproveType { get; private set; } = ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedOnce;

        /// <summary>
        /// The constructor sets the backing field and ApproveType directly, so the callback is not
        /// called while the row is built.
        /// </summary>
        public ApproveDeviceInfo(IDriverCommunicator drv, EndPointInfo ep, Action<ApproveDeviceInfo> approveSelectionChangedCallback)
        {
            _ep = new TbtEndPointWithState(drv, ep.m_vendorName, ep.m_modelName, ep.m_uniqueID, (EndPointInfo.State)ep.m_state, ep.m_routeString);
            // ToArray gives the row its own copy of the endpoint's route string.
            RouteString = ep.m_routeString.ToArray();
            ConnectionId = ep.m_ConnectionID;
            // Only the exact value 1 counts as being in the ACL.
            _isInACL = ep.m_isInAcl == 1;
            DontChoiceEnabled = ((_ep.StateVal != EndPointInfo.State.Tunneled) && (_ep.StateVal != EndPointInfo.State.Tunneling));
            // ACL membership takes precedence over the endpoint state, so an ACL device starts at
            // index 1 even if its state would start it as Rejected.
            if (_isInACL)
            {
                _SelectedIndex = 1;
                ApproveType = ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedAlwaysAddToPreBoot;
            }
            else if ((_ep.StateVal == EndPointInfo.State.Rejected) || (_ep.StateVal == EndPointInfo.State.WaitingForUserApproval) || (_ep.StateVal == EndPointInfo.State.UpstreamNotTunneled))
            {
                // Devices that are rejected, waiting for approval or whose upstream is not
                // tunneled start as Rejected; all other states keep index 0.
                _SelectedIndex = 2;
                ApproveType = ApprovePciDeviceConnectionData.ApprovalTypes.Rejected;
            }
            _approveSelectionChangedCallback = approveSelectionChangedCallback;
            // Recorded after the choice above so that _OnApproveSelectionChanged can tell when the
            // user has returned to the starting choice.
            InitialApproveType = ApproveType;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to ApprovedOnce, ApprovedAlwaysAddToPreBoot and Rejected.
        /// </summary>
        private static ApprovePciDeviceConnectionData.ApprovalTypes _IndexToApproveType(int index)
        {
            var approveType = ApprovePciDeviceConnectionData.ApprovalTypes.Rejected;
            switch (index)
            {
                case 0:
                    approveType = ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedOnce;
                    break;
                case 1:
                    approveType = ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedAlwaysAddToPreBoot;
                    break;
                case 2:
                    approveType = ApprovePciDeviceConnectionData.ApprovalTypes.Rejected;
                    break;
                // Any other index is logged and yields Rejected, the initial value.
                default:
                    Logger.LogErr($"Unknown index {index}");
                    break;
            }
            return approveType;
        }

        private readonly TbtEndPointWithState _ep;
        private readonly bool _isInACL;
        private bool _choiceEnabled;
        private int _SelectedIndex;
        private readonly Action<ApproveDeviceInfo> _approveSelectionChangedCallback;
    }

    /// <summary>
    /// Wraps a topology port for binding, exposing its number and its device list.
    /// </summary>
    public sealed class TbtPortInfoForApprove : Observable
    {
        public uint PortNum => _port.PortNum;

        public ObservableCollection<ApproveDeviceInfo> Devices => _port.Devices;

        public TbtPortInfoForApprove(TbtPortInfo<ApproveDeviceInfo> port)
        {
            _port = port;
            _port.PropertyChanged += _PortPropertyChangedHandler;
        }

        /// <summary>
        /// Any property change on the wrapped port is raised as a change of Devices, so bindings
        /// read the list again.
        /// </summary>
        private void _PortPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Devices));
        }

        private readonly TbtPortInfo<ApproveDeviceInfo> _port;
    }
}
