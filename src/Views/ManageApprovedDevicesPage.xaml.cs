/*
 * Builds its view model once, in the constructor, with a callback that opens the approve devices
 * page and a dispatcher over this page's Dispatcher. Arriving at the page subscribes to the shared
 * SuspendAndResumeService and starts the view model; leaving unsubscribes and stops it. A page
 * that is not shown holds no subscription and its view model is stopped.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Services;
using ThunderboltControlApp.ViewModels;

namespace ThunderboltControlApp.Views
{
    /// <summary>
    /// The manage approved devices page: the always-approved devices, and their removal.
    /// </summary>
    public sealed partial class ManageApprovedDevicesPage : Page
    {
        public ManageApprovedDevicesViewModel ViewModel
        {
            get;
        }

        public ManageApprovedDevicesPage()
        {
            Logger.LogInfo("constructor");
            InitializeComponent();

            ViewModel = new ManageApprovedDevicesViewModel(
                () =>
                {
                    // The navigation is queued on this page's UI thread at Normal priority,
                    // whatever thread the view model calls from. The queued operation is not
                    // awaited.
                    Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                    {
                        NavigationService.Navigate(typeof(ApproveDevicesPage));
                    });
                },
                new UwpUiDispatcher(Dispatcher));
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Singleton<SuspendAndResumeService>.Instance.OnBackgroundEntering += OnBackgroundEntering;
            // The handler is attached before Start runs, so the page counts as shown for the whole
            // start.
            await ViewModel.Start();
        }

        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Singleton<SuspendAndResumeService>.Instance.OnBackgroundEntering -= OnBackgroundEntering;
            // The handler is removed before Stop. This matches the order in OnNavigatedTo and
            // keeps the singleton's event from holding this page.
            await ViewModel.Stop();
        }

        /// <summary>
        /// Subscribed while shown, so the saved state names this page and a relaunch after
        /// termination returns to it.
        /// </summary>
        private void OnBackgroundEntering(object sender, OnBackgroundEnteringEventArgs e)
        {
            Logger.LogInfo("Entering background");
        }
    }
}
