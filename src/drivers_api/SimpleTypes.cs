/*
 * Defines small fixed-layout structs that pass through I/O controls as raw memory, and
 * SimpleDataEncoding, which copies such a struct to and from a byte array by pinning the array and
 * marshaling. Unlike DriverApiSerializer, this encoding has no counts or presence bytes. The size
 * is Marshal.SizeOf of the struct, for example 4 for DriverApiVersion's two ushorts and 8 for
 * QueueControlIoctlData's two uints, and the byte order is the machine's own.
 */
using System.Runtime.InteropServices;

namespace drivers_api
{
    // Fixed-size data that travels as its bytes (sequential layout).

    [StructLayout(LayoutKind.Sequential)]
    public struct DriverApiVersion
    {
        public ushort major;
        public ushort minor;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct AcquireEventsQueueInputData
    {
        public uint queueType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct AcquireEventsQueueOutputData
    {
        public uint uniqueId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QueueControlIoctlData
    {
        public uint action;
        public uint uniqueId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ReleaseEventsQueueInputData
    {
        public uint queueType;
        public uint uniqueId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct InvertedCommunicationEventInputData
    {
        public uint queueType;
        public uint uniqueId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct InvertedCommunicationEventData
    {
        public uint m_eventLength;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DriverEventInputData
    {
        public uint uniqueId;
    }
}

namespace drivers_api
{
    using System;
    using System.IO;

    /// <summary>
    /// The encoding of the fixed-size data: its bytes in sequential layout.
    /// </summary>
    public static class SimpleDataEncoding
    {
        public static byte[] ToBytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf<T>()];
            // Pinning keeps the garbage collector from moving the array while StructureToPtr
            // writes through its address. The finally block frees the handle even when marshaling
            // throws.
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                // The last argument is false because the target is a fresh array with nothing to
                // release.
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        /// <summary>
        /// Throws EndOfStreamException when there are fewer bytes than the type's size.
        /// </summary>
        public static T FromBytes<T>(byte[] bytes) where T : struct
        {
            // Longer arrays are accepted and only the first bytes are read, so 10 bytes for
            // DriverApiVersion read its first 4.
            if (bytes.Length < Marshal.SizeOf<T>())
            {
                throw new EndOfStreamException($"{bytes.Length} bytes are too short for {typeof(T).Name}");
            }
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                // The finally block still frees the handle after the struct has been copied out.
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
