using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.ViewManagement;

using drivers_api;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.ViewModels
{
    /// <summary>
    /// Represents Topology.
    /// Contains collection of ports that look like in devices manager:
    /// LC ports and non-LC ports together
    /// Ports are initialized with info about port number, port group and controller number.
    /// End points are added in response to events from ETW
    /// </summary>
    /// <typeparam name="T">Type of device in end points</typeparam>
    internal sealed class TopologyViewModel<T> where T : class, ITbtDeviceBase
    {
        /// <summary>
        /// Dispatcher used to move every TopologyPorts change onto the UI thread, so the list is
        /// only mutated there.
        /// </summary>
        private readonly IUiDispatcher _uiDispatcher;

        // Function that query device manager about devices that should be added to topology.
        // The function can return nothing, that means that topology UI will contain only supported ports
        private readonly Func <IDriverCommunicator, drivers_api.TopologyInfo, List<T>> _getDevices;

        /// <summary>
        /// Optional; when null, ports are created without a DeviceWasSelected subscriber.
        /// </summary>
        private readonly EventHandler _deviceSelectedHandler;

        internal TopologyViewModel(
            IUiDispatcher uiDispatcher,
            Func<IDriverCommunicator, drivers_api.TopologyInfo, List<T>> getDevices,
            EventHandler deviceSelectedHandler = null)
        {
            _uiDispatcher = uiDispatcher;
            _getDevices = getDevices;
            _deviceSelectedHandler = deviceSelectedHandler;
        }

        /// <summary>
        /// Initialize collection of ports
        /// </summary>
        internal IList<TbtPortInfo<T>> TopologyPorts { get; private set; } = new List<TbtPortInfo<T>>();

        /// <summary>
        /// Event that raises when topology changed
        /// </summary>
        public event EventHandler TopologyPortsChanged;


        /// <summary>
        /// Cleans the list of ports for specified controller,
        /// queries devices and adds devices to the ports
        /// </summary>
        /// <param name="drv">driver for which the ports should be cleaned</param>
        /// <returns>Task</returns>
        internal async Task UpdatePortsWithDevicesForDriver(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Update ports for driver {drv.Id}");

            // Gather data so at will not happen on UI tread
            int controllerNum = drv.TryGetControllerNum();
            // A negative value means the cached number is not available yet, so the driver is
            // queried asynchronously.
            if (controllerNum < 0) {
                controllerNum = await drv.GetControllerNumAsync();
            }
            Logger.LogInfo($"ControllerNum for drv : {drv.Id} is {controllerNum}");

            int firstPort = drv.TryGetFirstSystemPortNum();
            if (firstPort < 0) {
                firstPort = await drv.GetFirstSystemPortNumAsync();
            }
            Logger.LogInfo($"First port num for drv : {drv.Id} is {firstPort}");

            // A null cached info falls back to an async query; devInfo is then dereferenced on the
            // UI thread without a further null check.
            drivers_api.DeviceInfo devInfo = drv.TryGetDeviceInfo();
            if (devInfo == null) {
                devInfo = await drv.GetDeviceInfoAsync(false);
            }

            Logger.LogInfo($"Getting devices to add for drv : {drv.Id}");
            // Fetched before switching to the UI thread so the driver query does not block it.
            List<T> devicesToAdd = await _GetDevicesToShowAsync(drv);
            Logger.LogInfo($"Got {devicesToAdd.Count} devices to add for driver {drv.Id}");

            if (devicesToAdd.Count == 0)
            {
                Logger.LogInfo($"There are no devices connected");
            }

            // Move all changes to UI thread to avoid race conditions
            // This code should run synchronously and not release UI thread until all changes will be made
            await _uiDispatcher.RunAsync(() =>
            {
                Logger.LogInfo("Starting to work synchronously on UI thread");
                // Order matters: the controller's old ports are removed first, then recreated,
                // then devices attached, so ports are never duplicated and devices always land on
                // fresh ports.
                _CleanControllerPorts(controllerNum);
                _PreparePortsForController(controllerNum, firstPort, devInfo.m_numberOfPorts, devInfo.m_enabledPorts);
                devicesToAdd.ForEach((ep) => _AddEndPointToPort(controllerNum, ep));

                // Ports from several controllers are appended in arrival order; sorting by PortNum
                // keeps the UI order stable after any controller update.
                TopologyPorts = TopologyPorts.OrderBy(p => p.PortNum).ToList();

                // Raised only after the whole rebuild, so listeners never see a half-updated list.
                TopologyPortsChanged?.Invoke(this, EventArgs.Empty);
            });

            return;
        }

        internal async Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
            Logger.LogInfo("Driver with id " + drv.Id + " was removed");
            // Always queries asynchronously rather than using the cached value.
            int controllerNum = await drv.GetControllerNumAsync();            

            await _uiDispatcher.RunAsync(() =>
            {
                _CleanControllerPorts(controllerNum);
                TopologyPortsChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Adds specified number of ports to ports collection
        /// </summary>
        /// <param name="controllerNum">Number of controller to which the ports are belong</param>
        /// <param name="firstPort">Number of the first port</param>
        /// <param name="numOfPorts">Number of ports to add</param>
        private void _PreparePortsForController(int controllerNum, int firstPort, uint numOfPorts, uint enabledPortsMask)
        {
            Logger.LogInfo($"Preparing ports for controller {controllerNum}, first port is {firstPort}, " +
                $"number of ports is {numOfPorts}, enabled ports are {enabledPortsMask}");

            // One port per number from firstPort to firstPort + numOfPorts - 1, each taking the
            // next lowest enabled bit as its group; for example mask 0b1010 with two ports gives
            // groups 1 and 3.
            for (int portNum = firstPort; portNum < firstPort + numOfPorts; portNum++)
            {
                int portGroup = _GetEnabledLsb(enabledPortsMask);
                // Fewer set bits than ports: the remaining ports are not created, but ports
                // already added stay in the list.
                if (portGroup < 0)
                {
                    Logger.LogCritical("Number of ports doesn't fit to enabled ports. " +
                        $"Number of ports {numOfPorts}, enabled ports {enabledPortsMask}");
                    return;
                }

                // unset - port done, handled
                enabledPortsMask &= ~((uint)1 << portGroup);

                TbtPortInfo<T> port = new TbtPortInfo<T>()
                {
                    ControllerNum = (uint)controllerNum,
                    PortNum = (uint)portNum,
                    PortGroupIndex = (uint)portGroup
                };

                if (_deviceSelectedHandler != null)
                {
                    port.DeviceWasSelected += _deviceSelectedHandler;
                }

                TopologyPorts.Add(port);
            }
        }

        /// <summary>
        /// Returns index of LSB enabled bit in mask
        /// </summary>
        /// <param name="bitMask"></param>
        /// <returns>-1 if not found</returns>
        private int _GetEnabledLsb(uint bitMask)
        {
            // Checks all 32 bits from bit 0 upward, so the lowest set bit wins; a zero mask
            // returns -1.
            const int NumOfbits = sizeof(uint) * 8;
            for (int i = 0; i < NumOfbits; i++)
            {
                if (((bitMask >> i) & 1) == 1)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Queries driver about connected devices, casts devices to correct type
        /// </summary>
        /// <param name="drv">Driver with which the query should be made</param>
        /// <returns>Devices to show</returns>
        private async Task<List<T>> _GetDevicesToShowAsync(IDriverCommunicator drv)
        {
            drivers_api.TopologyInfo topology = null;

            try
            {
                // On failure topology stays null and is still passed to _getDevices, which must
                // accept a null topology.
                topology = await drv.GetTopologyInfoAsync();
            }
            catch (Exception e)
            {
                Logger.LogErr(
                    $"Failed to get Topology State for driver with id {drv.Id}: {e.Message}");
            }

            return _getDevices(drv, topology);
        }

        /// <summary>
        /// Go over the list of ports and clean the end points of the ports 
        /// that has passed controller number
        /// </summary>
        /// <param name="controllerNum">controller number which ports must be cleaned</param>
        private void _CleanControllerPorts(int controllerNum)
        {
            Logger.LogInfo($"Cleaning ports for controller {controllerNum}");
            // Builds a new list rather than removing in place, so any reference to the old list is
            // left unchanged.
            TopologyPorts = TopologyPorts.Where(p => p.ControllerNum != controllerNum).ToList();
        }

        /// <summary>
        /// Adds end point to the apropriate port by its route string
        /// </summary>
        /// <param name="controllerNum">number of controller</param>
        /// <param name="ep">end point</param>
        private void _AddEndPointToPort(int controllerNum, T ep)
        {
            Logger.LogInfo($"Adding end point for controller {controllerNum}, ep - {ep.RouteString.ByteArrToStr()}");

            // Route string byte 1 maps to a port group, so values 1 and 2 go to group 0, and 3 and
            // 4 to group 1. RouteString needs at least two bytes.
            int epGroupIndex = (ep.RouteString[1] - 1) / 2;

            TbtPortInfo<T> port = TopologyPorts.FirstOrDefault(
            p =>
                {
                    return
                        (p.ControllerNum == controllerNum) &&
                        (p.PortGroupIndex == epGroupIndex);
                });

            // A device whose group has no prepared port for this controller is logged and dropped.
            if (port == null)
            {
                Logger.LogErr($"Found ep with RS - {ep.RouteString.ByteArrToStr()}, but there is no port in HR to connect it to");
                return;
            }

            port.Devices.Add(ep);
        }
    }
}
