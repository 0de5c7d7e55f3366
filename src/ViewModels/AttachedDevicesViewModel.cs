/*
 * Keeps the attached-devices view's port list and single selected device in step with driver
 * events. Tunneled, topology and interdomain events all lead to _UpdateEndPointsForDriverAsync. It
 * clears the selection on the UI thread, has the shared TopologyViewModel rebuild that driver's
 * ports through _GetTopologyDevicesFromTopology, and then picks a selection again. The
 * TopologyViewModel raises TopologyPortsChanged, which rebuilds TopologyPorts as wrappers, and
 * calls _DeviceSelectedHandler when a port's selection changes. Approval events and the
 * connection-state command both just invoke the callback given to the constructor. A driver that
 * reports safe mode only raises the notification flag and gets no topology update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ThunderboltControlApp.Models;
using ThunderboltControlApp.Helpers;
using drivers_api;
using System.Linq;

namespace ThunderboltControlApp.ViewModels
{
    /**
     * This class is responsible for the Topology of the Main Page in
     * the non-Safe mode
     * It listen to the events of each driver and serve the changes to the view
     * by the UWP MVVM pattern. (Observation pattern between the model and the view)
     * By that each change will result in change in the view (even if we changed the 
     * driver, not in the UI thread.
     */
    public sealed class AttachedDevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// The one device selected across all ports; _DeviceSelectedHandler clears every other port
        /// so at most one port shows a selection.
        /// </summary>
        private ITopologyDeviceInfo _selectedDevice;
        private ICommand _changeConnectionStateCommand;
        private ObservableCollection<TbtPortInfoForAttached> _topologyPorts = new ObservableCollection<TbtPortInfoForAttached>();
        private bool _needToShowSafeModeNotification;
        private readonly Action _approvalIsRequiredCallback;

        public ITopologyDeviceInfo SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // Raising CanExecuteChanged after the value is stored lets a bound button re-check
                // the new device; the cast holds because the getter only ever creates a
                // RelayCommand.
                Set(ref _selectedDevice, value);
                ((RelayCommand)ChangeConnectionStateCommand).OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Owns the per-driver ports and their devices; TopologyPorts below is a wrapper list
        /// rebuilt from it, not a separate source.
        /// </summary>
        TopologyViewModel<ITopologyDeviceInfo> _topologyVm;

        public ObservableCollection<TbtPortInfoForAttached> TopologyPorts
        {
            get { return _topologyPorts; }
        }

        /// <summary>
        /// Created on first use; it can run only when a device is selected and that device is not
        /// interdomain, so P2P connections keep it disabled.
        /// </summary>
        public ICommand ChangeConnectionStateCommand => _changeConnectionStateCommand ??
            (_changeConnectionStateCommand = new RelayCommand(_ChangeConnectionStateHandler, () => SelectedDevice != null && !SelectedDevice.IsInterdomain));

        public bool NeedToShowSafeModeNotification
        {
            get { return _needToShowSafeModeNotification; }
            set { Set(ref _needToShowSafeModeNotification, value); }
        }

        public AttachedDevicesViewModel(Action approvalIsRequiredCallback, IUiDispatcher uiDispatcher) : base(uiDispatcher)
        {
            _approvalIsRequiredCallback = approvalIsRequiredCallback;
            // The builder turns a driver's raw topology into devices, and the handler is called
            // back when a user or code selects a device in a port.
            _topologyVm = new TopologyViewModel<ITopologyDeviceInfo>(uiDispatcher,_GetTopologyDevicesFromTopology,_DeviceSelectedHandler);
            _topologyVm.TopologyPortsChanged += _TopologyPortsCollectionWasChanged;
        }

        /// <summary>
        /// Rebuilds instead of patching: with 2 ports in _topologyVm, the list is cleared and 2 new
        /// wrappers are added. Each wrapper points at the same underlying port, so a selection set
        /// through it reaches _topologyVm.
        /// </summary>
        private void _TopologyPortsCollectionWasChanged(object sender, EventArgs e)
        {
            Logger.LogInfo($"Topology was changed, sync the TopologyPorts with the Topology of {_topologyVm.TopologyPorts.Count} ports");
            TopologyPorts.Clear();
            foreach (var port in _topologyVm.TopologyPorts)
            {
                TopologyPorts.Add(new TbtPortInfoForAttached(port));
            }
        }

        public override void AddDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Adding device listeners for driver: {drv.Id}");
            // Approval requests go to the callback; the other three events all trigger a full
            // refresh of the sending driver's ports.
            drv.ApproveDeviceRequired += _ApproveDeviceRequiredHandler;
            drv.DeviceTunneled += _RefreshTopologyHandler;
            drv.TopologyChanged += _RefreshTopologyHandler;
            drv.InterdomainConnectionChanged += _RefreshTopologyHandler;
        }

        public override void RemoveDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Removing device listeners for driver: {drv.Id}");
            // Must detach the same handlers that AddDriverEventListeners attached, or a removed
            // driver would keep refreshing the list.
            drv.ApproveDeviceRequired -= _ApproveDeviceRequiredHandler;
            drv.DeviceTunneled -= _RefreshTopologyHandler;
            drv.TopologyChanged -= _RefreshTopologyHandler;
            drv.InterdomainConnectionChanged -= _RefreshTopologyHandler;
        }

        public override async Task OnDriverAddedAsync(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Driver added: {drv.Id}");
            // A driver in safe mode gets only the notification; its endpoints are not loaded here.
            if (await Utilities.GetSafeModeIndicationAsync(drv))
            {
                await EnqueueToUiThread(() => NeedToShowSafeModeNotification = true);
            }
            else
            {
               await _UpdateEndPointsForDriverAsync(drv);
            }
        }
        
        public override async Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
            // Removal is left to the topology view model; the TopologyPortsChanged event then
            // rebuilds the wrapper list.
            await _topologyVm.OnDriverRemovedAsync(drv);
        }

        private async void _RefreshTopologyHandler(object sender, DriverEventArgs e)
        {
            Logger.LogInfo($"{e.EventFromDriver.m_event} event is arrived");
            // The sender is the driver to refresh, so an event raised with any other sender is
            // logged and ignored.
            if (sender is IDriverCommunicator drv)
            {
                await _UpdateEndPointsForDriverAsync(drv);
            }
            else
            {
                Logger.LogErr("DriverCommunicator is Null");
            }
        }
        private void _ApproveDeviceRequiredHandler(object sender, EventArgs e)
        {
            Logger.LogInfo("approve devices event is arrived");
            if (_approvalIsRequiredCallback == null)
            {
                Logger.LogWarn("The view is not listening!");
                return;
            }
            _approvalIsRequiredCallback.Invoke();
        }

        /// <summary>
        /// Running the command does not change the connection itself; it hands control to the
        /// approval view through the same callback.
        /// </summary>
        private void _ChangeConnectionStateHandler()
        {
            if (_approvalIsRequiredCallback == null)
            {
                Logger.LogErr("Approval is required, need to move to other window, but the view isn't listening!");
                return;
            }
            _approvalIsRequiredCallback.Invoke();
        }

        private async Task _UpdateEndPointsForDriverAsync(IDriverCommunicator drv)
        {
            // Clearing first also refreshes the command's CanExecute, so it stays disabled while
            // ports are rebuilt. Reselecting waits until the update has finished, so it sees the
            // new devices.
            await EnqueueToUiThread(() => SelectedDevice = null);
            await _topologyVm.UpdatePortsWithDevicesForDriver(drv);
            await EnqueueToUiThread(() =>
            {
                _UpdateSelectedDevice();
            });
        }

        /// <summary>
        /// An existing selection wins. Otherwise the first device of the first non-empty port is
        /// picked: with port 1 empty and port 2 holding 3 devices, port 2 gets index 0.
        /// </summary>
        private void _UpdateSelectedDevice()
        {
            foreach(var port in TopologyPorts)
            {
                if(port.SelectedDevice != null)
                {
                    Logger.LogInfo($"Device {port.SelectedDevice.DeviceName} is already selected, no need to select from code.");
                    return;
                }
            }
            //if we are here we don't have any selected device.
            foreach (var port in TopologyPorts)
            {
                if (port.Devices.Count > 0)
                {
                    Logger.LogInfo($"Found a port - {port.PortNum} with devices, select the first one in it");
                    // Both index and device are set on the wrapped port so the list position and
                    // the selected item agree.
                    port.SelectedIndex = 0;  
                    port.SelectedDevice = port.Devices.First();
                    return;
                }
            }
        }

        private void _DeviceSelectedHandler(object sender, EventArgs e)
        {
            // The sender is the port whose selection changed; anything else is logged and dropped.
            if (!(sender is TbtPortInfo<ITopologyDeviceInfo> selectedPort))
            {
                Logger.LogErr("The sender must be of type TbtPortInfo");
                return;
            }
            Logger.LogInfo($"Device is selected in portnum - {selectedPort.PortNum}");
            foreach (var port in _topologyVm.TopologyPorts)
            {
                // Ports are matched by PortNum, so every port with a different number loses its
                // selection and only the sender keeps one.
                if (port.PortNum != selectedPort.PortNum)
                {
                    port.ClearSelectedDevice();
                }
            }
            SelectedDevice = selectedPort.SelectedDevice;
        }

        /// <summary>
        /// A null topology gives an empty list. Otherwise all endpoints come first, followed by
        /// interdomain connections, and only those whose m_state equals 4 are kept.
        /// </summary>
        private static List<ITopologyDeviceInfo> _GetTopologyDevicesFromTopology(IDriverCommunicator drv, TopologyInfo topology)
        {
            List<ITopologyDeviceInfo> devices = new List<ITopologyDeviceInfo>();
            if (topology == null)
            {
                Logger.LogWarn($"Received empty topology");
                return devices;
            }
            Logger.LogInfo($"Getting topology devices fro driver: {drv.Id} from topology with {topology.m_endPoints.Count} endpoints");
            foreach (var ep in topology.m_endPoints)
            {
                // The raw state is cast straight to EndPointInfo.State, and the raw power value is
                // turned into display text before the device is built.
                EndPointTopologyInfo newEndPoint = new EndPointTopologyInfo(drv, ep.m_vendorName, ep.m_modelName, ep.m_uniqueID,
                        (EndPointInfo.State)ep.m_state, _GetPowerModeString(ep.m_devicePower), ep.m_routeString);
                devices.Add(newEndPoint);
            }
            foreach (var p2p in topology.m_interDomainConnections)
            {
                if (p2p.m_state == 4)
                {
                    P2PTopologyInfo ip = new P2PTopologyInfo(drv, p2p.m_remoteHostName, p2p.m_routeString);
                    devices.Add(ip);
                }

            }
            return devices;
        }

        /// <summary>
        /// Turns the driver's power value into a localized label; any value matching none of the
        /// cases shows the unknown-power text.
        /// </summary>
        private static string _GetPowerModeString(uint powerMode)
        {
            switch (powerMode)
            {
                case (uint)EndPointInfo.PowerMode.Self:
                    return ResourceExtensions.GetLocalized("DEVICE_POWER_SELF");
                case (uint)EndPointInfo.PowerMode.Bus:
                    return ResourceExtensions.GetLocalized("DEVICE_POWER_BUS");
                case (uint)EndPointInfo.PowerMode.Both:
                    return ResourceExtensions.GetLocalized("DEVICE_POWER_BUS");
                default:
                    return ResourceExtensions.GetLocalized("POWER_MODE_UNKNOWN");
            }
        }
    }
}
