/*
 * Talks to one driver through IOCTLs on a CustomDevice: it reads and caches device info, reads and
 * changes the approved-connection list, and runs a driver event monitor. The monitor takes an
 * event queue id from the driver, then loops on a thread-pool worker that waits for an event,
 * reads its data and raises one of the public events. Stopping cancels the worker's token and
 * releases the queue, clearing the id that marks the monitor as started. Controller and first-port
 * numbers are allocated once per device and kept in app local settings under a static lock.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using ThunderboltControlApp.Helpers;

using Windows.ApplicationModel;
using Windows.Devices.Custom;
using Windows.Foundation;
using Windows.Storage;
using Windows.System.Profile;
using Windows.System.Threading;
using Windows.UI.Popups;

using drivers_api;
using Windows.Foundation.Metadata;
using Windows.Storage.Streams;

namespace ThunderboltControlApp.Models
{
    /// <summary>
    /// Base communicator; subclasses change only how enabled ports are set and how the security
    /// level is checked.
    /// </summary>
    class DriverCommunicator_7_0_4 : IDriverCommunicator
    {
        /// <summary>
        /// Device interface id given to the constructor; GetDeviceUniqueId parses the device key
        /// out of it.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Synchronously return controller data (if exists), otherwise -1.
        /// </summary>
        public int TryGetControllerNum()
        {
            // Stays -1 until _initControllerData has completed once on this instance.
            if (_controllerData != null)
            {
                return (int)_controllerData.ControllerNum;
            }

            return -1;
        }

        public async Task<int> GetControllerNumAsync()
        {
            if (_controllerData == null)
            {
                // Concurrent first calls can both run the init, but the static guard serializes
                // them and the second finds the saved entry by unique id, so numbers are not
                // allocated twice.
                await _initControllerData();
            }
            return (int)_controllerData.ControllerNum;
        }

        /// <summary>
        /// Synchronously return the first port number in the system (if exists), otherwise -1.
        /// </summary>
        public int TryGetFirstSystemPortNum()
        {
            if (_controllerData != null)
            {
                return (int)_controllerData.FirstPortNum;
            }

            return -1;
        }

        public async Task<int> GetFirstSystemPortNumAsync()
        {
            if (_controllerData == null)
            {
                await _initControllerData();
            }
            return (int)_controllerData.FirstPortNum;
        }

        
        /// <summary>
        /// Read-modify-write of the shared mapping: reuse this device's saved numbers, or allocate
        /// the next controller number and a block of port numbers and save them.
        /// </summary>
        private async Task _initControllerData()
        {
            Logger.LogInfo("Starting to init controller settings");

            // Called before taking the lock because the port count is needed to allocate port
            // numbers; this also fills the device info cache.
            var devInfo = await GetDeviceInfoAsync();
            Logger.LogInfo($"Got device info for {devInfo.m_busDeviceFunction}");

            var localSettings = ApplicationData.Current.LocalSettings;

            await _settingsGuard.WaitAsync();
            try
            {
                Logger.LogInfo($"Start settings rmw critical section");
                // get previously allocated controller data if exist
                if (await localSettings.ReadAsync<ControllersInSystemMapping>(nameof(ControllersInSystemMapping)) != null)
                {
                    localSettings.DeleteKey(nameof(ControllersInSystemMapping));
                    Logger.LogInfo($"remove old mapping setting");
                }

                var controllers =
                    await localSettings.ReadAsync<ControllersInSystemMappingV2>(nameof(ControllersInSystemMappingV2));

                if (controllers == null)
                {
                    // initial configuration 
                    controllers = new ControllersInSystemMappingV2();
                    controllers.CpuId = _GetCpuId();
                }
                else
                {
                    // check if cpu id has been changed
                    int currentCpuId = _GetCpuId();
                    // An unreadable CPU id (-1) keeps the stored mapping; only a readable id that
                    // differs resets all allocations, so numbers restart from 1.
                    if (currentCpuId >= 0 && currentCpuId != controllers.CpuId)
                    {
                        // need to clear all controllers
                        controllers.controllers.Clear();
                        controllers.LastAllocatedController = 0;
                        controllers.LastAllocatedPortNum = 0;
                        controllers.CpuId = currentCpuId;
                    }
                }

                // Devices are matched by this parsed id, so two devices whose ids parse to the
                // same string share one entry.
                var uniqueId = GetDeviceUniqueId();

                var controller = controllers.controllers.FirstOrDefault((c) => c.DeviceUniqueId == uniqueId);
                if (controller == null)
                {
                    controller = new ControllerDataV2 {DeviceUniqueId = uniqueId};
                    // Example: stored LastAllocatedController 1 and LastAllocatedPortNum 2, device
                    // with 2 ports, gives ControllerNum 2 and FirstPortNum 3, and the counters
                    // become 2 and 4.
                    controller.ControllerNum = controllers.LastAllocatedController + 1;
                    controller.FirstPortNum = controllers.LastAllocatedPortNum + 1;

                    controllers.LastAllocatedController++;
                    controllers.LastAllocatedPortNum += devInfo.m_numberOfPorts;  

                    // save modified controllers
                    controllers.controllers.Add(controller);
                    Logger.LogInfo($"Save modified settings: {await Json.StringifyAsync(controllers)}");
                    await localSettings.SaveAsync(nameof(ControllersInSystemMappingV2), controllers);
                }

                // Set inside the lock after the save, so the Try getters only see numbers that are
                // already stored.
                _controllerData = controller;
            }
            finally
            {
                Logger.LogInfo($"End settings rmw critical section");
                _settingsGuard.Release();
            }
        }

        /// <summary>
        /// Scans the hardware token in 4-byte items; an item whose first byte is 1 and second byte
        /// is 0 carries the CPU id in bytes 2 and 3, read by BitConverter.ToUInt16. A later match
        /// overwrites an earlier one. Returns -1 if the API is absent or no item matches.
        /// </summary>
        private static int _GetCpuId()
        {
            var hwId = _GetHardwareId();
            if (hwId == null)
            {
                return -1;
            }

            const int ITEM_STRUCT_LEN = 4;
            const int MAJOR_IDX = 0;
            const int MINOR_IDX = 1;
            const int VAL_IDX = 2;
            const int MAJOR_VALID = 1;
            const int MINOR_VALID = 0;
            var cpuId = -1;
            for (var i=0; i < hwId.Length; i += ITEM_STRUCT_LEN)
            {
                if (hwId[i + MAJOR_IDX] == MAJOR_VALID && hwId[i + MINOR_IDX] == MINOR_VALID)
                {
                    cpuId = BitConverter.ToUInt16(hwId, i + VAL_IDX);
                }
            }

            if (cpuId < 0)
            {
                Logger.LogErr("CPU ID wasn't found in ASHWID");
            }

            return cpuId;
        }

        private static byte[] _GetHardwareId()
        {
            // Checked at run time because HardwareIdentification may not exist on every Windows
            // platform the app runs on.
            if (ApiInformation.IsTypePresent("Windows.System.Profile.HardwareIdentification"))
            {
                var hwId = HardwareIdentification.GetPackageSpecificToken(null).Id;
                var reader = DataReader.FromBuffer(hwId);
                var data = new byte[hwId.Length];
                reader.ReadBytes(data);
                return data;
            }

            Logger.LogWarn("the API for getting CPU ID is not present");
            return null;
        }

        public event EventHandler<DriverEventArgs> ApproveDeviceRequired;
        public event EventHandler<DriverEventArgs> DeviceTunneled;
        public event EventHandler<DriverEventArgs> TopologyChanged;
        public event EventHandler<DriverEventArgs> InterdomainConnectionChanged;
        /// <summary>
        /// Replaced on each start; also passed to the acquire IOCTL, and cancelled on stop to end
        /// the worker loop.
        /// </summary>
        private CancellationTokenSource _CancelSource = new CancellationTokenSource();
        public DriverCommunicator_7_0_4(string id, CustomDevice device, bool systemActivated)
        { 
            Id = id;
            _dev = device;
            // When true, the next StartDriverMonitorAsync raises ApproveDeviceRequired once before
            // any driver event arrives.
            _activatedFromToast = systemActivated;
        }

        /// <summary>
        /// Static, so every instance shares one lock and controllers initializing at once write the
        /// shared settings one after another.
        /// </summary>
        private static readonly SemaphoreSlim _settingsGuard = new SemaphoreSlim(1, 1); // disable concurrency for rmw on settings storage on win32 apps

        public async Task ApprovePciDeviceAsync(ApprovePciDeviceConnectionData pciData)
        {
            await Utilities.CallIoctlDriverApiWriteAsync<ApprovePciDeviceConnectionData>(_dev, IoctlDefs.ApprovePCIDeviceIoctl, pciData);
        }

        public async Task<ApprovedConnectionsList> GetAclAsync()
        {
            return await Utilities.CallIoctlDriverApiReadAsync<ApprovedConnectionsList>(_dev, IoctlDefs.GetApprovedConnectionsListIoctl);
        }

        public async Task<TopologyInfo> GetTopologyInfoAsync()
        {
            return await Utilities.CallIoctlDriverApiReadAsync<TopologyInfo>(_dev, IoctlDefs.GetTBTInfoIoctl);
        }

        public async Task RemoveApprovedConnectionAsync(RemoveApprovedConnectionFromAcl connection)
        {
            await Utilities.CallIoctlDriverApiWriteAsync<RemoveApprovedConnectionFromAcl>(_dev, IoctlDefs.RemoveApprovedConnectionIoctl, connection);
        }

        /// <summary>
        /// Sets up the monitor for driver events 
        /// </summary>
        public async Task StartDriverMonitorAsync()
        {

            // Runs before the started check, so the approval prompt is raised even if the monitor
            // is already running; the handler gets null args.
            if (_activatedFromToast)
            {
                Logger.LogInfo($"Activated from toast, need to rise approval is required first");
                _activatedFromToast = false;
                ApproveDeviceRequired?.Invoke(this, null);
            }


            if (_IsMonitorAlreadyStarted())
            {
                Logger.LogInfo($"Starting already started driver monitor for driver with id {Id}");
                return ;
            }

         
            // Any failure from acquiring the queue is logged and swallowed here, so callers of
            // this method do not see it.
            try
            {
            
                Logger.LogInfo($"Started driver monitor for {Id}");
  
                // A new token is needed because a stopped loop sets _CancelSource to null. The
                // worker keeps its own source, so a worker left from an earlier start still stops.
                var cancelSource = _CancelSource = new CancellationTokenSource();
                // _AcquireEventQueueAsync passes _CancelSource.Token to its IOCTL, so the new
                // source has to be stored before this call.
                await _AcquireEventQueueAsync();

                // set up the worker
                Windows.System.Threading.ThreadPool.RunAsync(
                async (workItem) =>
                {
                    while (!cancelSource.IsCancellationRequested)
                    {
                        // wait for driver events
                        Logger.LogInfo($"Waiting for Event for driver {Id}");
                        var driverEvent = await _WaitForEventAsync(cancelSource.Token);
                        // A cancelled wait also returns null; the continue goes back to the loop
                        // condition, which then ends the loop.
                        if (driverEvent == null)
                        {
                            // due to some error
                            Logger.LogWarn($"Received Null driver event");
                            continue;                            
                        }

                        // Handlers run on this worker thread before the next wait.
                        _HandleDriverEvent(driverEvent);
                    } 

                    // StopDriverMonitorAsync relies on _CancelSource?.Cancel because this can
                    // already be null; a newer start's source is left in place.
                    Interlocked.CompareExchange(ref _CancelSource, null, cancelSource); // done 
                });
            }
            catch(Exception ex)
            {
                Logger.LogErr("InterruptMessageWorker Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Stops the monitor for driver events 
        /// </summary>
        public async Task StopDriverMonitorAsync()
        {
            // Cancellation of the worker happens inside the release step, not here.
            await _ReleaseEventQueueAsync();
        }

        public DeviceInfo TryGetDeviceInfo()
        {
            return _devInfo;
        }

        /// <summary>
        /// With noCache the driver is queried again but the result does not replace the cache.
        /// Concurrent first calls can each issue the IOCTL; the result stored last is kept.
        /// </summary>
        public async Task<DeviceInfo> GetDeviceInfoAsync(bool noCache=false)
        {
            if (noCache)
            {
                return await _FirstTimeGetDeviceInfoAsync();
            }

            var devInfo = _devInfo;
            if (devInfo == null)
            {
                devInfo = _devInfo = await _FirstTimeGetDeviceInfoAsync();
            }

            return devInfo;
        }

        private async Task<DeviceInfo> _FirstTimeGetDeviceInfoAsync()
        {
            var devInfo = await Utilities.CallIoctlDriverApiReadAsync<DeviceInfo>(_dev, IoctlDefs.GetDeviceInfoIoctl);
            Logger.LogInfo($"enabled ports are - {devInfo.m_enabledPorts}");

            // adjust port mappings if needed
            _PrepareEnabledPorts(devInfo);

            return devInfo;

        }

        /// <summary>
        /// Overridable hook applied to every device info read; this version always replaces
        /// m_enabledPorts with 3, whatever the driver returned.
        /// </summary>
        protected virtual void _PrepareEnabledPorts(DeviceInfo devInfo)
        {
            devInfo.m_enabledPorts = 3;
        }

        private bool _IsMonitorAlreadyStarted()
        {
            return _EventQueueUUID != 0;
        }
        /// <summary>
        /// Asks the driver for a queue id, rejects an id of 0 because 0 marks a stopped monitor,
        /// then sends action 2 for that queue through the queue control IOCTL.
        /// </summary>
        async private Task _AcquireEventQueueAsync()
        {
            // Only logged; a new queue is still acquired and its id replaces the old one.
            if (_IsMonitorAlreadyStarted())
            {
                // this may results with leaking IOCTLs on the driver
                Logger.LogInfo($"Event queue is already acquired!");
            }

            try
            {
                Logger.LogInfo($"Acquiring Events Queue from Driver");

                // acquire the unique ID
                var inputData = new AcquireEventsQueueInputData();
                inputData.queueType = 0;

                var acquireDataRes = await Utilities.CallIoctlSimpleReadWriteAsync<AcquireEventsQueueInputData, AcquireEventsQueueOutputData>(_dev, IoctlDefs.AcquireEventsQueueIoctl, inputData, _CancelSource.Token);

                _EventQueueUUID = acquireDataRes.uniqueId;
                if (_EventQueueUUID == 0)
                {
                    throw new Exception("Got event queue id == 0");
                }

                Logger.LogInfo($"Queue Unique ID acquired: {_EventQueueUUID}");

                // flash data
                var queueControlInput = new QueueControlIoctlData
                {
                    action = 2,
                    uniqueId = _EventQueueUUID
                };

                Logger.LogInfo($"Flashing queue {_EventQueueUUID} for driver {Id}");

                await Utilities.CallIoctlSimpleWriteAsync<QueueControlIoctlData>(_dev, IoctlDefs.EventsQueueControlIoctl, queueControlInput);
            }
            catch (Exception ex)
            {
                Logger.LogErr("Error Acquiring event queue: "+ex.Message);
                // Rethrown so StartDriverMonitorAsync logs it and does not start the worker.
                throw ex;
            }
        }


        /// <summary>
        /// Safe to call when not started. Cancels the worker's token, clears the queue id and then
        /// tells the driver to release the queue.
        /// </summary>
        async private Task _ReleaseEventQueueAsync()
        {
            if (!_IsMonitorAlreadyStarted())
            {
                Logger.LogInfo($"No need to release, event queue was not acquired");
                return;
            }

            try 
            { 
                Logger.LogInfo($"Releasing Events Queue");

                // Null-conditional because the worker may already have set the source to null
                // after exiting its loop.
                _CancelSource?.Cancel();

                var releaseInputData = new ReleaseEventsQueueInputData() { queueType=0, uniqueId=_EventQueueUUID };
                // Cleared before the IOCTL, so the monitor counts as stopped even if the release
                // IOCTL fails; that failure is only logged.
                _EventQueueUUID = 0;

                try
                {
                    await Utilities.CallIoctlSimpleWriteAsync<ReleaseEventsQueueInputData>(_dev, IoctlDefs.ReleaseEventsQueueIoctl, releaseInputData);
                }
                catch (Exception ex)
                {
                    Logger.LogErr($"Failed to send ReleaseEventsQueueIoctl ioctl. exception is {ex}");

                }

                Logger.LogInfo($"Event Queue released");
            }
            catch (Exception ex)
            {
                Logger.LogErr("Error releasing event queue: " + ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Two IOCTL steps: the first blocks until the driver reports an event and returns its
        /// length, and the second reads the event data of that length. Returns null on cancellation
        /// or a failed read.
        /// </summary>
        private async Task<DriverEvent> _WaitForEventAsync(CancellationToken token) 
        {
            // note: using CancellationTokenSource to cancel _WaitForEventAsync is
            // highly discouraged, since Win32 IO cancellation isn't reliable. 
            // events from driver will be always lost since pending irp will be completed only when
            // sync app handle and cancelation handle are closed  

            // sync
            InvertedCommunicationEventData eventData;
            try
            {
                var invertedEvent = new InvertedCommunicationEventInputData();
                invertedEvent.queueType = 0;
                // Uses the current queue id; after a release has cleared it, this wait is sent
                // with id 0.
                invertedEvent.uniqueId = _EventQueueUUID;

                
                eventData = await Utilities.CallIoctlSimpleReadWriteAsync<InvertedCommunicationEventInputData, InvertedCommunicationEventData>(_dev, IoctlDefs.WaitForEventIoctl, invertedEvent, token);
            
            }
            catch (TaskCanceledException)
            {
                Logger.LogInfo($"The wait for event task was canceled.");
                return null;
            }
            catch(Exception ex)
            {
                Logger.LogErr("Event Waiting Failed: " + ex.Message);
                Logger.LogErr("Stack is: "+ex.StackTrace);
                Logger.LogErr("The reason is probably the driver is down, need to exit");
				// Any wait failure other than cancellation is taken as the driver being gone: the
				// app exits and the exception is rethrown out of the worker.
				App.ExitGracefully();

				throw ex;
            }

            Logger.LogInfo($"Event Received from driver {Id}");

            // try to retrieve the event
            DriverEvent newEvent;
            try
            {
                var retrieveEventData = new DriverEventInputData();
                retrieveEventData.uniqueId = _EventQueueUUID;

                // Uses the length from the first step as the read size, so the second call depends
                // on the first having succeeded.
                newEvent = await Utilities.CallIoctlDriverApiReadSimpleWriteAsync<DriverEventInputData, DriverEvent> (_dev, IoctlDefs.RetrieveEventDataIoctl, retrieveEventData, token, eventData.m_eventLength);

            }
            catch(Exception ex)
            {
                Logger.LogErr("Event Data retrieval Failed: " + ex.Message);
                // A failed read skips only this event; the worker loop goes on waiting.
                return null;
            }

            Logger.LogInfo("Event: " + newEvent.m_event.ToString());
            // The route string is logged one element at a time, joined with no separator.
            if (newEvent.m_endPointInfo != null)
            {
                var sb = new StringBuilder();
                foreach (var chr in newEvent.m_endPointInfo.m_routeString)
                {
                    sb.Append(chr.ToString());
                }
                Logger.LogInfo("RouteString: " + sb);
            }

            return newEvent;
        }

        // -- Member variables ----
        private ControllerDataV2 _controllerData;

        // access to device handle need to be synchronized 
        private CustomDevice _dev;
        /// <summary>
        /// Nonzero only between a successful acquire and the start of a release, so it also serves
        /// as the started check.
        /// </summary>
        uint _EventQueueUUID; // flag used to detect stopped worker

        private DeviceInfo _devInfo;
        private bool _activatedFromToast;
        
        /// <summary>
        /// After this, later IOCTL calls receive a null device.
        /// </summary>
        private void _ReleaseCustomDevice()
        {
            _dev = null;
        }

        /// <summary>
        /// Runs on the worker thread, so handlers block the next wait until they return. Several
        /// driver event kinds map to one public event, and events with no listener are only logged.
        /// </summary>
        private void _HandleDriverEvent(DriverEvent driverEvent)
        {
            DriverEventArgs args = new DriverEventArgs(driverEvent);
            
            switch (driverEvent.m_event)
            {
                case DriverEvent.Event.ApproveDeviceRequired:

                    if (ApproveDeviceRequired == null)
                    {
                        Logger.LogWarn($"ApproveDeviceRequired event is received, but no one is listening!");
                    }
                    else
                    {
                        // Handlers receive args wrapping the raw driver event, not a copy of its
                        // fields.
                        ApproveDeviceRequired (this, args);

                    }

                    break;

                case DriverEvent.Event.TopologyChanged:
                case DriverEvent.Event.DeviceConnected:
                case DriverEvent.Event.DeviceDisconncted:

                    if (TopologyChanged == null)
                    {
                        Logger.LogWarn($"TopologyChanged event is received, but no one is listening!");
                    }
                    else
                    {
                        TopologyChanged(this, args);
                    }

                    break;

                case DriverEvent.Event.DeviceTunneled:
                    
                    if (DeviceTunneled == null)
                    {
                        Logger.LogWarn($"DeviceTunneled event is received, but no one is listening!");
                    }
                    else
                    {
                        DeviceTunneled(this, args);
                    }
                    break;

                case DriverEvent.Event.InterDomainConnected:
                case DriverEvent.Event.InterDomainDisconnected:
                    if (InterdomainConnectionChanged == null)
                    {
                        Logger.LogWarn($"InterdomainConnectionChanged event is received, but no one is listening!");
                    }
                    else
                    {
                        InterdomainConnectionChanged(this, args);
                    }
                    break;

                // Exits the app instead of raising any event; the break is reached only if the
                // exit call returns.
                case DriverEvent.Event.DriverAboutToRemove:
                    // this is like emergency stop
                    Logger.LogWarn($"DriverAboutToRemove event is received, exit immediately");
					App.ExitGracefully();

					break;

                default:
                    Logger.LogWarn($"Unknown driver event: {driverEvent.m_event.ToString()}");
                    break;
            }

        }

        /// <summary>
        /// This version accepts every device info; subclasses may require driver flags.
        /// </summary>
        public virtual bool IsSecurityLevelValid(DeviceInfo info)
        {
            return true;
        }

        public void ReleaseCommunication()
        {
            _ReleaseCustomDevice();
        }

        /// <summary>
        /// Takes the characters starting 7 past the start of "REV_" up to the next '#' or the end.
        /// Example: "X#REV_0042#Y" gives "2". Returns an empty string when "REV_" is absent.
        /// </summary>
        private string GetDeviceUniqueId()
        {
            StringBuilder sb = new StringBuilder("");
            if (Id.Contains("REV_"))
            {
                int ind = Id.IndexOf("REV_") + 7;
                while (ind < Id.Length && Id[ind] != '#')
                {
                    sb.Append(Id[ind]);
                    ind = ind + 1;
                }
            }

            return sb.ToString();
        }
    }
}
