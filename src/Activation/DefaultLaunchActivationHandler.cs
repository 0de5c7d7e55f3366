using System;
using System.Threading.Tasks;

using ThunderboltControlApp.Services;

using Windows.ApplicationModel.Activation;

namespace ThunderboltControlApp.Activation
{
    /// <summary>
    /// On a launch, shows the default page with the launch arguments, unless a page is shown
    /// already.
    /// </summary>
    internal sealed class DefaultLaunchActivationHandler : ActivationHandler<LaunchActivatedEventArgs>
    {
        private readonly Type _navElement;

        public DefaultLaunchActivationHandler(Type navElement)
        {
            _navElement = navElement;
        }

        protected override async Task HandleInternalAsync(LaunchActivatedEventArgs args)
        {
            NavigationService.Navigate(_navElement, args.Arguments);
            await Task.CompletedTask;
        }

        protected override bool CanHandleInternal(LaunchActivatedEventArgs args)
        {
            // None of the other handlers navigated, so the frame is still empty.
            return NavigationService.Frame.Content == null;
        }
    }
}
