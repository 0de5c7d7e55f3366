using Windows.UI.Xaml.Controls;

using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.ViewModels;

namespace ThunderboltControlApp.Views
{
    /// <summary>
    /// The menu and the frame that shows the pages.
    /// </summary>
    public sealed partial class ShellPage : Page
    {
        public ShellViewModel ViewModel { get; } = new ShellViewModel();

        public ShellPage()
        {
            Logger.LogInfo("constructor");
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.Initialize(shellFrame, navigationView);
        }
    }
}
