using ThunderboltControlApp.Helpers;
using Windows.ApplicationModel.Core;

namespace ThunderboltControlApp
{
    sealed partial class App
    {
        /// <summary>
        /// Ends the app, for when the driver went away or the approvals were sent.
        /// </summary>
        public static void ExitGracefully()
        {
            Logger.LogInfo("Exiting the app");
            CoreApplication.Exit();
        }
    }
}
