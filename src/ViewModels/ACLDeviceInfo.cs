/*
 * Wraps one approved-connection entry for display. The identity fields are read through an
 * internal TbtEndPoint that has no route string. IsAttached also fills IsAttachedMsg with
 * localized yes/no text. Only the message goes through Set; the flag setter writes its field
 * directly.
 */
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;

namespace ThunderboltControlApp.ViewModels
{

    public sealed class ACLDeviceInfo : Observable
    {
        private bool _isAttached;
        public bool IsAttached
        {
            get => _isAttached;
            set
            {
                // The message is derived before the field is stored. For example, setting true
                // yields the YES_STRING resource text.
                IsAttachedMsg = value ? ResourceExtensions.GetLocalized("YES_STRING") : ResourceExtensions.GetLocalized("NO_STRING");
                _isAttached = value;
            }
        }

        private readonly TbtEndPoint _ep;

        public string VendorName => _ep.VendorName;
        public string ModelName => _ep.ModelName;
        public byte[] UniqueID => _ep.UniqueID;
        public string DeviceName => _ep.DeviceName;
        public IDriverCommunicator DrvCom => _ep.DrvCom;

        private string _isAttachedMsg;
        public string IsAttachedMsg
        {
            get => _isAttachedMsg;
            set => Set(ref _isAttachedMsg, value);
        }

        public ACLDeviceInfo(IDriverCommunicator drv, string vendorName, string modelName, byte[] uid, bool isAttached)
        {
            // TbtEndPoint copies uid, so later changes to the caller's array do not alter
            // UniqueID.
            _ep = new TbtEndPoint(drv, vendorName, modelName, uid, null);
            IsAttached = isAttached;
        }
    }
}
