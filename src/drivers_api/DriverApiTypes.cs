/*
 * Declares the classes and enums that the app and the driver exchange through DriverApiSerializer.
 * Each class's public fields, in declaration order, are its wire layout, so reordering, adding or
 * retyping a field changes the bytes on both sides. Several fields hold plain uint numbers, such
 * as m_state, m_devicePower and m_flags, while the enums here give names to such numbers.
 */
using System;
using System.Collections.Generic;

namespace drivers_api
{
    /// <summary>
    /// The controller's details as the driver reports them (GetDeviceInfoIoctl).
    /// </summary>
    public sealed class DeviceInfo
    {
        public string m_busDeviceFunction;
        public uint m_numberOfPorts;
        public uint m_enabledPorts;
        public uint m_initializing;
        public uint m_securityLevel;
        public uint m_hostControllerDeviceId;
        public uint m_thunderboltGeneration;
        /// <summary>
        /// A uint is four bytes on the wire whatever it means, so any value decodes, named or not.
        /// </summary>
        public uint m_flags;
        public string m_driverVersion;
        public string m_firmwareVersion;
        /// <summary>
        /// Each bool is one byte on the wire.
        /// </summary>
        public bool m_inSafeMode;
        public bool m_hostRouterInfoValid;
    }

    /// <summary>
    /// The members are distinct powers of two, so a combined value such as 5 means
    /// KernelDmaProtectionEnabled and AutoConnectEnabled together.
    /// </summary>
    [Flags]
    public enum DeviceInfoFlags : uint
    {
        KernelDmaProtectionEnabled = 1,
        kernelDmaProtectionInfoValid = 2,
        AutoConnectEnabled = 4
    }

    /// <summary>
    /// The security levels, SL0 to SL4.
    /// </summary>
    public enum SecurityLevel : uint
    {
        None = 0,
        Daisy = 1,
        Ubs = 2,
        DpOnly = 3,
        None02 = 4
    }

    public enum USBCSecurityLevel : uint
    {
        NoSecurity = 0
    }

    /// <summary>
    /// One device attached to a controller.
    /// </summary>
    public sealed class EndPointInfo
    {
        /// <summary>
        /// The members have no explicit values, so they number from 0 in declaration order:
        /// Connected is 0, Tunneled 3, WaitingForUserApproval 7. Inserting a member renumbers every
        /// later one and changes what stored numbers mean.
        /// </summary>
        public enum State : uint
        {
            Connected,
            Error,
            Rejected,
            Tunneled,
            Tunneling,
            UpdatingFirmware,
            UpstreamNotTunneled,
            WaitingForUserApproval
        }

        public enum PowerMode : uint
        {
            Self,
            Bus,
            Both
        }

        public string m_vendorName;
        public string m_modelName;
        public byte[] m_uniqueID;
        public byte[] m_routeString;
        /// <summary>
        /// Stored as a uint, not as State, so a number outside State still decodes.
        /// </summary>
        public uint m_state;
        public uint m_devicePower;
        /// <summary>
        /// Single bytes on the wire, unlike the four-byte uint fields.
        /// </summary>
        public byte m_ConnectionID;
        /// <summary>
        /// 1 when the device is in the approved list.
        /// </summary>
        public byte m_isInAcl;
    }

    /// <summary>
    /// A host-to-host link; state 4 is connected.
    /// </summary>
    public sealed class InterDomainConnectionInfo
    {
        public uint m_state;
        public string m_remoteHostName;
        public byte[] m_routeString;
    }

    public sealed class TopologyInfo
    {
        /// <summary>
        /// These initial empty lists are replaced on deserialization by what was read, which is
        /// null when the count was -1.
        /// </summary>
        public List<EndPointInfo> m_endPoints = new List<EndPointInfo>();
        public List<InterDomainConnectionInfo> m_interDomainConnections = new List<InterDomainConnectionInfo>();
    }

    public sealed class ApprovedConnection
    {
        public byte[] m_uniqueID;
        public string m_vendorName;
        public string m_modelName;
    }

    /// <summary>
    /// The devices that are always approved.
    /// </summary>
    public sealed class ApprovedConnectionsList
    {
        public List<ApprovedConnection> m_approvedConnections = new List<ApprovedConnection>();
    }

    public sealed class RemoveApprovedConnectionFromAcl
    {
        public byte[] m_uniqueID;
    }

    public sealed class ApprovePciDeviceConnectionData
    {
        public enum ApprovalTypes : uint
        {
            Rejected = 0,
            ApprovedOnce = 1,
            ApprovedAlwaysAddToPreBoot = 2
        }

        public byte m_ConnectionID;
        public byte[] m_routeString;
        public byte[] m_uniqueID;
        /// <summary>
        /// An enum field, so it is written as its underlying uint: ApprovedAlwaysAddToPreBoot is 2.
        /// </summary>
        public ApprovalTypes m_approvalType;
    }

    /// <summary>
    /// An event from the driver's event queue; m_endPointInfo may be null.
    /// </summary>
    public sealed class DriverEvent
    {
        /// <summary>
        /// Numbered from 0 in declaration order, from ApproveDeviceRequired 0 to
        /// DriverAboutToRemove 7, so the order is part of the wire format.
        /// </summary>
        public enum Event : uint
        {
            ApproveDeviceRequired,
            TopologyChanged,
            DeviceConnected,
            DeviceDisconncted,
            DeviceTunneled,
            InterDomainConnected,
            InterDomainDisconnected,
            DriverAboutToRemove
        }

        public Event m_event;
        /// <summary>
        /// A nested class, so null is written as a single 0 presence byte.
        /// </summary>
        public EndPointInfo m_endPointInfo;
    }
}
