/*
 * Shows the workspace's application lists and switches the page between an all-apps view and a
 * pinned-apps view, with the current view tracked in one boolean field. Each list action is passed
 * on to the shared WorkspaceControl.Current and its view model. The loading panel and the add and
 * filter buttons follow the view model's AllApplications count. That state is set once in the
 * constructor and again on every change to the all-apps list's items, because OnNavigatedTo
 * subscribes SetLoadingVisibility to that list's VectorChanged event.
 */
using System;
using System.Threading.Tasks;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using Windows.ApplicationModel.Resources;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Apps : Page
    {
        /// <summary>
        /// Starts true, so the first ChangeView call switches to the pinned view.
        /// </summary>
        private bool _isAllAppsViewVisible = true;

        public Apps()
        {
            InitializeComponent();
            // Called before any list change has happened, so the page opens with the loading panel
            // visible and both buttons disabled unless applications are already present.
            SetLoadingVisibility();

            var loader = ResourceLoader.GetForCurrentView();
            // The empty-pinned-list description is picked once here from the pro flag and is not
            // updated later.
            this.EmptyPinnedApplicationsListDescription.Text = Product.IsProVersion ? loader.GetString("Apps_NothingHereProDescription") : loader.GetString("Apps_NothingHereDescription");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // To avoid flicker we show Loading panel only after AllApplication list is ready.
            this.AllApplicationsList.Items.VectorChanged += this.SetLoadingVisibility;
        }

        /// <summary>
        /// The optional parameters let this method be called directly and also serve as the
        /// VectorChanged handler; it ignores the event arguments and reads only the view model's
        /// count.
        /// </summary>
        private void SetLoadingVisibility(
            IObservableVector<object> sender = null,
            IVectorChangedEventArgs @event = null)
        {
            // Loading panel is hided when any application was added.
            if (WorkspaceControl.Current.WorkspaceViewModel.AllApplications.Count > 0)
            {
                this.LoadingPanel.Visibility = Visibility.Collapsed;
                this.AddClassicApplicationButton.IsEnabled = true;
                this.FilterApplicationsButton.IsEnabled = true;
            }
            else
            {
                this.LoadingPanel.Visibility = Visibility.Visible;
                this.AddClassicApplicationButton.IsEnabled = false;
                this.FilterApplicationsButton.IsEnabled = false;
            }
        }

        private void AddClassicApplication(object sender, RoutedEventArgs e)
            => PickersHelper.AddClassicApplication();

        private void StartApplication(object sender, ItemClickEventArgs e)
        {
            var item = e.ClickedItem as ApplicationInfo;

            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.StartApplication(item);
        }

        private void RemoveApp(object sender, RoutedEventArgs e)
        {
            // Each button's DataContext is the ApplicationInfo of the list item it belongs to.
            var item = (sender as Button)?.DataContext as ApplicationInfo;
            WorkspaceControl.Current.WorkspaceViewModel.RemoveClassicApplication(item!);
        }

        private void PinOrUnpinApp(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button)?.DataContext as ApplicationInfo;

            // The item's current IsPinned state picks the action, so the same button pins and
            // unpins.
            if (!item!.IsPinned)
            {
                WorkspaceControl.Current.WorkspaceViewModel.PinApplication(item, true);
            }
            else
            {
                WorkspaceControl.Current.WorkspaceViewModel.UnpinApplication(item);

                // Only unpinning can empty the list, so only this branch shows the hint, and only in
                // the pinned view it belongs to.
                if (WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.Count == 0 && !this._isAllAppsViewVisible)
                {
                    this.EmptyPinnedApplicationsListPanel.Visibility = Visibility.Visible;
                }
            }
        }
        
        private void ChangeView(object sender, RoutedEventArgs e)
        {
            // The flag is flipped before the branch, so the branch sees the new view: true becomes
            // false and the pinned view is shown.
            this._isAllAppsViewVisible = !this._isAllAppsViewVisible;

            if (this._isAllAppsViewVisible)
            {
                // Show All Apps list.
                this.AllAppsTitle.Visibility = Visibility.Visible;
                this.PinnedAppsTitle.Visibility = Visibility.Collapsed;
                // The empty hint is hidden here because it applies only to the pinned view.
                this.EmptyPinnedApplicationsListPanel.Visibility = Visibility.Collapsed;
                this.AddClassicApplicationButton.Visibility = Visibility.Visible;

                this.ShowAllApplicationsAnimation.Begin();
                // Scrolls the list back to the top at offset 0 with animation turned off; the
                // null-conditional call skips this when no ScrollViewer is found.
                this.AllApplicationsList.GetScrollViewer()?.ChangeView(null, 0, null, true);
            }
            else
            {
                this.AllAppsTitle.Visibility = Visibility.Collapsed;
                this.PinnedAppsTitle.Visibility = Visibility.Visible;

                // Show and hide empty pinned applications hint.
                if (WorkspaceControl.Current.WorkspaceViewModel.PinnedApplications.Count == 0)
                {
                    this.EmptyPinnedApplicationsListPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.EmptyPinnedApplicationsListPanel.Visibility = Visibility.Collapsed;
                }

                this.AddClassicApplicationButton.Visibility = Visibility.Collapsed;
                this.ShowPinnedApplicationsAnimation.Begin();
                this.PinnedApplicationsList.GetScrollViewer()?.ChangeView(null, 0, null, true);
            }
        }

        // Hides PinnedApplicationsGrid (the holder of PinnedApplicationList).
        private async void HidePinnedApplicationsList(object sender, RoutedEventArgs e)
        {
            // Fix Missed Apps list bug (workspace don't render it without delay).
            await Task.Delay(100);
            // The grid is both collapsed and set fully transparent after the short delay.
            this.PinnedApplicationsGrid.Visibility = Visibility.Collapsed;
            this.PinnedApplicationsGrid.Opacity = 0;
        }
    }
}
