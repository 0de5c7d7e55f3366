using System;
using System.Threading.Tasks;
using ThunderboltControlApp.Activation;
using ThunderboltControlApp.Helpers;
namespace ThunderboltControlApp.Services
{
    /// <summary>
    /// Runs on a launch only when the previous run was terminated, and then restores the page that
    /// was saved at suspend.
    /// </summary>
    internal sealed class SuspendAndResumeService : ActivationHandler<Windows.ApplicationModel.Activation.LaunchActivatedEventArgs>
    {
        private const string StateFileKey = "SuspendAndResumeState";

        public event EventHandler<OnBackgroundEnteringEventArgs> OnBackgroundEntering;

        /// <summary>
        /// Save the suspend state of the page that subscribed to background entering.
        /// </summary>
        public async Task SaveStateAsync()
        {

            var suspendState = new SuspensionState()
            {
                SuspensionDate = DateTime.Now,
            };

            // Delegate.Target on a multicast event gives the target of the last subscriber, so
            // only that page's type is recorded; with no subscriber the target type stays null.
            var target = OnBackgroundEntering?.Target.GetType();

            var eventArgs = new OnBackgroundEnteringEventArgs(suspendState, target);

            // Subscribers must run before the save so that the state they put into eventArgs is
            // written; reordering would save an empty state.
            OnBackgroundEntering?.Invoke(this, eventArgs);

            await Windows.Storage.ApplicationData.Current.LocalFolder.SaveAsync(StateFileKey, eventArgs);
        }

        /// <summary>
        /// handle the rehydration of the UI and the app when the user comes back after
        /// the app was terminated while suspended
        /// </summary>
        protected sealed override async Task HandleInternalAsync(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args)
        {
            await RestoreStateAsync();
        }

        /// <summary>
        /// A normal launch, or a resume without termination, is left to other handlers because the
        /// page is still in memory or nothing was saved.
        /// </summary>
        protected sealed override bool CanHandleInternal(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args)
        {
            // Check if previous execution state is Terminated and if so return true
            return args.PreviousExecutionState == Windows.ApplicationModel.Activation.ApplicationExecutionState.Terminated;
        }

        /// <summary>
        /// Restore the saved suspend state and navigate back to the saved page.
        /// </summary>
        private async Task RestoreStateAsync()
        {
            // Nothing is restored when no state file exists or it holds no target type.
            var windowsSuspendState = await Windows.Storage.ApplicationData.Current.LocalFolder.ReadAsync<OnBackgroundEnteringEventArgs>(StateFileKey);

            if (windowsSuspendState?.Target != null)
            {
                // Only Page types are navigated to, so a saved non-page target is ignored rather
                // than passed to navigation.
                if (typeof(Windows.UI.Xaml.Controls.Page).IsAssignableFrom(windowsSuspendState.Target))
                {
                    NavigationService.Navigate(windowsSuspendState.Target, windowsSuspendState.SuspensionState);
                }
            }
        }
    }

    public sealed class SuspensionState
    {
        public object Data { get; set; }

        public DateTime SuspensionDate { get; set; }
    }
}
