/*
 * Keeps one shared XAML Frame behind static members, so any code can navigate without holding a
 * frame reference. The frame is taken from the current window's content the first time it is read.
 * From then on the class listens to that frame's Navigated and NavigationFailed events and raises
 * them again as its own static events. Assigning a new frame moves these subscriptions from the
 * old frame to the new one. The navigation members read Frame, so they need a Frame to be present.
 */
using System;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace ThunderboltControlApp.Services
{
    public static partial class NavigationService
    {
        public static event NavigatedEventHandler Navigated;
        public static event NavigationFailedEventHandler NavigationFailed;

        private static Frame _frame;

        public static Frame Frame
        {
            get
            {
                // A null result is not remembered, so the window content is checked again on every
                // read until it is a Frame.
                if (_frame == null)
                {
                    // Check the current window's content.
                    var shell = Window.Current.Content as Frame;
                    _frame = shell;

                    RegisterFrameEvents();
                }

                return _frame;
            }

            set
            {
                // Unsubscribing first stops a replaced frame from still forwarding events, and
                // setting the same frame again leaves exactly one subscription.
                UnregisterFrameEvents();
                _frame = value;
                RegisterFrameEvents();
            }
        }

        public static bool CanGoBack => Frame.CanGoBack;
        public static bool CanGoForward => Frame.CanGoForward;

        public static void GoBack() => Frame.GoBack();

        public static void GoForward() => Frame.GoForward();

        public static bool Navigate(Type pageType, object parameter = null, NavigationTransitionInfo infoOverride = null)
        {
            return Frame.Navigate(pageType, parameter, infoOverride);
        }

        public static bool Navigate<T>(object parameter = null, NavigationTransitionInfo infoOverride = null) where T : Page
        {
            return Navigate(typeof(T), parameter, infoOverride);
        }

        private static void RegisterFrameEvents()
        {
            if (_frame != null)
            {
                _frame.Navigated += Frame_Navigated;
                _frame.NavigationFailed += Frame_NavigationFailed;
            }
        }

        private static void UnregisterFrameEvents()
        {
            if (_frame != null)
            {
                _frame.Navigated -= Frame_Navigated;
                _frame.NavigationFailed -= Frame_NavigationFailed;
            }
        }

        /// <summary>
        /// The frame is passed on as sender, and with no subscribers the event is simply dropped.
        /// </summary>
        private static void Frame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            NavigationFailed?.Invoke(sender, e);
        }

        private static void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            Navigated?.Invoke(sender, e);
        }
    }
}
