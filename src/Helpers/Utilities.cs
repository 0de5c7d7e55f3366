/*
 * Every Call method sends its control code through _SendIoctlAsync and then decodes the answer
 * with _FromSimple or _FromDriverApi. _SendIoctlAsync makes an output buffer of the expected size,
 * sends the code with the encoded input, and trims the buffer to the byte count the device
 * returned. Input is encoded by SimpleDataEncoding.ToBytes or DriverApiSerializer.Serialize. Only
 * CallIoctlSimpleReadWriteAsync and CallIoctlDriverApiReadSimpleWriteAsync take a caller's
 * cancellation token.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using drivers_api;
using ThunderboltControlApp.Models;
using Windows.Devices.Custom;

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    /// Sends the driver's I/O controls: "simple" data as its fixed-size bytes, "driver API" data
    /// through DriverApiSerializer. A failed call or a short answer throws
    /// DriverCommunicationException; a cancelled one ends in TaskCanceledException.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Output size for driver API reads that give no length; room for a whole topology.
        /// </summary>
        private const int DriverApiReadSize = 64 * 1024;

        internal static async Task<T> CallIoctlSimpleReadAsync<T>(CustomDevice dev, IOControlCode code) where T : struct
        {
            // The buffer is exactly Marshal.SizeOf<T> bytes, so no answer can be longer than the
            // struct.
            return _FromSimple<T>(await _SendIoctlAsync(dev, code, null, Marshal.SizeOf<T>(), CancellationToken.None));
        }

        internal static async Task CallIoctlSimpleWriteAsync<T>(CustomDevice dev, IOControlCode code, T input) where T : struct
        {
            // An output size of 0 passes no output buffer; the empty answer is discarded.
            await _SendIoctlAsync(dev, code, SimpleDataEncoding.ToBytes(input), 0, CancellationToken.None);
        }

        internal static async Task<TOut> CallIoctlSimpleReadWriteAsync<TIn, TOut>(CustomDevice dev, IOControlCode code, TIn input, CancellationToken token)
            where TIn : struct where TOut : struct
        {
            return _FromSimple<TOut>(await _SendIoctlAsync(dev, code, SimpleDataEncoding.ToBytes(input), Marshal.SizeOf<TOut>(), token));
        }

        internal static async Task<T> CallIoctlDriverApiReadAsync<T>(CustomDevice dev, IOControlCode code) where T : class
        {
            // The answer is trimmed to the returned byte count before it is deserialized, so the
            // unused part of the 64 KiB is never read.
            return _FromDriverApi<T>(await _SendIoctlAsync(dev, code, null, DriverApiReadSize, CancellationToken.None));
        }

        internal static async Task CallIoctlDriverApiWriteAsync<T>(CustomDevice dev, IOControlCode code, T input) where T : class
        {
            await _SendIoctlAsync(dev, code, DriverApiSerializer.Serialize(input), 0, CancellationToken.None);
        }

        internal static async Task<TOut> CallIoctlDriverApiReadSimpleWriteAsync<TIn, TOut>(CustomDevice dev, IOControlCode code, TIn input, CancellationToken token, uint length)
            where TIn : struct where TOut : class
        {
            // The caller sets the output size. With a length of 0 no buffer is passed, and the
            // answer to decode is empty.
            return _FromDriverApi<TOut>(await _SendIoctlAsync(dev, code, SimpleDataEncoding.ToBytes(input), (int)length, token));
        }

        /// <summary>
        /// The DeviceInfo's safe-mode flag.
        /// </summary>
        internal static async Task<bool> GetSafeModeIndicationAsync(IDriverCommunicator drv)
        {
            // Called with the default noCache argument.
            return (await drv.GetDeviceInfoAsync()).m_inSafeMode;
        }

        /// <summary>
        /// Bytes as text for logs, for example "01-0A-FF".
        /// </summary>
        internal static string ByteArrToStr(this byte[] arr)
        {
            return BitConverter.ToString(arr);
        }

        private static async Task<byte[]> _SendIoctlAsync(CustomDevice dev, IOControlCode code, byte[] input, int outputSize, CancellationToken token)
        {
            // An outputSize of 0 or less means no output buffer, and a null buffer goes to the
            // device.
            var output = outputSize > 0 ? new byte[outputSize] : null;
            uint returned;
            try
            {
                // AsTask(token) makes the token cancel the wait for the device's answer.
                returned = await dev.SendIOControlAsync(code, input?.AsBuffer(), output?.AsBuffer()).AsTask(token);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // The filter lets OperationCanceledException, TaskCanceledException included, pass
                // unchanged. Any other failure is rethrown with the code in hex, for example
                // "IOCTL 0x2A failed: …".
                throw new DriverCommunicationException($"IOCTL 0x{code.ControlCode:X} failed: {ex.Message}");
            }
            // Math.Min keeps the count within the buffer. A 65536-byte buffer with 1200 returned
            // gives 1200 bytes, and a call with no buffer gives an empty array.
            return output == null ? new byte[0] : output.Take((int)Math.Min(returned, (uint)output.Length)).ToArray();
        }

        private static T _FromSimple<T>(byte[] answer) where T : struct
        {
            try
            {
                return SimpleDataEncoding.FromBytes<T>(answer);
            }
            catch (EndOfStreamException ex)
            {
                // Only a too-short answer is rewrapped, keeping its message; other decoding errors
                // pass through unchanged.
                throw new DriverCommunicationException(ex.Message);
            }
        }

        private static T _FromDriverApi<T>(byte[] answer) where T : class
        {
            try
            {
                return DriverApiSerializer.Deserialize<T>(answer);
            }
            catch (EndOfStreamException ex)
            {
                throw new DriverCommunicationException(ex.Message);
            }
        }
    }
}
