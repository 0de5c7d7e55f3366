/*
 * Implements IEntityTrackingDriver for the tests. It records each added or removed call as a
 * string such as "added " plus the driver id. It records each communicator event, with its args,
 * under the name of the event it came through. Concurrent queues let calls from other threads
 * append while a test polls Count or Events.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.Tests
{
    /// <summary>
    /// An entity that a DriverTracker reports to; it records what it hears.
    /// </summary>
    internal sealed class RecordingEntity : IEntityTrackingDriver
    {
        internal readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        internal readonly ConcurrentQueue<(string Event, DriverEventArgs Args)> Events = new ConcurrentQueue<(string, DriverEventArgs)>();

        /// <summary>
        /// Counts exact matches, so a test can check that an addition was reported once or twice.
        /// </summary>
        internal int Count(string call) => Calls.Count(c => c == call);

        public Task OnDriverAddedAsync(IDriverCommunicator drv)
        {
            Calls.Enqueue("added " + drv.Id);
            return Task.CompletedTask;
        }

        public Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
            Calls.Enqueue("removed " + drv.Id);
            return Task.CompletedTask;
        }

        public void AddDriverEventListeners(IDriverCommunicator drv)
        {
            drv.ApproveDeviceRequired += (s, e) => Events.Enqueue(("ApproveDeviceRequired", e));
            drv.TopologyChanged += (s, e) => Events.Enqueue(("TopologyChanged", e));
            drv.DeviceTunneled += (s, e) => Events.Enqueue(("DeviceTunneled", e));
            drv.InterdomainConnectionChanged += (s, e) => Events.Enqueue(("InterdomainConnectionChanged", e));
        }

        public void RemoveDriverEventListeners(IDriverCommunicator drv)
        {
        }
    }
}
