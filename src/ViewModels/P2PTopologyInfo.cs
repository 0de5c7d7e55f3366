/*
 * Presents a host-to-host connection in the topology view. It always reports connected, no power
 * mode and IsInterdomain true, which keeps ChangeConnectionStateCommand disabled when it is
 * selected.
 */
using ThunderboltControlApp.Models;
using ThunderboltControlApp.Helpers;


namespace ThunderboltControlApp.ViewModels
{
    public sealed class P2PTopologyInfo : TbtDeviceBase, ITopologyDeviceInfo
    {
        public string DeviceName { get; }
        public string TbtLogo => "ms-appx:///Assets/P2P44x44Logo.altform-unplated_targetsize-32.png";
        public string ConnectionStatus { get { return ResourceExtensions.GetLocalized("EP_STATE_CONNECTED"); } }
        public string PowerMode { get { return ""; } }//no power for p2p
        public bool IsInterdomain => true;

        public P2PTopologyInfo(IDriverCommunicator drv, string deviceName, byte[] rs) :
            base(drv, deviceName,"",rs)
        {
            DeviceName = deviceName;
        }
    }
}
