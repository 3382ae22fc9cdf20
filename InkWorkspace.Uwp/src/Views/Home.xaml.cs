/*
 * Drives the workspace's home page: a grid of pinned-application tiles, each with a context menu,
 * and a panel of capture and system-action buttons. On navigation to the page it subscribes to the
 * pinned-application collection, then picks the tile template, greeting text, grid height and
 * which buttons are available; on navigation away it unsubscribes and hides the last context menu.
 * The launch, capture and system-action handlers hide the workspace control first and then pass
 * the request to it rather than acting themselves. Outside code can reach the page through the
 * static Current and push capture state through SetCapturingState.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Graphics.Capture;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Home : Page
    {
        /// <summary>
        /// Holds the most recently constructed page; it is set in the constructor and never cleared
        /// here.
        /// </summary>
        public static Home Current;
        /// <summary>
        /// Last context menu passed to a show call, kept so OnNavigatedFrom can hide it; it is
        /// stored even when the show call threw.
        /// </summary>
        private FlyoutBase _flyout;

        public Home()
        {
            InitializeComponent();
            Current = this;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Paired with the removal in OnNavigatedFrom, so returning to the page does not add a
            // second handler for the same collection.
            WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.CollectionChanged += PinnedApplicationsChanged;
            SetStyles();
            SetUserFirstName();
            SetFeaturedSectionVisibility();
            CheckCapturingAvailability();
            CheckHomeButtonsAvailability();
            // Brings the capture buttons in line with a state that may have changed while the page
            // was not shown.
            SetCapturingState(WorkspaceControl.Current.CapturingState);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.CollectionChanged -= PinnedApplicationsChanged;

            if (_flyout != null)
                _flyout.Hide();
        }

        private void SetStyles()
        {
            // Chooses between two tile templates from the page resources by the Windows11Style
            // setting.
            if ((bool)SettingsHelper.GetValue("Windows11Style"))
                PinnedAppsGridView.ItemTemplate = Resources["PinnedAppsGridViewItemWin11Style"] as DataTemplate;
            else
                PinnedAppsGridView.ItemTemplate = Resources["PinnedAppsGridViewItemWin10Style"] as DataTemplate;
        }

        /// <summary>
        /// Any change to the collection, whether add, remove or move, recomputes the section with
        /// the delayed path.
        /// </summary>
        private void PinnedApplicationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetFeaturedSectionVisibility(true);
        }

        private async void SetFeaturedSectionVisibility(bool delayHeightSetting = false)
        {
            // FindName forces any of these named elements that are deferred in the markup to be
            // created, so the fields used below are set.
            FindName("HomeTitle");
            FindName("PinnedAppsGridView");
            FindName("ActionsPanel");

            // Only the collection-change path waits; the count is read after the wait, so it
            // reflects changes made during those 250 ms.
            if (delayHeightSetting)
                await Task.Delay(250);

            var appsCount = WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.Count;

            if (appsCount == 0)
            {
                HomeTitle.Visibility = Visibility.Collapsed;
                PinnedAppsGridView.Visibility = Visibility.Collapsed;
                ActionsPanel.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                HomeTitle.Visibility = Visibility.Visible;
                PinnedAppsGridView.Visibility = Visibility.Visible;
                // The negative top margin pulls the actions panel up 70 pixels under the grid
                // while tiles are shown.
                ActionsPanel.Margin = new Thickness(0, -70, 0, 0);

                // Rows are the ceiling of appsCount / 3, three tiles per row: 7 apps give 7 / 3 =
                // 2 with remainder 1, so 3 rows and a height of 3 * TileSizeWithMargin + 80; 6
                // apps give exactly 2 rows.
                var lineCount = appsCount / 3;
                if (appsCount % 3 > 0)
                    lineCount++;

                PinnedAppsGridView.Height = lineCount * Consts.Workspace.TileSizeWithMargin + 80;
            }
        }

        /// <summary>
        /// The setting and name are read before dispatching, and the text is then set on this
        /// page's dispatcher.
        /// </summary>
        private async void SetUserFirstName()
        {
            var resourceLoader = ResourceLoader.GetForCurrentView();
            var setting = (bool)SettingsHelper.GetValue("UserFirstNameOnGreets");
            var firstName = (Application.Current as App).CommonViewModel.UserFirstName;

            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // The personal greeting needs both the setting on and a non-empty name; otherwise
                // the generic featured title is used.
                if (!string.IsNullOrEmpty(firstName) && setting)
                    HomeTitle.Text = resourceLoader.GetString("Home_Hi") + " " + firstName;
                else
                    HomeTitle.Text = resourceLoader.GetString("Home_Featured");
            });
        }

        /// <summary>
        /// Replaces the grid's container transitions with a fresh add/delete and reorder set on
        /// each call; every context-menu path calls it.
        /// </summary>
        private void SetTransitionForPinnedApps()
        {
            var collection = new TransitionCollection();
            collection.Add(new AddDeleteThemeTransition());
            collection.Add(new ReorderThemeTransition());
            PinnedAppsGridView.ItemContainerTransitions = collection;
        }

        private void StartPinnedApplication(object sender, ItemClickEventArgs e)
        {
            var applicationInfo = e.ClickedItem as ApplicationInfo;

            // The workspace is hidden before the clicked application is started.
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.StartApplication(applicationInfo);
        }

        private void ShowContextMenu(object sender, HoldingRoutedEventArgs e)
        {
            // Holding reports several states per gesture; only Started opens the menu, so the
            // completed or canceled report does not open it again.
            if (e.HoldingState == HoldingState.Started)
                TryShowContextMenu(e.OriginalSource as UIElement, e.GetPosition(null));

            SetTransitionForPinnedApps();
        }

        private void ShowContextMenu(object sender, RightTappedRoutedEventArgs e)
        {
            TryShowContextMenu(e.OriginalSource as UIElement, e.GetPosition(null));
            SetTransitionForPinnedApps();
        }

        private void TryShowContextMenu(UIElement source, Point position)
        {
            // The element under the pointer is a part of the tile; the menu is attached to the
            // tile itself, so it is taken from the nearest element up the tree that carries one.
            while (source != null && source.GetValue(FlyoutBase.AttachedFlyoutProperty) == null)
                source = VisualTreeHelper.GetParent(source) as UIElement;
            var flyout = (FlyoutBase)source?.GetValue(FlyoutBase.AttachedFlyoutProperty);
            // Nothing happens when no ancestor carries a menu or the menu is already open, which
            // keeps a second trigger from the same gesture from reopening it.
            if (flyout == null || flyout.IsOpen)
                return;

            // The code expects a MenuFlyout whose first item is the move-to-top entry; that item's
            // DataContext gives the tile's application.
            var moveToTopButton = (flyout as MenuFlyout).Items.First() as MenuFlyoutItem;
            var applicationInfo = moveToTopButton.DataContext as ApplicationInfo;
            // Each item takes the page's FlowDirection so the menu follows a right-to-left layout.
            foreach (var item in (flyout as MenuFlyout).Items)
                (item as MenuFlyoutItem).FlowDirection = FlowDirection;

            // Moving to the top is hidden for the application already at index 0.
            if (WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.IndexOf(applicationInfo) == 0)
                moveToTopButton.Visibility = Visibility.Collapsed;
            else
                moveToTopButton.Visibility = Visibility.Visible;

            SetFlyoutTheme(flyout);

            try
            {
                // On Windows 11 the menu is shown on the workspace control at the pointer
                // position; otherwise it opens as the tile's attached flyout. Exceptions from
                // either call are swallowed.
                if (OsVersionHelper.IsWindows11())
                {
                    FlyoutShowOptions showOptions = new FlyoutShowOptions()
                    {
                        ShowMode = FlyoutShowMode.Standard,
                        Placement = FlyoutPlacementMode.Auto,
                        Position = position
                    };
                    flyout.ShowAt(WorkspaceControl.Current, showOptions);
                }
                else
                {
                    FlyoutBase.ShowAttachedFlyout(source as FrameworkElement);
                }
            }
            catch { }

            _flyout = flyout;

            SetTransitionForPinnedApps();
        }

        /// <summary>
        /// Gives the menu presenter the workspace's requested theme and automatic placement; a new
        /// style replaces the old one on each opening.
        /// </summary>
        private void SetFlyoutTheme(FlyoutBase flyout)
        {
            var theme = Workspace.Current.RequestedTheme;
            var style = new Style
            {
                TargetType = typeof(MenuFlyoutPresenter)
            };
            style.Setters.Add(new Setter(FrameworkElement.RequestedThemeProperty, theme));
            style.Setters.Add(new Setter(FlyoutBase.PlacementProperty, FlyoutPlacementMode.Auto));
            (flyout as MenuFlyout).MenuFlyoutPresenterStyle = style;
        }

        private void MovePinnedAppToTop(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the tile's application; the view model does the
            // reordering, and any resulting collection change reaches PinnedApplicationsChanged
            // while the page is shown.
            var applicationInfo = (sender as MenuFlyoutItem).DataContext as ApplicationInfo;
            WorkspaceControl.Current.WorkspaceViewModel.MovePinnedApplicationToTop(applicationInfo);
        }

        private void UnpinApplication(object sender, RoutedEventArgs e)
        {
            // Same lookup as above; removal is left to the view model.
            var applicationInfo = (sender as MenuFlyoutItem).DataContext as ApplicationInfo;
            WorkspaceControl.Current.WorkspaceViewModel.UnpinApplication(applicationInfo);
        }

        private void StartCapturing(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            // Only requests the Initializing state; the capture itself is handled by the workspace
            // control.
            WorkspaceControl.Current.SetCapturingState(CapturingState.Initializing);
        }

        private void StopCapturing(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.SetCapturingState(CapturingState.Stoping);
        }

        /// <summary>
        /// This and the handlers below differ only in the HomeAction passed; the page performs none
        /// of these actions itself.
        /// </summary>
        private void TakeScreenshot(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.TakeScreenshot);
        }

        private void OpenEmojiPicker(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.EmojiPicker);
        }

        private void OpenClipboard(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Clipboard);
        }

        private void OpenMagnifier(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Magnifier);
        }

        private void OpenNarrator(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Narrator);
        }

        private void OpenMathInputPanel(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.MathInputPanel);
        }

        private void OpenGameBar(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.GameBar);
        }

        private void OpenRunDialog(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Run);
        }

        private void LockDevice(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Lock);
        }

        private void ShutdownDevice(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.RequestHomeAction(HomeAction.Shutdown);
        }

        /// <summary>
        /// An exception leaves the button's enabled state as it was.
        /// </summary>
        private void CheckCapturingAvailability()
        {
            try
            {
                StartCapturingButton.IsEnabled = GraphicsCaptureSession.IsSupported();
            }
            catch { }
        }

        private void CheckHomeButtonsAvailability()
        {
            try
            {
                // The Contains check guards removal of the math input button on Windows 11; the
                // Narrator and Run buttons are removed without a check unless the product is the
                // pro version. Any exception is swallowed.
                if (OsVersionHelper.IsWindows11() && ActionsGrid.Children.Contains(MathInputPanelButton))
                    ActionsGrid.Children.Remove(MathInputPanelButton);

                if (!Product.IsProVersion)
                {
                    ActionsGrid.Children.Remove(NarratorButton);
                    ActionsGrid.Children.Remove(RunButton);
                }
            }
            catch { }
        }

        /// <summary>
        /// Values other than the four handled leave both buttons unchanged. After Initializing or
        /// Stoping the start button stays disabled until None, which re-enables it only if capture
        /// is supported.
        /// </summary>
        public void SetCapturingState(CapturingState capturingState)
        {
            switch (capturingState)
            {
                case CapturingState.None:
                    StartCapturingButton.Visibility = Visibility.Visible;
                    StopCapturingButton.Visibility = Visibility.Collapsed;
                    CheckCapturingAvailability();
                    break;
                case CapturingState.Initializing:
                case CapturingState.Stoping:
                    StartCapturingButton.Visibility = Visibility.Visible;
                    StopCapturingButton.Visibility = Visibility.Collapsed;
                    StartCapturingButton.IsEnabled = false;
                    break;
                case CapturingState.Capturing:
                    StartCapturingButton.Visibility = Visibility.Collapsed;
                    StopCapturingButton.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void ShowScrollBar(object sender, PointerRoutedEventArgs e)
        {
            // Shows the vertical scroll bar on pointer input; it is never set back here.
            LayoutScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
