/*
 * Each value a caller needs comes in two forms: a Try method that returns at once, and an async
 * method. Four events carry DriverEventArgs for driver notifications. Approval, ACL, topology,
 * removal and monitor calls are all async. ReleaseCommunication ends the use of the driver.
 */
using System;
using System.Threading.Tasks;
using drivers_api;

namespace ThunderboltControlApp.Models
{
    /// <summary>
    /// One controller's driver, as the view models and the driver list use it.
    /// </summary>
    public interface IDriverCommunicator
    {
        string Id { get; }

        int TryGetControllerNum();
        Task<int> GetControllerNumAsync();
        int TryGetFirstSystemPortNum();
        Task<int> GetFirstSystemPortNumAsync();

        event EventHandler<DriverEventArgs> ApproveDeviceRequired;
        event EventHandler<DriverEventArgs> DeviceTunneled;
        event EventHandler<DriverEventArgs> TopologyChanged;
        event EventHandler<DriverEventArgs> InterdomainConnectionChanged;

        Task ApprovePciDeviceAsync(ApprovePciDeviceConnectionData pciData);
        Task<ApprovedConnectionsList> GetAclAsync();
        Task<TopologyInfo> GetTopologyInfoAsync();
        Task RemoveApprovedConnectionAsync(RemoveApprovedConnectionFromAcl connection);
        /// <summary>
        /// Start and stop the driver monitor; the events are the channel through which
        /// notifications reach callers.
        /// </summary>
        Task StartDriverMonitorAsync();
        Task StopDriverMonitorAsync();
        DeviceInfo TryGetDeviceInfo();
        /// <summary>
        /// noCache defaults to false; true asks for the info without using a cached copy.
        /// </summary>
        Task<DeviceInfo> GetDeviceInfoAsync(bool noCache = false);
        /// <summary>
        /// Takes a DeviceInfo, such as one read by the two calls above, and answers for that info.
        /// </summary>
        bool IsSecurityLevelValid(DeviceInfo info);
        void ReleaseCommunication();
    }
}
