using System.Threading.Tasks;
using ThunderboltControlApp.Helpers;
using Windows.Devices.Custom;
using DAPI = drivers_api;

namespace ThunderboltControlApp.Models
{
    /// <summary>
    /// Picks the communicator class that matches the driver's API version.
    /// </summary>
    static class DriverCommunicatorsFactory
    {
        /// <summary>
        /// Creates driver communicator based on driver version
        /// </summary>
        /// <param name="Id">Controller ID</param>
        /// <param name="systemActivated">True if the application was activated by system (app start up). Should be false if activated by the user (link, double click)</param>
        /// <returns>Driver communicator object based on driver version</returns>
        internal static async Task<IDriverCommunicator> CreateDriverCommunicatorAsync(string Id, bool systemActivated)
        {
            // The cached device is reused, so the version query and the communicator use the same
            // handle.
            CustomDevice device = await CustomDeviceHandler.GetCustomDevice(Id);

            var apiVersion = await _GetDriverApiVersionAsync(device);
            Logger.LogInfo($"Got api version {apiVersion.major}.{apiVersion.minor}");

            IDriverCommunicator communicator;

            // 7.14 and above use 7_14, 7.5 to 7.13 use 7_5_13, and 7.0 to 7.4 use 7_0_4. For
            // example, 7.20 gives 7_14 and 7.13 gives 7_5_13.
            if (apiVersion.major == 7)
            {
                if (apiVersion.minor > 13)
                {
                    communicator = new DriverCommunicator_7_14(Id, device, systemActivated);
                }
                else if (apiVersion.minor > 4)
                {
                    communicator = new DriverCommunicator_7_5_13(Id, device, systemActivated);
                }
                else
                {
                    communicator = new DriverCommunicator_7_0_4(Id, device, systemActivated);
                }
            }
            else
            {
                // Any major version other than 7, higher or lower, falls back to the oldest
                // communicator; 8.0 gives 7_0_4.
                communicator = new DriverCommunicator_7_0_4(Id, device, systemActivated);
            }

            return communicator;
        }

        private static async Task<DAPI.DriverApiVersion> _GetDriverApiVersionAsync(CustomDevice dev)
        {
            // The version is read from the driver by an ioctl; a failed read surfaces here before
            // any communicator is built.
            return await Utilities.CallIoctlSimpleReadAsync<DAPI.DriverApiVersion>(dev, DAPI.IoctlDefs.GetApiVersionIoctl);
        }
    }
}
