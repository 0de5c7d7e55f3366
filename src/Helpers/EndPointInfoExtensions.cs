/*
 * Turns an endpoint state value into display text by mapping each known state to a resource key
 * and passing that key to GetLocalized.
 */
namespace ThunderboltControlApp.Helpers
{
    public static class EndPointInfoExtensions
    {
        /// <summary>
        /// Each of the eight listed states has its own key, so State.Connected yields the localized
        /// text for EP_STATE_CONNECTED.
        /// </summary>
        public static string ToUiString(this drivers_api.EndPointInfo.State state)
        {
            switch (state)
            {
                case drivers_api.EndPointInfo.State.Connected:
                    return "EP_STATE_CONNECTED".GetLocalized();
                case drivers_api.EndPointInfo.State.Error:
                    return "EP_STATE_ERROR".GetLocalized();
                case drivers_api.EndPointInfo.State.Rejected:
                    return "EP_STATE_REJECTED".GetLocalized();
                case drivers_api.EndPointInfo.State.Tunneled:
                    return "EP_STATE_TUNNELED".GetLocalized();
                case drivers_api.EndPointInfo.State.Tunneling:
                    return "EP_STATE_TUNNELING".GetLocalized();
                case drivers_api.EndPointInfo.State.UpdatingFirmware:
                    return "EP_STATE_UPDATING_FIRMWARE".GetLocalized();
                case drivers_api.EndPointInfo.State.UpstreamNotTunneled:
                    return "EP_STATE_UPSTREAM_NOT_TUNNELED".GetLocalized();
                case drivers_api.EndPointInfo.State.WaitingForUserApproval:
                    return "EP_STATE_WAITING_FOR_USER_APPROVAL".GetLocalized();
                // Any state value without its own case, including a value outside the named
                // members, gets the NOT_APPLICABLE text rather than an exception.
                default:
                    return "NOT_APPLICABLE".GetLocalized();
            }
        }
    }
}
