/*
 * Shows the About screen. The page gives AboutViewModel a callback that navigates to
 * ApproveDevicesPage on the UI dispatcher, starts the view model when shown and stops it when
 * left. While shown, it handles the suspend/resume service's background-entering event. A
 * hyperlink opens a localized HTML help file from the installed package.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Services;
using ThunderboltControlApp.ViewModels;

namespace ThunderboltControlApp.Views
{
    /// <summary>
    /// The About page
    /// </summary>
    public sealed partial class AboutPage : Page
    {
        public AboutViewModel ViewModel
        {
            get;
        }

        public AboutPage()
        {
            Logger.LogInfo("constructor");
            InitializeComponent();

            // The navigation callback goes through Dispatcher.RunAsync, so the view model may
            // invoke it from any thread. RunAsync is not awaited, so the callback returns before
            // navigation happens.
            ViewModel = new AboutViewModel(
                () =>
                {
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
            // This subscription is removed in OnNavigatedFrom, so the singleton holds no handler
            // for a page that is no longer shown.
            Singleton<SuspendAndResumeService>.Instance.OnBackgroundEntering += OnBackgroundEntering;
            await ViewModel.Start();
        }

        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Singleton<SuspendAndResumeService>.Instance.OnBackgroundEntering -= OnBackgroundEntering;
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

        /// <summary>
        /// HyperlinkButtonClick
        /// </summary>
        private async void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The file name comes from the KDP_HELP_HTML resource, so each language can point to
            // its own help file under Assets.
            string file = "Assets\\" + "KDP_HELP_HTML".GetLocalized() + ".html";
            // A missing file or a launch error is caught and logged here, because this async void
            // handler has no caller to receive the exception.
            try
            {
                Windows.Storage.StorageFile storageFile = await Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync(file);
                if (storageFile != null)
                {
                    bool success = await Windows.System.Launcher.LaunchFileAsync(storageFile);
                    if(success)
                        Logger.LogInfo($"{file} launched!");
                    else
                        Logger.LogErr($"{file} failed to launch!");
                }
                else
                    Logger.LogErr($"Didn't find the file - {file}!");
            }
            catch(Exception ex)
            {
                Logger.LogErr($"Got exception while opening file - {file}");
                Logger.LogErr($"Exception - {ex.Message}");
            }
        }
    }
}
