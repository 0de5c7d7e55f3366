/*
 * Wraps a TbtPortInfo so the attached-devices view can bind to it. Every property reads and writes
 * straight through to the wrapped port, so a change made here lands on the port the
 * TopologyViewModel owns. Any change reported by the port is re-raised here as changes to Devices,
 * SelectedIndex and SelectedDevice.
 */
using System.Collections.ObjectModel;
using ThunderboltControlApp.Helpers;

namespace ThunderboltControlApp.ViewModels
{
    public sealed class TbtPortInfoForAttached : Observable
    {
        private readonly TbtPortInfo<ITopologyDeviceInfo> _port;

        public uint PortNum
        {
            get { return _port.PortNum; }
        }

        public ObservableCollection<ITopologyDeviceInfo> Devices
        {
            get { return _port.Devices; }
        }

        public int SelectedIndex
        {
            get { return _port.SelectedIndex; }
            set { _port.SelectedIndex = value; }
        }

        public ITopologyDeviceInfo SelectedDevice
        {
            get { return _port.SelectedDevice; }
            set { _port.SelectedDevice = value; }
        }

        public TbtPortInfoForAttached(TbtPortInfo<ITopologyDeviceInfo> port)
        {
            _port = port;
            // The subscription lets the view see changes made on the underlying port, for example
            // when another port's selection is cleared.
            _port.PropertyChanged += _PortPropertyChangedHandler;
        }

        /// <summary>
        /// All three are raised whatever property changed, since e.PropertyName is not inspected.
        /// </summary>
        private void _PortPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Logger.LogInfo($"Port properties were changed, refresh the UI visible port");
            RaisePropertyChanged(nameof(Devices));
            RaisePropertyChanged(nameof(SelectedIndex));
            RaisePropertyChanged(nameof(SelectedDevice));
        }

        /// <summary>
        /// Compares by reference, so a different port object with the same PortNum does not count
        /// as the same.
        /// </summary>
        internal bool IsSame(TbtPortInfo<ITopologyDeviceInfo> port)
        {
            return ReferenceEquals(port, _port);
        }
    }
}
