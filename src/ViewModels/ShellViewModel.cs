/*
 * Drives the navigation pane. Initialize fills the menu with localized items tagged by PageTags
 * and binds NavigationService to the given frame; it must run before any item is invoked. Invoking
 * an item maps its content to a tag, and _pages maps that tag to a page type. After every
 * navigation, Frame_Navigated maps the page type back to its tag and selects the matching item,
 * which also covers navigation that did not start from the menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ThunderboltControlApp.Helpers;
using ThunderboltControlApp.Services;
using ThunderboltControlApp.Views;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;


namespace ThunderboltControlApp.ViewModels
{
    public sealed class ShellViewModel : Observable
    {
        /// <summary>
        /// Stored in each menu item's Tag to link the item to its page type in _pages.
        /// </summary>
        enum PageTags
        {
            APPROVE,
            ATTACHED,
            MANAGE,
            ABOUT
        }

        private NavigationView _navigationView;
        private NavigationViewItem _selected;
        private ICommand _itemInvokedCommand;


        private ObservableCollection<NavigationViewItemBase> _items = new ObservableCollection<NavigationViewItemBase>();

        public NavigationViewItem Selected { get { return _selected; } set { Set(ref _selected, value); } }

        public ObservableCollection<NavigationViewItemBase> Items { get { return _items; } }

        public ICommand ItemInvokedCommand
        {
            get
            {
                return _itemInvokedCommand ?? (_itemInvokedCommand = new RelayCommand<NavigationViewItemInvokedEventArgs>(OnItemInvoked));
            }
        }

        /// <summary>
        /// Holds one page type per tag. The First lookups in OnItemInvoked and Frame_Navigated
        /// throw if a tag or page type is absent from this list.
        /// </summary>
        private readonly IList<(PageTags, Type)> _pages = new List<(PageTags, Type)>
        {
            (PageTags.APPROVE, typeof(ApproveDevicesPage)),
            (PageTags.ATTACHED, typeof(AttachedDevicesPage)),
            (PageTags.MANAGE, typeof(ManageApprovedDevicesPage)),
            (PageTags.ABOUT, typeof(AboutPage))
        };

        public ShellViewModel()
        {
        }

        public void Initialize(Frame frame, NavigationView navigationView)
        {
            _navigationView = navigationView;
            NavigationService.Frame = frame;
            NavigationService.Navigated += Frame_Navigated;
            Items.Add(new NavigationViewItem() { Content = ResourceExtensions.GetLocalized("SHELL_MAIN"), Tag = PageTags.APPROVE });
            Items.Add(new NavigationViewItem() { Content = ResourceExtensions.GetLocalized("SHELL_TOPOLOGY"), Tag = PageTags.ATTACHED });
            Items.Add(new NavigationViewItem() { Content = ResourceExtensions.GetLocalized("SHELL_ACL"), Tag = PageTags.MANAGE });

            // The invisible separator only adds space before the settings item. It is not a
            // NavigationViewItem, so the OfType filters skip it.
            Items.Add(new NavigationViewItemSeparator() { Opacity = 0 });

            Items.Add(new NavigationViewItem() { Content = ResourceExtensions.GetLocalized("SHELL_SETTINGS"), Tag = PageTags.ABOUT });
        }

        private void OnItemInvoked(NavigationViewItemInvokedEventArgs args)
        {
            // The item is found by comparing its Content text, so labels must be unique, and an
            // unmatched label makes First throw.
            object navItemTag = Items.OfType<NavigationViewItem>().First(i => args.InvokedItem.Equals(i.Content)).Tag;
            // Clears the selection; Frame_Navigated sets it again once navigation completes.
            Selected = null;
            NavigationService.Navigate(_pages.First(p => p.Item1.Equals(navItemTag)).Item2);
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            (PageTags, Type) navigatedItem = _pages.First(p => p.Item2 == e.SourcePageType);
            // Navigating to a page type that is not in _pages makes First throw.
            Selected = Items.OfType<NavigationViewItem>().First(n => n.Tag.Equals(navigatedItem.Item1));            
        }
    }
}
