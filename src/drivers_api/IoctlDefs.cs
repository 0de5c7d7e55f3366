using System;
using Windows.Devices.Custom;

namespace drivers_api
{
    /// <summary>
    /// The driver's I/O control codes and device interface, as this app defines them.
    /// </summary>
    public static class IoctlDefs
    {
        /// <summary>
        /// The device interface class that the driver registers; the device watcher looks for it.
        /// </summary>
        public static readonly Guid DeviceInterfaceGuid = new Guid("B5A25A4A-1D2E-4F05-8E10-5C5F3A7B2D61");

        private const ushort DeviceType = 0x8000;

        public static readonly IOControlCode GetApiVersionIoctl = _Code(0x800);
        public static readonly IOControlCode GetDeviceInfoIoctl = _Code(0x801);
        public static readonly IOControlCode GetTBTInfoIoctl = _Code(0x802);
        public static readonly IOControlCode GetApprovedConnectionsListIoctl = _Code(0x803);
        public static readonly IOControlCode ApprovePCIDeviceIoctl = _Code(0x804);
        public static readonly IOControlCode RemoveApprovedConnectionIoctl = _Code(0x805);
        public static readonly IOControlCode AcquireEventsQueueIoctl = _Code(0x806);
        public static readonly IOControlCode EventsQueueControlIoctl = _Code(0x807);
        public static readonly IOControlCode ReleaseEventsQueueIoctl = _Code(0x808);
        public static readonly IOControlCode WaitForEventIoctl = _Code(0x809);
        public static readonly IOControlCode RetrieveEventDataIoctl = _Code(0x80A);

        private static IOControlCode _Code(ushort function)
        {
            return new IOControlCode(DeviceType, function, IOControlAccessMode.Any, IOControlBufferingMethod.Buffered);
        }
    }
}
