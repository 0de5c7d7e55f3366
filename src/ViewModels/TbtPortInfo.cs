/*
 * Holds one port's device list and the current selection, which the view can bind by index and by
 * item. Selecting a non-null device raises DeviceWasSelected. Clearing the selection or
 * reassigning the same device raises nothing. ControllerNum, PortNum and PortGroupIndex identify
 * the port and also appear in the log messages.
 */
using System.Collections.ObjectModel;
using System;
using ThunderboltControlApp.Helpers;

namespace ThunderboltControlApp.ViewModels
{
    public sealed class TbtPortInfo<T> : Observable where T : class
    {
        private T _selectedDevice;

        /// <summary>
        /// Identifies the controller that connects to this port.
        /// </summary>
        public uint ControllerNum { get; set; }

        /// <summary>
        /// Identifies the physical port that attached to this host router.
        /// </summary>
        public uint PortNum { get; set; }

        /// <summary>
        /// Port group index that the port is attached to
        /// </summary>
        public uint PortGroupIndex { get; set; }

        public event EventHandler DeviceWasSelected;

        /// <summary>
        /// This is a public field rather than a property; it is initialized once and the same
        /// collection is kept.
        /// </summary>
        public ObservableCollection<T> Devices = new ObservableCollection<T>();
        /// <summary>
        /// The value -1 means no item is selected, both initially and after ClearSelectedDevice.
        /// </summary>
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }

        public T SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // The comparison is by reference, so reassigning the current device is ignored and
                // raises no event.
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    if (value == null)
                        Logger.LogInfo($"Selected device in port num - {PortNum} is cleared");
                    else
                    {
                        Logger.LogInfo($"New selected device in port num - {PortNum}");
                        DeviceWasSelected?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void ClearSelectedDevice()
        {
            Logger.LogInfo($"Clearing selected device for port num - {PortNum}");
            SelectedIndex = -1;
            // Writes the field directly and bypasses the SelectedDevice setter, so no log line or
            // DeviceWasSelected event results. Only SelectedIndex goes through Set.
            _selectedDevice = default;
        }
    }
}
