/*
 * Presents one attached endpoint in the topology view. It adds a fixed logo path, a power-mode
 * string that the caller has already localized, and a status derived from the endpoint's state.
 */
using ThunderboltControlApp.Models;
using ThunderboltControlApp.Helpers;
using drivers_api;

namespace ThunderboltControlApp.ViewModels
{
    public sealed class EndPointTopologyInfo : TbtEndPointWithState, ITopologyDeviceInfo
    {
        public string TbtLogo => "ms-appx:///Assets/Square44x44Logo.altform-unplated_targetsize-32.png";

        public string PowerMode
        {
            get;
        }

        public EndPointTopologyInfo(IDriverCommunicator drv, string vendorName, string modelName, byte[] uid, EndPointInfo.State state, string powerMode, byte[] rs) : base(drv, vendorName, modelName, uid, state, rs)
        {
            PowerMode = powerMode;
        }

        public string ConnectionStatus
        {
            // Only Tunneled shows the tunneled text; every other state shows the rejected text.
            get { return StateVal == EndPointInfo.State.Tunneled ? ResourceExtensions.GetLocalized("EP_STATE_TUNNELED") : ResourceExtensions.GetLocalized("EP_STATE_REJECTED"); }
        }

        /// <summary>
        /// False keeps ChangeConnectionStateCommand available when an endpoint is selected.
        /// </summary>
        public bool IsInterdomain => false;

    }
}
