using System;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Models;
using ThunderboltControlApp.Services;
using ThunderboltControlApp.Views;

using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;

namespace ThunderboltControlApp
{
    /// <summary>
    /// The app's start: activation goes through ActivationService, with the approve page as the
    /// default page inside the shell.
    /// </summary>
    sealed partial class App : Application
    {
        private readonly Lazy<ActivationService> _activationService;

        private ActivationService ActivationService => _activationService.Value;

        public App()
        {
            Logger.LogInfo("constructor");
            InitializeComponent();

            EnteredBackground += App_EnteredBackground;
            Suspending += App_Suspending;
            Resuming += App_Resuming;

            // Deferred so the shell is made only when the first activation needs it.
            _activationService = new Lazy<ActivationService>(CreateActivationService);
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            await ActivationService.ActivateAsync(args);
        }

        protected override async void OnActivated(IActivatedEventArgs args)
        {
            // A toast activation means devices wait for approval: drivers added from now on ask
            // for it once before their first wait.
            if (args is ToastNotificationActivatedEventArgs)
            {
                DriverList.SystemActivated = true;
            }
            await ActivationService.ActivateAsync(args);
        }

        private ActivationService CreateActivationService()
        {
            return new ActivationService(this, typeof(ApproveDevicesPage), new Lazy<UIElement>(() => new ShellPage()));
        }

        private async void App_EnteredBackground(object sender, EnteredBackgroundEventArgs e)
        {
            var deferral = e.GetDeferral();
            await Singleton<SuspendAndResumeService>.Instance.SaveStateAsync();
            deferral.Complete();
        }

        /// <summary>
        /// The devices are closed while suspended and opened again on resume.
        /// </summary>
        private void App_Suspending(object sender, SuspendingEventArgs e)
        {
            Logger.LogInfo("Suspending");
            DriverList.Current.Clear();
        }

        private void App_Resuming(object sender, object e)
        {
            Logger.LogInfo("Resuming");
            DriverList.Current.Populate();
        }
    }
}
