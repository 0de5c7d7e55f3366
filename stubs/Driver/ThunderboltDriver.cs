// Stand-in for the Thunderbolt controller's driver (a device, which can't be had here): holds the
// plugged controllers and answers the app's I/O controls through the app's own drivers_api
// encodings. Tests and the example play the hardware through its calls: Plug, Unplug, Update,
// SendEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using Windows.Storage.Streams;

namespace StandinDriver
{
    public static class ThunderboltDriver
    {
        private static readonly object _lock = new object();
        private static readonly List<ThunderboltController> _controllers = new List<ThunderboltController>();

        internal static event Action<ThunderboltController> Plugged;
        internal static event Action<ThunderboltController> Unplugged;

        public static void Plug(ThunderboltController controller)
        {
            lock (_lock)
            {
                controller.IsPlugged = true;
                _controllers.Add(controller);
                Plugged?.Invoke(controller);
            }
        }

        /// <summary>
        /// Its pending waits and later calls fail, then watchers hear it is gone.
        /// </summary>
        public static void Unplug(ThunderboltController controller)
        {
            lock (_lock)
            {
                if (!_controllers.Remove(controller))
                {
                    return;
                }
                controller.Unplugged();
                Unplugged?.Invoke(controller);
            }
        }

        public static void UnplugAll()
        {
            foreach (var controller in PresentControllers())
            {
                Unplug(controller);
            }
        }

        internal static ThunderboltController Find(string deviceId)
        {
            lock (_lock) return _controllers.FirstOrDefault(c => c.DeviceId == deviceId);
        }

        internal static List<ThunderboltController> PresentControllers()
        {
            lock (_lock) return _controllers.ToList();
        }
    }

    /// <summary>
    /// One host controller: its data, its event queues and its answers to each I/O control.
    /// </summary>
    public sealed class ThunderboltController
    {
        private readonly object _lock = new object();
        private readonly Dictionary<uint, EventQueue> _queues = new Dictionary<uint, EventQueue>();
        private uint _lastQueueId;

        public string DeviceId { get; }
        public Guid InterfaceClass { get; } = IoctlDefs.DeviceInterfaceGuid;
        public DriverApiVersion ApiVersion;
        public DeviceInfo DeviceInfo { get; }
        public List<EndPointInfo> EndPoints { get; } = new List<EndPointInfo>();
        public List<InterDomainConnectionInfo> InterDomainConnections { get; } = new List<InterDomainConnectionInfo>();
        public List<ApprovedConnection> ApprovedConnections { get; } = new List<ApprovedConnection>();
        /// <summary>
        /// Every choice the app sent, in the order it came.
        /// </summary>
        public List<ApprovePciDeviceConnectionData> ReceivedChoices { get; } = new List<ApprovePciDeviceConnectionData>();
        internal bool IsPlugged { get; set; }

        public ThunderboltController(string deviceId, ushort apiMajor, ushort apiMinor, DeviceInfo deviceInfo)
        {
            DeviceId = deviceId;
            ApiVersion = new DriverApiVersion { major = apiMajor, minor = apiMinor };
            DeviceInfo = deviceInfo;
        }

        /// <summary>
        /// Changes the controller's data, as the hardware does, apart from the driver's answers.
        /// </summary>
        public void Update(Action<ThunderboltController> change)
        {
            lock (_lock) change(this);
        }

        /// <summary>
        /// Puts an event into every open queue.
        /// </summary>
        public void SendEvent(DriverEvent.Event kind, EndPointInfo endPoint = null)
        {
            lock (_lock)
            {
                foreach (var queue in _queues.Values)
                {
                    queue.Add(new DriverEvent { m_event = kind, m_endPointInfo = endPoint });
                }
            }
        }

        /// <summary>
        /// The number of event queues that are open.
        /// </summary>
        public int OpenQueues
        {
            get { lock (_lock) return _queues.Count; }
        }

        /// <summary>
        /// The number of event queues that the app is waiting on.
        /// </summary>
        public int WaitedQueues
        {
            get { lock (_lock) return _queues.Values.Count(q => q.Waiters > 0); }
        }

        internal void Unplugged()
        {
            lock (_lock)
            {
                IsPlugged = false;
                foreach (var queue in _queues.Values)
                {
                    queue.Fail(new IOException("The device was removed"));
                }
                _queues.Clear();
            }
        }

        internal async Task<uint> HandleIoctlAsync(uint code, byte[] input, ArrayBuffer output, CancellationToken token)
        {
            byte[] answer;
            if (code == IoctlDefs.WaitForEventIoctl.ControlCode)
            {
                var request = SimpleDataEncoding.FromBytes<InvertedCommunicationEventInputData>(input);
                var first = await _Queue(request.uniqueId).WaitAsync(token);
                answer = SimpleDataEncoding.ToBytes(new InvertedCommunicationEventData { m_eventLength = (uint)DriverApiSerializer.Serialize(first).Length });
            }
            else
            {
                lock (_lock) answer = _Answer(code, input);
            }

            if (answer.Length > (output?.Capacity ?? 0))
            {
                throw new IOException("The output buffer is too small");
            }
            Array.Copy(answer, output?.Data ?? answer, answer.Length);
            if (output != null) output.Length = (uint)answer.Length;
            return (uint)answer.Length;
        }

        private EventQueue _Queue(uint id)
        {
            lock (_lock)
            {
                _CheckPlugged();
                if (!_queues.TryGetValue(id, out var queue))
                {
                    throw new IOException($"No event queue {id}");
                }
                return queue;
            }
        }

        private void _CheckPlugged()
        {
            if (!IsPlugged)
            {
                throw new IOException("The device was removed");
            }
        }

        private byte[] _Answer(uint code, byte[] input)
        {
            _CheckPlugged();
            if (code == IoctlDefs.GetApiVersionIoctl.ControlCode)
            {
                return SimpleDataEncoding.ToBytes(ApiVersion);
            }
            if (code == IoctlDefs.GetDeviceInfoIoctl.ControlCode)
            {
                return DriverApiSerializer.Serialize(DeviceInfo);
            }
            if (code == IoctlDefs.GetTBTInfoIoctl.ControlCode)
            {
                return DriverApiSerializer.Serialize(new TopologyInfo { m_endPoints = EndPoints, m_interDomainConnections = InterDomainConnections });
            }
            if (code == IoctlDefs.GetApprovedConnectionsListIoctl.ControlCode)
            {
                return DriverApiSerializer.Serialize(new ApprovedConnectionsList { m_approvedConnections = ApprovedConnections });
            }
            if (code == IoctlDefs.ApprovePCIDeviceIoctl.ControlCode)
            {
                _Approve(DriverApiSerializer.Deserialize<ApprovePciDeviceConnectionData>(input));
                return new byte[0];
            }
            if (code == IoctlDefs.RemoveApprovedConnectionIoctl.ControlCode)
            {
                _RemoveApproved(DriverApiSerializer.Deserialize<RemoveApprovedConnectionFromAcl>(input).m_uniqueID);
                return new byte[0];
            }
            if (code == IoctlDefs.AcquireEventsQueueIoctl.ControlCode)
            {
                _queues[++_lastQueueId] = new EventQueue();
                return SimpleDataEncoding.ToBytes(new AcquireEventsQueueOutputData { uniqueId = _lastQueueId });
            }
            if (code == IoctlDefs.EventsQueueControlIoctl.ControlCode)
            {
                var control = SimpleDataEncoding.FromBytes<QueueControlIoctlData>(input);
                if (control.action != 2)
                {
                    throw new IOException($"Unknown queue action {control.action}");
                }
                _Queue(control.uniqueId).Clear();
                return new byte[0];
            }
            if (code == IoctlDefs.RetrieveEventDataIoctl.ControlCode)
            {
                var request = SimpleDataEncoding.FromBytes<DriverEventInputData>(input);
                return DriverApiSerializer.Serialize(_Queue(request.uniqueId).Take());
            }
            if (code == IoctlDefs.ReleaseEventsQueueIoctl.ControlCode)
            {
                var request = SimpleDataEncoding.FromBytes<ReleaseEventsQueueInputData>(input);
                _Queue(request.uniqueId).Fail(new IOException("The event queue was released"));
                _queues.Remove(request.uniqueId);
                return new byte[0];
            }
            throw new IOException($"Unknown I/O control 0x{code:X}");
        }

        private void _Approve(ApprovePciDeviceConnectionData data)
        {
            ReceivedChoices.Add(data);
            var endPoint = EndPoints.FirstOrDefault(ep => ep.m_routeString.SequenceEqual(data.m_routeString) && ep.m_uniqueID.SequenceEqual(data.m_uniqueID))
                ?? throw new IOException("No such device to approve");

            if (data.m_approvalType == ApprovePciDeviceConnectionData.ApprovalTypes.Rejected)
            {
                endPoint.m_state = (uint)EndPointInfo.State.Rejected;
                return;
            }

            endPoint.m_state = (uint)EndPointInfo.State.Tunneled;
            if (data.m_approvalType == ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedAlwaysAddToPreBoot && endPoint.m_isInAcl != 1)
            {
                endPoint.m_isInAcl = 1;
                ApprovedConnections.Add(new ApprovedConnection { m_uniqueID = endPoint.m_uniqueID, m_vendorName = endPoint.m_vendorName, m_modelName = endPoint.m_modelName });
            }
            SendEvent(DriverEvent.Event.DeviceTunneled, endPoint);
        }

        private void _RemoveApproved(byte[] uniqueId)
        {
            if (ApprovedConnections.RemoveAll(c => c.m_uniqueID.SequenceEqual(uniqueId)) == 0)
            {
                throw new IOException("No such device in the approved list");
            }
            foreach (var endPoint in EndPoints.Where(ep => ep.m_uniqueID.SequenceEqual(uniqueId)))
            {
                endPoint.m_isInAcl = 0;
            }
        }

        /// <summary>
        /// One app's queue of events; a wait ends when it holds one, when cancelled, or when the
        /// queue fails.
        /// </summary>
        private sealed class EventQueue
        {
            private readonly Queue<DriverEvent> _events = new Queue<DriverEvent>();
            private TaskCompletionSource<bool> _signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            private Exception _failure;

            internal int Waiters { get; private set; }

            internal void Add(DriverEvent driverEvent)
            {
                lock (this)
                {
                    _events.Enqueue(driverEvent);
                    _signal.TrySetResult(true);
                }
            }

            internal void Clear()
            {
                lock (this) _events.Clear();
            }

            internal DriverEvent Take()
            {
                lock (this)
                {
                    if (_events.Count == 0)
                    {
                        throw new IOException("The event queue is empty");
                    }
                    return _events.Dequeue();
                }
            }

            internal void Fail(Exception failure)
            {
                lock (this)
                {
                    _failure = failure;
                    _signal.TrySetException(failure);
                }
            }

            internal async Task<DriverEvent> WaitAsync(CancellationToken token)
            {
                while (true)
                {
                    Task signal;
                    lock (this)
                    {
                        if (_failure != null) throw _failure;
                        if (_events.Count > 0) return _events.Peek();
                        if (_signal.Task.IsCompleted)
                        {
                            _signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                        }
                        signal = _signal.Task;
                    }
                    lock (this) Waiters++;
                    try
                    {
                        await signal.WaitAsync(token);
                    }
                    finally
                    {
                        lock (this) Waiters--;
                    }
                }
            }
        }
    }
}
