/*
 * Keeps a UI list of ACL entries gathered from every driver and lets the user remove one entry or
 * all of them. Driver events feed the list: a topology change re-reads that driver's ACL and
 * topology and merges them into the list on the UI thread. An approval request is passed to a
 * callback, and driver removal drops that driver's entries. Removal has two steps: a choice sets
 * DeviceToRemove or RemoveAllChosen, and then a confirm command asks the owning driver to remove
 * the entry before it leaves the list.
 */
using drivers_api;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Input;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;
using Windows.UI.Xaml;

namespace ThunderboltControlApp.ViewModels
{
    public sealed class ManageApprovedDevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds entries from every driver. Each entry keeps its own DrvCom, so removal and
        /// per-driver cleanup go to the driver that reported it.
        /// </summary>
        private ObservableCollection<ACLDeviceInfo> _aclDevices = new ObservableCollection<ACLDeviceInfo>();
        public ObservableCollection<ACLDeviceInfo> ACLDevices
        {
            get => _aclDevices;
            set => Set(ref _aclDevices, value);
        }

        private ACLDeviceInfo _deviceToRemove;
        public ACLDeviceInfo DeviceToRemove
        {
            get => _deviceToRemove;
            set
            {
                // Choosing a single device cancels a pending remove-all, so only one confirmation
                // is active at a time.
                RemoveAllChosen = false;
                Set(ref _deviceToRemove, value);
            }
        }

        private bool _removeAllChosen;
        public bool RemoveAllChosen
        {
            get => _removeAllChosen;
            set
            {
                Set(ref _removeAllChosen, value);
            }
        }

        public ICommand RemoveAllConfirmCommand
        {
            get
            {
                // Enabled only while the list is non-empty. _NotifyACLDevicesWereChanged casts
                // this to RelayCommand to re-query the predicate after the list changes.
                return _removeAllConfirmCommand ?? (_removeAllConfirmCommand = new RelayCommand(_OnRemoveAllConfirmClick, () => ACLDevices.Count > 0));
            }
        }
        public ICommand RemoveOneConfirmCommand
        {
            get
            {
                return _removeOneConfirmCommand
                    ?? (_removeOneConfirmCommand = new RelayCommand(_RemoveOneConfirmClick));
            }
        }
        public ICommand RemoveOneCancelCommand
        {
            get
            {
                return _removeOneCancelCommand
                    ?? (_removeOneCancelCommand = new RelayCommand(_RemoveOneCancelClick));
            }
        }
        public ICommand RemoveAllCancelCommand
        {
            get
            {
                return _removeAllCancelCommand
                    ?? (_removeAllCancelCommand = new RelayCommand(_RemoveAllCancelClick));
            }
        }

        public ICommand RemoveAllCommand
        {
            get
            {
                return _removeAllCommand
                    ?? (_removeAllCommand = new RelayCommand(_RemoveAllClick, () => ACLDevices.Count > 0));
            }
        }

        /// <summary>
        /// May be null; _ApproveDeviceRequiredHandler then logs a warning instead of invoking it.
        /// </summary>
        private readonly Action _approvalIsRequiredCallback;
        private RelayCommand _removeAllConfirmCommand;
        private ICommand _removeOneConfirmCommand;
        private ICommand _removeOneCancelCommand;
        private ICommand _removeAllCancelCommand;
        private RelayCommand _removeAllCommand;

        public ManageApprovedDevicesViewModel(Action approvalIsRequiredCallback, IUiDispatcher uiDispatcher) : base(uiDispatcher)
        {
            _approvalIsRequiredCallback = approvalIsRequiredCallback;
        }

        public override sealed void AddDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Adding device listeners for driver: {drv.Id}");
            // The handlers are method groups on this instance, so the matching -= in
            // RemoveDriverEventListeners produces equal delegates and detaches them.
            drv.ApproveDeviceRequired += _ApproveDeviceRequiredHandler;
            drv.TopologyChanged += _TopologyChangedHandler;
        }

        public override sealed void RemoveDriverEventListeners(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Removing device listeners for driver: {drv.Id}");
            drv.ApproveDeviceRequired -= _ApproveDeviceRequiredHandler;
            drv.TopologyChanged -= _TopologyChangedHandler;
        }

        public override sealed async Task OnDriverAddedAsync(IDriverCommunicator drv)
        {
            await _UpdateAclAsync(drv);
        }

        public override sealed async Task OnDriverRemovedAsync(IDriverCommunicator drv)
        {
            await _RemoveAcl(drv);
        }

        private void _NotifyACLDevicesWereChanged()
        {
            // Both remove-all commands test ACLDevices.Count. Without OnCanExecuteChanged they
            // would keep their old enabled state after the list fills or empties.
            RaisePropertyChanged(nameof(ACLDevices));

            ((RelayCommand)RemoveAllConfirmCommand).OnCanExecuteChanged();
            ((RelayCommand)RemoveAllCommand).OnCanExecuteChanged();
        }

        #region Commands Handlers

        private void _RemoveAllClick()
        {
            // The order matters because the DeviceToRemove setter resets RemoveAllChosen to false.
            // Reversing these two lines would cancel the remove-all choice.
            DeviceToRemove = null;
            RemoveAllChosen = true;
        }

        private void _RemoveOneCancelClick()
        {
            DeviceToRemove = null;
        }

        private void _RemoveAllCancelClick()
        {
            RemoveAllChosen = false;
        }

        private async void _RemoveOneConfirmClick()
        {
            // The success result is ignored, so the selection is cleared even when the driver call
            // failed and the entry stays listed.
            await _RemoveDeviceFromACL(DeviceToRemove);
            DeviceToRemove = null;
        }

        private async void _OnRemoveAllConfirmClick()
        {
            await _RemoveAllFromAcl();
        }

        #endregion

        #region Handlers

        private async void _TopologyChangedHandler(object sender, EventArgs e)
        {
            Logger.LogInfo("topology changed event is arrived");

            // The event's sender is the driver whose ACL is re-read. Any other sender is only
            // logged.
            if (sender is IDriverCommunicator drv)
                await _UpdateAclAsync(drv);
            else
                Logger.LogErr("DriverCommunicator is Null");
        }

        private void _ApproveDeviceRequiredHandler(object sender, EventArgs e)
        {
            Logger.LogInfo("approve devices event is arrived");

            if (_approvalIsRequiredCallback == null)
            {
                Logger.LogWarn("The view is not listening!");
                return;
            }

            _approvalIsRequiredCallback();
        }


        /// <summary>
        /// Update shown ACL for specific driver
        /// </summary>
        /// <param name="drv">The driver that its ACL should be updated</param>
        private async Task _UpdateAclAsync(IDriverCommunicator drv)
        {
            Logger.LogInfo($"Starting update ACL list for driver: {drv.Id}");
            try
            {
                // The method returns here in safe mode, so the list is left as is and the final
                // notify below is skipped.
                if (await Utilities.GetSafeModeIndicationAsync(drv))
                { 
                    Logger.LogInfo("The controller is in safe mode, nothing to do.");
                    return; 
                }

                // If either query throws, the catch below logs the error and the list is left
                // unchanged.
                var acl = await drv.GetAclAsync(); // Can raise exceptions
                var topology = await drv.GetTopologyInfoAsync();
                // The merge runs on the UI thread because ACLDevices is bound to the view. Entries
                // that no longer appear in the ACL are not removed here; existing entries are only
                // added or updated.
                await EnqueueToUiThread(() => 
                {
                    foreach (var info in acl.m_approvedConnections)
                    {
                        // Entries match by unique-ID byte content, not by reference. For example,
                        // a second topology event for the same device updates the existing entry
                        // instead of adding a duplicate.
                        var device = ACLDevices.FirstOrDefault(item => item.UniqueID.SequenceEqual(info.m_uniqueID));
                        // A device counts as attached when the current topology holds an endpoint
                        // with the same unique ID.
                        var isAttached = topology.m_endPoints.Find(item => item.m_uniqueID.SequenceEqual(info.m_uniqueID)) != null;

                        if (device == null)
                        {
                            device = new ACLDeviceInfo(drv, info.m_vendorName, info.m_modelName, info.m_uniqueID, isAttached);
                            Logger.LogInfo($"Adding new device to shown ACL: {device.DeviceName}");
                            ACLDevices.Add(device);
                        }
                        else
                        {
                            Logger.LogInfo($"The device is already shown in ACL: {device.DeviceName}");
                            device.IsAttached = isAttached;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Logger.LogInfo($"Failed to get ACL, exception: {e}");
            }

            // Runs after a successful merge and also after a caught failure, so the command states
            // are always re-evaluated.
            await EnqueueToUiThread(() => _NotifyACLDevicesWereChanged());
        }

        /// <summary>
        /// Remove all the driver's devices from shown ACL list
        /// </summary>
        /// <param name="drv">The driver to remove ACL of</param>
        private async Task _RemoveAcl(IDriverCommunicator drv)
        {
            Logger.LogInfo($"removing all the driver's devices from shown ACL: {drv.Id}");
            await EnqueueToUiThread(() =>
            {
                // Find devices that should be removed. Each device should hold a reference to the driver, and compare it with the received driver
                // Iterate over a reversed copy, since removing items while iterating the collection itself would break the iterator
                foreach (var device in ACLDevices.Reverse())
                    if (device.DrvCom.Id == drv.Id)
                        ACLDevices.Remove(device);
                // Runs inside the same UI-thread action, so the command refresh sees the list
                // after the removals.
                _NotifyACLDevicesWereChanged();
            });
        }

        /// <summary>
        /// Remove a device from the device's origin driver's ACL and from the shown list.
        /// If these operations succeed without an exception, notify that ACL was Changed and return true (success). Otherwise return false (failure).
        /// </summary>
        private async Task<bool> _RemoveDeviceFromACL(ACLDeviceInfo dev)
        {
            bool status = false;
            // The request carries a fresh copy of the entry's unique ID.
            var cmd = new RemoveApprovedConnectionFromAcl
            {
                m_uniqueID = dev.UniqueID.AsBuffer().ToArray()
            };
            try
            {
                // The entry leaves the list only after the driver call completes without an
                // exception. If the call throws, the entry stays and the method returns false.
                await dev.DrvCom.RemoveApprovedConnectionAsync(cmd);
                ACLDevices.Remove(dev);
                _NotifyACLDevicesWereChanged();
                status = true; // No exceptions sending the message
                Logger.LogInfo("Remove From ACL sent for " + Utilities.ByteArrToStr(cmd.m_uniqueID));
            }
            catch (Exception e)
            {
                Logger.LogErr("Error Sending Remove Device From ACL: " + e.Message);
            }
            return status;
        }


        private async Task _RemoveAllFromAcl()
        {
            try
            {
                // Removal stops at the first failure, and the remaining entries stay listed.
                // RemoveAllChosen is still reset, so the confirmation closes either way.
                foreach (ACLDeviceInfo device in ACLDevices.Reverse())
                {
                    if (!await _RemoveDeviceFromACL(device)) break;
                }
                RemoveAllChosen = false;
            }
            catch (Exception e)
            {
                Logger.LogErr("Error removing all from ACL: " + e.Message);
            }
        }

        #endregion
    }
}
