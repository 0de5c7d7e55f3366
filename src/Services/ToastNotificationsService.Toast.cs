/*
 * Builds and shows single-line toast notifications for device events, and handles the app being
 * activated from one of them. Each Show method builds a ToastContent with a long duration, one
 * line of localized text looked up by resource key, and the same fixed launch argument. It then
 * converts that content to XML, gives it a tag and passes it to ShowToastNotification. Activation
 * from any of these toasts opens AttachedDevicesPage.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System.Threading.Tasks;
using ThunderboltControlApp.Activation;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Views;
using Windows.UI.Notifications;

namespace ThunderboltControlApp.Services
{
    /// <summary>
    /// Derives from ActivationHandler with toast activation arguments, so it is the handler for
    /// launches that come from clicking a toast.
    /// </summary>
    internal sealed class ToastNotificationsService : ActivationHandler<Windows.ApplicationModel.Activation.ToastNotificationActivatedEventArgs>
    {
        public void ShowToastNotification(ToastNotification toastNotification)
        {
            // A notifier is created on every call; the parameterless overload binds it to the
            // calling app's own identity.
            ToastNotificationManager.CreateToastNotifier().Show(toastNotification);
        }

        /// <summary>
        /// Handles activation of the app from a toast notification
        /// </summary>
        /// <param name="args">Event data for the event.</param>
        protected sealed override async Task HandleInternalAsync(Windows.ApplicationModel.Activation.ToastNotificationActivatedEventArgs args)
        {
            // The launch argument in args is never read, so every toast leads to the same page.
            NavigationService.Navigate(typeof(AttachedDevicesPage));
            // Awaiting an already completed task only satisfies the async signature; the method
            // finishes synchronously.
            await Task.CompletedTask;
        }

        public void ShowTBTConnectedToastNotification()
        {
            // Construct the visuals of the toast
            var toastContent = new ToastContent()
            {
                Launch = "ToastContentActivationParams",
                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = ResourceExtensions.GetLocalized("TOAST_MESSAGE")
                            }
                        }
                    }
                }
            };
            // A toast shown with the same tag and group replaces the earlier one, so repeated
            // connect events leave one entry in the notification list.
            var toast = new ToastNotification(toastContent.GetXml())
            {
                Tag = "DeviceConnected"
            };

            ShowToastNotification(toast);
        }

        public void ShowTBTRejectedSL4ToastNotification()
        {
            // Construct the visuals of the toast
            var toastContent = new ToastContent()
            {
                Launch = "ToastContentActivationParams",
                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = ResourceExtensions.GetLocalized("ERROR_SL4_REJECTED")
                            }
                        }
                    }
                }
            };
            // Each toast kind has its own tag, so a rejection toast never replaces a connect or
            // safe-mode toast.
            var toast = new ToastNotification(toastContent.GetXml())
            {
                Tag = "deviceRejectedSL4"
            };

            ShowToastNotification(toast);
        }

        public void ShowTBSafeModeToastNotification()
        {
            // Construct the visuals of the toast
            var toastContent = new ToastContent()
            {
                Launch = "ToastContentActivationParams",
                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = ResourceExtensions.GetLocalized("INFO_SAFE_MODE")
                            }
                        }
                    }
                }
            };
            // The safe-mode message is read from the INFO_SAFE_MODE resource and tagged separately
            // from the device toasts.
            var toast = new ToastNotification(toastContent.GetXml())
            {
                Tag = "HostInSafeMode"
            };

            ShowToastNotification(toast);
        }

        public void ShowTBTSL2DeviceNotSupportedToastNotification()
        {
            // This is the only Show method that writes to the log before building its toast.
            Logger.LogInfo("The device not approved");
            // Construct the visuals of the toast
            var toastContent = new ToastContent()
            {
                Launch = "ToastContentActivationParams",
                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = ResourceExtensions.GetLocalized("SL2-Rejected")
                            }
                        }
                    }
                }
            };
            // Tagged on its own, so repeated unsupported-device events replace each other rather
            // than piling up.
            var toast = new ToastNotification(toastContent.GetXml())
            {
                Tag = "DeviceDontSupportSl2"
            };

            ShowToastNotification(toast);
        }
    }
}
