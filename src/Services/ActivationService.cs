using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Toolkit.Uwp.Notifications;
using Windows.ApplicationModel.Activation;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

using ThunderboltControlApp.Activation;
using ThunderboltControlApp.Helpers;

namespace ThunderboltControlApp.Services
{
    // For more information on understanding and extending activation flow see
    // https://github.com/Microsoft/WindowsTemplateStudio/blob/release/docs/UWP/activation.md
    internal sealed class ActivationService
    {
        private readonly App _app;

        private readonly Lazy<UIElement> _shell;

        private readonly Type _defaultNavItem;

        public ActivationService(App app, Type defaultNavItem, Lazy<UIElement> shell = null)
        {
            _app = app;
            _shell = shell;
            _defaultNavItem = defaultNavItem;
        }

        public async Task ActivateAsync(object activationArgs)
        {
            // Launch size 500x600 and minimum size 500x400 are set before any activation handling.
            ApplicationView.PreferredLaunchViewSize = new Windows.Foundation.Size(500, 600);

            // Set desired window size
            ApplicationView.PreferredLaunchWindowingMode = ApplicationViewWindowingMode.PreferredLaunchViewSize;
            ApplicationView.GetForCurrentView().SetPreferredMinSize(new Windows.Foundation.Size(500, 400));

            // If the window is being activated directly (i.e. not for Settings charm, toast handling, etc.),
            // Get the app-left shell to sit in Window.Current and be the root for the app’s Frame
            if (IsInteractive(activationArgs))
            {
                // Persist this with a singleton
                if (Window.Current.Content == null)
                {
                    // Falls back to a plain Frame when no shell is supplied.
                    Window.Current.Content = _shell?.Value ?? new Frame();

                    // Setup NavigationService event listeners
                    NavigationService.NavigationFailed += (sender, e) =>
                    {
                        // Rethrows navigation failures so they are not silently ignored.
                        throw e.Exception;
                    };
                    NavigationService.Navigated += Frame_Navigated;

                    if (SystemNavigationManager.GetForCurrentView() != null)
                    {
                        SystemNavigationManager.GetForCurrentView().BackRequested += ActivationService_BackRequested;
                    }
                }
            }

            // Check whether deeplinking should take precedence over the tile or voice command
            var handler = GetActivationHandlers().FirstOrDefault(h => h.CanHandle(activationArgs));

            if (handler != null)
            {
                await handler.HandleAsync(activationArgs);
            }

            // Tasks after activation

            if (IsInteractive(activationArgs))
            {
                var defaultLaunchHandler = new DefaultLaunchActivationHandler(_defaultNavItem);
                if (defaultLaunchHandler.CanHandle(activationArgs))
                {
                    // For the DefaultLaunch activation route, navigate to the default page
                    await defaultLaunchHandler.HandleAsync(activationArgs);
                }
                // Ensure the current window is active
                Window.Current.Activate();
            }
        }

        private IEnumerable<ActivationHandler> GetActivationHandlers()
        {
            yield return Singleton<ToastNotificationsService>.Instance;
            yield return Singleton<SuspendAndResumeService>.Instance;
        }

        private bool IsInteractive(object args)
        {
            // Only arguments implementing IActivatedEventArgs count as user-facing activations.
            return args is IActivatedEventArgs;
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            // The title bar back button is visible only while there is page history to return to.
            SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility =
                NavigationService.CanGoBack ? AppViewBackButtonVisibility.Visible : AppViewBackButtonVisibility.Collapsed;
        }

        private void ActivationService_BackRequested(object sender, BackRequestedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                // Left unhandled when there is no history, so the system can handle the back
                // request.
                e.Handled = true;
            }
        }
    }
}
