/*
 * Describes Thunderbolt devices in layers. The base type holds the driver, the names and the route
 * string. TbtEndPoint adds a copied unique ID, and TbtEndPointWithState adds a connection state
 * with its UI text. All values are set once in the constructors, and only get-only properties
 * expose them.
 */
using drivers_api;
using System.Linq;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;
using Windows.UI.Xaml;

namespace ThunderboltControlApp.ViewModels
{
    public class TbtDeviceBase : ITbtDeviceBase
    {
        public IDriverCommunicator DrvCom { get; }
        public string VendorName { get; }
        public string ModelName { get; }
        public string DeviceName { get; }
        public byte[] RouteString { get; }

        public TbtDeviceBase(IDriverCommunicator drv, string vendorName, string modelName, byte[] rs)
        {
            DrvCom = drv;
            VendorName = vendorName;
            ModelName = modelName;
            // Computed once, so vendor "V" and model "M" give "V, M".
            DeviceName = VendorName + ", " + ModelName;
            RouteString = rs;
        }
    }



    public class TbtEndPoint : TbtDeviceBase
    {
        public byte[] UniqueID { get; }

        public TbtEndPoint(IDriverCommunicator drv, string vendorName, string modelName, byte[] uid, byte[] rs) : base(drv, vendorName, modelName, rs)
        {
            // ToArray copies the bytes, so later changes to the caller's array do not affect this
            // ID. A null uid throws here.
            UniqueID = uid.ToArray();
        }
    }


    public class TbtEndPointWithState : TbtEndPoint
    {
        public EndPointInfo.State StateVal { get; }
        public string State { get; }

        public TbtEndPointWithState(IDriverCommunicator drv, string vendorName, string modelName, byte[] uid, EndPointInfo.State state, byte[] rs) : base(drv, vendorName, modelName, uid, rs)
        {
            StateVal = state;
            // The UI text is computed once from the state at construction and does not follow
            // later changes.
            State = state.ToUiString();
        }
    }
}
