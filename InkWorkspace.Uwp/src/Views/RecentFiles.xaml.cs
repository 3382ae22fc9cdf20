using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class RecentFiles : Page
    {
        public RecentFiles()
        {
            InitializeComponent();
            InitializePage();

            // The page starts in NormalState, matching the collapsed multi-selection buttons.
            VisualStateManager.GoToState(this, "NormalState", true);
        }

        /// <summary>
        /// Reacts on navigation to this page - the page is largely dependent on the shared view model for this app
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var model = WorkspaceControl.Current.WorkspaceViewModel;

            // The handler is attached on each navigation to the page and detached in
            // OnNavigatedFrom, so a page that stays alive is not updated while away and adds no
            // second subscription.
            model.RecentFiles.CollectionChanged += SetDescriptionVisibility;
        }
        
        /// <summary>
        /// What to do when leaving this page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            var model = WorkspaceControl.Current.WorkspaceViewModel;

            model.RecentFiles.CollectionChanged -= SetDescriptionVisibility;
        }

        /// <summary>
        /// Runs when the Remove button loads, so the pair starts collapsed whatever the XAML
        /// default is.
        /// </summary>
        private void HideMultiSelectionButtons(object sender, RoutedEventArgs e)
        {
            // Remove the buttons at start in Normal state
            MultiSelectionButtons.Visibility = Visibility.Collapsed;
        }

        private void InitializePage()
        {
            // The pro edition gets the template with the context menu; the other template has
            // none, so the menu handlers are reached only in pro.
            if (Consts.Product.IsProVersion)
            {
                RecentFilesButtons.Visibility = Visibility.Visible;

                RecentFilesList.ItemTemplate = Resources["RecentFilesProDataTemplate"] as DataTemplate;
            }
            else
            {
                RecentFilesButtons.Visibility = Visibility.Collapsed;

                RecentFilesList.ItemTemplate = Resources["RecentFilesDataTemplate"] as DataTemplate;
            }

            // Set data dependencies
            SetDescriptionVisibility();
        }

        private void SetDescriptionVisibility(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            var model = WorkspaceControl.Current.WorkspaceViewModel;

            // An empty list forces normal mode, so the multi-selection buttons cannot stay visible
            // with nothing to select.
            if (model.RecentFiles.Count == 0)
            {
                // Show description if the list is empty
                RecentFilesEmptyListDescription.Visibility = Visibility.Visible;

                // Disable the selection mode button
                ChangeSelectionModeButton.IsEnabled = false;

                // Show normal mode buttons
                MultiSelectionButtons.Visibility = Visibility.Collapsed;

                // Make sure it's in the normal mode
                RecentFilesList.SelectionMode = ListViewSelectionMode.None;

                // Enable Opening files with click
                RecentFilesList.IsItemClickEnabled = true;

                // Move back overflow menu with a transition
                VisualStateManager.GoToState(this, "NormalState", true);
            }
            else
            {
                // Hide description if the list is not empty
                RecentFilesEmptyListDescription.Visibility = Visibility.Collapsed;

                // Enable the selection mode button
                ChangeSelectionModeButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Change between multi selection mode and normal mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeSelectionMode(object sender, RoutedEventArgs e)
        {
            if (RecentFilesList.SelectionMode == ListViewSelectionMode.None)
            {
                // Set to multiple selection mode
                RecentFilesList.SelectionMode = ListViewSelectionMode.Multiple;

                // Disable Opening files with click
                RecentFilesList.IsItemClickEnabled = false;

                // Show multi selection buttons
                MultiSelectionButtons.Visibility = Visibility.Visible;

                // Move overflow menu with a transition
                VisualStateManager.GoToState(this, "ExpandedState", true);
            }
            else
            {
                // Set to normal mode
                RecentFilesList.SelectionMode = ListViewSelectionMode.None;

                // Enable Opening files with click
                RecentFilesList.IsItemClickEnabled = true;

                // Show normal mode buttons
                MultiSelectionButtons.Visibility = Visibility.Collapsed;

                // Move back overflow menu with a transition
                VisualStateManager.GoToState(this, "NormalState", true);
            }
        }

        /// <summary>
        /// Select or unselect all files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectOrUnselectAll(object sender, RoutedEventArgs e)
        {
            // When every item is selected, the button clears the selection instead; with an empty
            // list both counts are 0, so it takes the clear branch.
            if (RecentFilesList.SelectedItems.Count != RecentFilesList.Items.Count)
            {
                // Select all
                RecentFilesList.SelectAll();
            }
            else
            {
                // Unselect all
                RecentFilesList.SelectedIndex = -1;
            }
        }

        private void RemoveSelectedRecentFiles(object sender, RoutedEventArgs e)
        {
            // The selection is copied to a list before removal, because removing items from the
            // bound collection changes SelectedItems while it would still be read.
            var fileInfos = RecentFilesList.SelectedItems.Cast<RecentFileInfo>().ToList();

            // The view model and the workspace control both receive the same list, so the bound
            // collection and the control's own record stay in step.
            WorkspaceControl.Current.WorkspaceViewModel.RemoveRecentFiles(fileInfos);

            WorkspaceControl.Current.RemoveRecentFiles(fileInfos);
        }

        private async void OpenRecentItem(object sender, ItemClickEventArgs e)
        {
            // Close the panel if it's open
            WorkspaceControl.Current.Hide();

            // A click is only raised while IsItemClickEnabled is true, which ChangeSelectionMode
            // turns off in multi-selection mode. The URI launcher opens no local file: URI, so the
            // file is reached by its path; a file that is gone opens nothing.
            try
            {
                await Launcher.LaunchFileAsync(await StorageFile.GetFileFromPathAsync((e.ClickedItem as RecentFileInfo).Path));
            }
            catch { }
        }

        /// <summary>
        /// Open file with 'Open with' window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OpenWith(object sender, RoutedEventArgs e)
        {
            // The menu item inherits the list item's DataContext, which is the RecentFileInfo it
            // was opened on.
            var fileInfo = (sender as MenuFlyoutItem).DataContext as RecentFileInfo;

            WorkspaceControl.Current.Hide();

            // Wait a bit for the panel to hide - in case the user has opened a notebook, shwoing the file sharing window
            // right after closing the panel leads to a chrash
            await Task.Delay(100);

            WorkspaceControl.Current.OpenWith(fileInfo.Path);
        }

        private async void OpenFileLocation(object sender, RoutedEventArgs e)
        {
            var fileInfo = (sender as MenuFlyoutItem).DataContext as RecentFileInfo;

            var storageFolder = await GetContainingFolder(fileInfo.Path);

            // A null folder means the directory could not be reached, and then nothing is
            // launched.
            if (storageFolder != null)
            {
                var storageFile = await GetFileFromFolder(storageFolder, fileInfo.Path);

                var options = new FolderLauncherOptions();

                // If the file itself is gone, the folder still opens, just with nothing
                // preselected.
                if (storageFile != null)
                {
                    options.ItemsToSelect.Add(storageFile);
                }

                await Launcher.LaunchFolderAsync(storageFolder, options);
            }
        }

        /// <summary>
        /// Retrieve the folder the file lies in
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private async Task<StorageFolder> GetContainingFolder(string path)
        {
            try
            {
                // Any failure, such as a missing folder or denied access, yields null instead of
                // throwing to the caller.
                return await StorageFolder.GetFolderFromPathAsync(System.IO.Path.GetDirectoryName(path));
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Retrieve the file from a folder
        /// </summary>
        /// <param name="storageFolder"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private async Task<StorageFile> GetFileFromFolder(StorageFolder storageFolder, string path)
        {
            try
            {
                return await storageFolder.GetFileAsync(System.IO.Path.GetFileName(path));
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Share a file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShareFile(object sender, RoutedEventArgs e)
        {
            var fileInfo = (sender as MenuFlyoutItem).DataContext as RecentFileInfo;

            WorkspaceControl.Current.Hide();

            WorkspaceControl.Current.ShareFile(fileInfo.Path);
        }

        /// <summary>
        /// Remove an item from the recent file list, but keep it on the drive
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveFromList(object sender, RoutedEventArgs e)
        {
            var fileInfo = (sender as MenuFlyoutItem).DataContext as RecentFileInfo;

            var fileInfos = new List<RecentFileInfo> { fileInfo };

            WorkspaceControl.Current.WorkspaceViewModel.RemoveRecentFiles(fileInfos);

            WorkspaceControl.Current.RemoveRecentFiles(fileInfos);
        }
        
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RemoveSelectedRecentFilesButton.IsEnabled = RecentFilesList.SelectedItems.Count > 0;
        }
    }
}
