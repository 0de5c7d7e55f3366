// Stand-in for the Windows Runtime's Windows.Devices.Custom (opening a device and sending it I/O
// controls) and Windows.Devices.Enumeration (watching for device interfaces), the members the app
// calls, with the real names and shapes. The devices are those of the stand-in Thunderbolt driver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using StandinDriver;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Custom
{
    public enum DeviceAccessMode
    {
        Read = 0,
        Write = 1,
        ReadWrite = 2
    }

    public enum DeviceSharingMode
    {
        Shared = 0,
        Exclusive = 1
    }

    public enum IOControlAccessMode
    {
        Any = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3
    }

    public enum IOControlBufferingMethod
    {
        Buffered = 0,
        DirectInput = 1,
        DirectOutput = 2,
        Neither = 3
    }

    public interface IIOControlCode
    {
        uint ControlCode { get; }
    }

    public sealed class IOControlCode : IIOControlCode
    {
        public IOControlCode(ushort deviceType, ushort function, IOControlAccessMode accessMode, IOControlBufferingMethod bufferingMethod)
        {
            // CTL_CODE's layout.
            ControlCode = ((uint)deviceType << 16) | ((uint)accessMode << 14) | ((uint)function << 2) | (uint)bufferingMethod;
        }

        public uint ControlCode { get; }
    }

    /// <summary>
    /// Stand-in: a controller of the stand-in Thunderbolt driver, opened by its device id.
    /// </summary>
    public sealed class CustomDevice
    {
        private readonly ThunderboltController _controller;

        private CustomDevice(ThunderboltController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Null when no controller with that id is plugged in.
        /// </summary>
        public static IAsyncOperation<CustomDevice> FromIdAsync(string deviceId, DeviceAccessMode desiredAccess, DeviceSharingMode sharingMode)
        {
            return new StandinAsyncOperation<CustomDevice>(_ =>
            {
                var controller = ThunderboltDriver.Find(deviceId);
                return Task.FromResult(controller == null ? null : new CustomDevice(controller));
            });
        }

        public static string GetDeviceSelector(Guid classGuid)
        {
            return $"System.Devices.InterfaceClassGuid:=\"{{{classGuid}}}\" AND System.Devices.InterfaceEnabled:=System.StructuredQueryType.Boolean#True";
        }

        /// <summary>
        /// Completes with the number of bytes written to the output buffer.
        /// </summary>
        public IAsyncOperation<uint> SendIOControlAsync(IIOControlCode ioControlCode, IBuffer inputBuffer, IBuffer outputBuffer)
        {
            var input = inputBuffer == null ? new byte[0] : global::System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.ToArray(inputBuffer);
            return new StandinAsyncOperation<uint>(token => Task.Run(() => _controller.HandleIoctlAsync(ioControlCode.ControlCode, input, (ArrayBuffer)outputBuffer, token)));
        }
    }
}

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        public string Id { get; }

        internal DeviceInformation(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Stand-in: watches the stand-in driver's controllers whose interface class is the one
        /// in the selector.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter)
        {
            return new DeviceWatcher(Guid.Parse(Regex.Match(aqsFilter, @"\{([0-9a-fA-F-]{36})\}").Groups[1].Value));
        }
    }

    public sealed class DeviceInformationUpdate
    {
        public string Id { get; }

        internal DeviceInformationUpdate(string id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Stand-in: on Start reports the controllers present, then those plugged and unplugged, in
    /// order, until Stop.
    /// </summary>
    public sealed class DeviceWatcher
    {
        private readonly Guid _interfaceClass;
        private readonly object _lock = new object();
        private Task _lastReport = Task.CompletedTask;
        private bool _running;

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;

        internal DeviceWatcher(Guid interfaceClass)
        {
            _interfaceClass = interfaceClass;
        }

        public void Start()
        {
            lock (_lock)
            {
                _running = true;
                ThunderboltDriver.Plugged += _OnPlugged;
                ThunderboltDriver.Unplugged += _OnUnplugged;
                foreach (var controller in ThunderboltDriver.PresentControllers())
                {
                    _OnPlugged(controller);
                }
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                ThunderboltDriver.Plugged -= _OnPlugged;
                ThunderboltDriver.Unplugged -= _OnUnplugged;
            }
        }

        private void _OnPlugged(ThunderboltController controller)
        {
            if (controller.InterfaceClass == _interfaceClass)
            {
                _Report(() => Added?.Invoke(this, new DeviceInformation(controller.DeviceId)));
            }
        }

        private void _OnUnplugged(ThunderboltController controller)
        {
            if (controller.InterfaceClass == _interfaceClass)
            {
                _Report(() => Removed?.Invoke(this, new DeviceInformationUpdate(controller.DeviceId)));
            }
        }

        private void _Report(Action report)
        {
            lock (_lock)
            {
                _lastReport = _lastReport.ContinueWith(_ =>
                {
                    if (_running)
                    {
                        StandinSynchronizationContext.Run(report);
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
