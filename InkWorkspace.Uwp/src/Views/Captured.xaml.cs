/*
 * A page that lists the captured files held in the shared workspace view model and lets the user
 * open, share, locate or remove them. Two modes alternate. In the normal mode a tap opens a file.
 * In the multiple-selection mode, shown with ExpandedState, taps select items for bulk removal.
 * The empty-list check runs once in the constructor and again on every change to the collection
 * while the page is navigated to. Each removal goes to both the view model and the workspace
 * control.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Captured : Page
    {
        public Captured()
        {
            // InitializeComponent must come first because it creates the named elements that the
            // next two calls touch.
            InitializeComponent();
            SetDescriptionVisibility();
            VisualStateManager.GoToState(this, nameof(NormalState), true);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // This pairs with the removal in OnNavigatedFrom, so the page reacts to collection
            // changes only while it is shown and holds one subscription per visit.
            WorkspaceControl.Current.WorkspaceViewModel.CapturedFiles.CollectionChanged += SetDescriptionVisibility;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            WorkspaceControl.Current.WorkspaceViewModel.CapturedFiles.CollectionChanged -= SetDescriptionVisibility;
        }

        /// <summary>
        /// Only the buttons are collapsed; the list's selection mode and item clicking stay as they
        /// were.
        /// </summary>
        private void HideMultiSelectionButtons(object sender, RoutedEventArgs e)
        {
            MultiSelectionButtons.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The defaults let the constructor call this directly as well as serve as the
        /// CollectionChanged handler. An empty list also leaves multi-selection: its buttons
        /// collapse, the selection mode goes back to None and a tap opens a file again.
        /// </summary>
        private void SetDescriptionVisibility(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (WorkspaceControl.Current.WorkspaceViewModel.CapturedFiles.Count == 0)
            {
                CapturedEmptyListDescription.Visibility = Visibility.Visible;
                ChangeSelectionModeButton.IsEnabled = false;
                MultiSelectionButtons.Visibility = Visibility.Collapsed;
                CapturedFilesList.SelectionMode = ListViewSelectionMode.None;
                CapturedFilesList.IsItemClickEnabled = true;
                VisualStateManager.GoToState(this, nameof(NormalState), true);
            }
            else
            {
                CapturedEmptyListDescription.Visibility = Visibility.Collapsed;
                ChangeSelectionModeButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The two branches mirror each other. Turning off IsItemClickEnabled in Multiple mode
        /// makes a tap select an item instead of opening it. Leaving the mode restores tap-to-open
        /// and collapses the bulk buttons.
        /// </summary>
        private void ChangeSelectionMode(object sender, RoutedEventArgs e)
        {
            if (CapturedFilesList.SelectionMode == ListViewSelectionMode.None)
            {
                CapturedFilesList.SelectionMode = ListViewSelectionMode.Multiple;
                CapturedFilesList.IsItemClickEnabled = false;
                MultiSelectionButtons.Visibility = Visibility.Visible;
                VisualStateManager.GoToState(this, nameof(ExpandedState), true);
                return;
            }
            CapturedFilesList.SelectionMode = ListViewSelectionMode.None;
            CapturedFilesList.IsItemClickEnabled = true;
            MultiSelectionButtons.Visibility = Visibility.Collapsed;
            VisualStateManager.GoToState(this, nameof(NormalState), true);
        }

        private void SelectOrUnselectAll(object sender, RoutedEventArgs e)
        {
            // This toggles between selecting all and clearing. With 5 items and 2 selected, the
            // counts differ, so all are selected. With 5 of 5 selected, the index is set to -1,
            // which clears the selection. An empty list gives 0 == 0 and takes the clearing
            // branch.
            if (CapturedFilesList.SelectedItems.Count != CapturedFilesList.Items.Count)
            {
                CapturedFilesList.SelectAll();
            }
            else
            {
                CapturedFilesList.SelectedIndex = -1;
            }
        }

        private void RemoveSelectedCaptured(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot, so both removal calls receive the same items even if the
            // selection changes once files leave the list.
            var removedFiles = CapturedFilesList.SelectedItems.Cast<CapturedFileInfo>().ToList();
            WorkspaceControl.Current.WorkspaceViewModel.RemoveCapturedFiles(removedFiles);
            WorkspaceControl.Current.RemoveCapturedFiles(removedFiles);
        }

        private async void OpenCapturedFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder is a named subfolder of the user's Videos folder. It is created if
                // missing and opened if present, and any failure along the way is ignored.
                var savedFolder = await StorageFolder.GetFolderFromPathAsync(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                var targetFolder = await savedFolder.CreateFolderAsync("Ink Workspace Pro", CreationCollisionOption.OpenIfExists);
                await Launcher.LaunchFolderAsync(targetFolder);
            }
            catch { }
        }

        private async void OpenCapturedFile(object sender, ItemClickEventArgs e)
        {
            // The workspace is hidden before the launch is tried, so it hides even when the file
            // cannot be opened.
            WorkspaceControl.Current.Hide();
            // The URI launcher opens no local file: URI, so the file is reached by its path; a
            // file that is gone opens nothing.
            try
            {
                await Launcher.LaunchFileAsync(await StorageFile.GetFileFromPathAsync((e.ClickedItem as CapturedFileInfo).Path));
            }
            catch { }
        }

        private async void OpenWith(object sender, RoutedEventArgs e)
        {
            // The flyout item's DataContext is the CapturedFileInfo of the row it was opened from.
            var currentFile = (sender as MenuFlyoutItem).DataContext as CapturedFileInfo;
            WorkspaceControl.Current.Hide();
            await Task.Delay(100);
            // OpenWith is given the stored path, not a StorageFile.
            WorkspaceControl.Current.OpenWith(currentFile.Path);
        }

        private async void OpenFileLocation(object sender, RoutedEventArgs e)
        {
            // If the folder can't be reached, nothing opens. If only the file is gone, the folder
            // still opens with nothing selected.
            var currentFile = (sender as MenuFlyoutItem).DataContext as CapturedFileInfo;
            var parentFolder = await GetContainingFolder(currentFile.Path);
            if (parentFolder != null)
            {
                var file = await GetFileFromFolder(parentFolder, currentFile.Path);
                var options = new FolderLauncherOptions();
                if(file != null)
                {
                    options.ItemsToSelect.Add(file);
                }

                await Launcher.LaunchFolderAsync(parentFolder, options);
            }
        }

        /// <summary>
        /// Any exception returns null, for example a path with no directory part or one the app
        /// can't access.
        /// </summary>
        private async Task<StorageFolder> GetContainingFolder(string path)
        {
            try
            {
                return await StorageFolder.GetFolderFromPathAsync(System.IO.Path.GetDirectoryName(path));
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// The file is looked up by name alone inside the given folder, and any failure returns
        /// null.
        /// </summary>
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

        private void ShareFile(object sender, RoutedEventArgs e)
        {
            // Unlike OpenWith, sharing follows the hide with no pause.
            var currentFile = (sender as MenuFlyoutItem).DataContext as CapturedFileInfo;
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.ShareFile(currentFile.Path);
        }

        private void RemoveFile(object sender, RoutedEventArgs e)
        {
            var currentFile = (sender as MenuFlyoutItem).DataContext as CapturedFileInfo;
            // The single file is wrapped in a list so it goes through the same two removal calls
            // as a multi-selection.
            var removedFiles = new List<CapturedFileInfo>() { currentFile };
            WorkspaceControl.Current.WorkspaceViewModel.RemoveCapturedFiles(removedFiles);
            WorkspaceControl.Current.RemoveCapturedFiles(removedFiles);
        }

        private void OnSelectionChanged(object sender, Windows.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            // The bulk-remove button is enabled only while at least one item is selected.
            RemoveSelectedCapturedButton.IsEnabled = CapturedFilesList.SelectedItems.Count > 0;
        }
    }
}
