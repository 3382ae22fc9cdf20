/*
 * Shows the pinned files and folders held in
 * WorkspaceControl.Current.WorkspaceViewModel.PinnedItems and lets the user open, share or remove
 * them. The list has two modes: click-to-open, and multiple selection with a bar of bulk buttons.
 * While the page is navigated to, it listens to changes in the pinned collection so the empty-list
 * placeholder and the mode toggle stay in step with the item count. Single and bulk removal both
 * go through RemovePinnedItems on the view model. Actions that leave the app hide the workspace
 * control first.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Pinned : Page
    {
        public Pinned()
        {
            this.InitializeComponent();
            // Called with no arguments to set the initial state; the default parameters let the
            // same method also serve as the CollectionChanged handler.
            SetDescriptionVisibility();

            VisualStateManager.GoToState(this, "NormalState", true);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The handler is attached on each navigation and detached in OnNavigatedFrom, so the
            // long-lived collection does not keep calling into a page that is no longer shown.
            WorkspaceControl.Current.WorkspaceViewModel.PinnedItems.CollectionChanged += SetDescriptionVisibility;
            // The info bar reopens on every navigation while this setting is true; RestartDevice
            // turns it off.
            RestartDeviceInfoBar.IsOpen = (bool)SettingsHelper.GetValue("ShowRestartInfoInPinnedView");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            WorkspaceControl.Current.WorkspaceViewModel.PinnedItems.CollectionChanged -= SetDescriptionVisibility;
        }



        /// <summary>
        /// Collapses only the bulk button bar; the list's selection mode is left as it is.
        /// </summary>
        private void HideMultiSelectionButtons(object sender, RoutedEventArgs e)
        {
            this.MultiSelectionButtons.Visibility = Visibility.Collapsed;
        }




        // Показать или скрыть описание, показывающее о том, что у пользователя нет элементо, доступных для закрепления.
        private void SetDescriptionVisibility(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            // When the list becomes empty, for example after a bulk removal of every item, the
            // page leaves multiple selection and disables the toggle, so the mode cannot be
            // entered with nothing to select.
            if (WorkspaceControl.Current.WorkspaceViewModel.PinnedItems.Count == 0)
            {
                PinnedEmptyListDescription.Visibility = Visibility.Visible;             // Показать текст-заполнитель.
                this.ChangeSelectionModeButton.IsEnabled = false;                       // Не открывать меню при выборе множественного 
                                                                                        // элемента, когда label ещё виден.

                MultiSelectionButtons.Visibility = Visibility.Collapsed;

                // Хоть ItemClickEnabled = False, обычное выделение элемента срабатывает.
                PinnedItemsList.SelectionMode = ListViewSelectionMode.None;
                PinnedItemsList.IsItemClickEnabled = true;

                VisualStateManager.GoToState(this, "NormalState", true);
            }
            else
            {
                // A non-empty list only re-enables the toggle, so adding items while multiple
                // selection is on keeps that mode.
                PinnedEmptyListDescription.Visibility = Visibility.Collapsed;
                this.ChangeSelectionModeButton.IsEnabled = true;
            }
        }




        /// <summary>
        /// The current SelectionMode decides the branch, and each branch undoes the other. Item
        /// click is off during selection, so a tap selects an item instead of raising the ItemClick
        /// that OpenPinnedItem handles.
        /// </summary>
        private void ChangeSelectionMode(object sender, RoutedEventArgs e)
        {
            // Включить многоэлементное выделение.
            if (PinnedItemsList.SelectionMode == ListViewSelectionMode.None)
            {
                PinnedItemsList.SelectionMode = ListViewSelectionMode.Multiple;
                PinnedItemsList.IsItemClickEnabled = false;
                MultiSelectionButtons.Visibility = Visibility.Visible;

                VisualStateManager.GoToState(this, "ExpandedState", true);
            }

            // Выключить многоэлементное выделение.
            else
            {
                PinnedItemsList.SelectionMode = ListViewSelectionMode.None;
                PinnedItemsList.IsItemClickEnabled = true;
                MultiSelectionButtons.Visibility = Visibility.Collapsed;

                VisualStateManager.GoToState(this, "NormalState", true);
            }
        }




        private void SelectOrUnselectAll(object sender, RoutedEventArgs e)
        {
            // With 3 items and 3 selected, the selection is cleared; with 2 of 3 selected, all are
            // selected. An empty list gives 0 == 0 and takes the clearing branch.
            bool isAllItemsSelected = this.PinnedItemsList.SelectedItems.Count
                == PinnedItemsList.Items.Count;

            if (!isAllItemsSelected)
            {
                PinnedItemsList.SelectAll();
            }
            else
            {
                // Setting the index to -1 clears every selected item in one step.
                PinnedItemsList.SelectedIndex = -1;                 // Сбросить выделение.
            }
        }





        // Удалить выделенные элементы.
        private void RemoveSelectedPinnedItems(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot, so the list handed on does not change as removed items
            // leave the ListView's SelectedItems.
            var selectedItems = PinnedItemsList.SelectedItems.Cast<PinnedSystemItemInfo>().ToList();
            WorkspaceControl.Current.WorkspaceViewModel.RemovePinnedItems(selectedItems);
        }




        // Тап по элементу в списке.
        private async void OpenPinnedItem(object sender, ItemClickEventArgs e)
        {
            // The control hides before the item is resolved, so it closes even when the launch
            // fails.
            WorkspaceControl.Current.Hide();

            var clickedInfo = e.ClickedItem as PinnedSystemItemInfo;

            // The URI launcher opens no local file: URI, so the item is reached by its path; an
            // item that is gone opens nothing.
            try
            {
                // IsFolder chooses between a folder lookup and a file lookup. The empty catch
                // swallows any failure from the lookup or from the launch.
                if (clickedInfo.IsFolder)
                    await Launcher.LaunchFolderAsync(await StorageFolder.GetFolderFromPathAsync(clickedInfo.Path));
                else
                    await Launcher.LaunchFileAsync(await StorageFile.GetFileFromPathAsync(clickedInfo.Path));
            }
            catch { }
        }





        // Из-за неправильной работы биндингов
        // эта функция инициализирует параметры flyout перед его открытием.
        // Это нужно для того, чтоб скрывать кнопки в контекстном меню,
        // в случае если flyout был открыт из элемента папки.
        // Модель PinnedSystemItemInfo содержит свойство IsFolder - данные отсюда довольно легко доступны.
        private void InitializeMenuFlyout(object sender, object e)
        {
            // The flyout is the sender, and its Target is the row's button, whose DataContext is
            // the pinned item.
            var menuFlyout = sender as MenuFlyout;

            var button = menuFlyout.Target as Button;
            PinnedSystemItemInfo clickedItem
                = button.DataContext as PinnedSystemItemInfo;

            if (clickedItem.IsFolder)
            {
                menuFlyout.Items.First(x => x.Name == "OpenWithButton").Visibility = Visibility.Collapsed;
                menuFlyout.Items.First(x => x.Name == "OpenFileLocationButton").Visibility = Visibility.Collapsed;
                menuFlyout.Items.First(x => x.Name == "ShareFileButton").Visibility = Visibility.Collapsed;
            }
            else
            {
                // A recycled row may bring the flyout of a folder, so a file shows the three again.
                menuFlyout.Items.First(x => x.Name == "OpenWithButton").Visibility = Visibility.Visible;
                menuFlyout.Items.First(x => x.Name == "OpenFileLocationButton").Visibility = Visibility.Visible;
                menuFlyout.Items.First(x => x.Name == "ShareFileButton").Visibility = Visibility.Visible;
            }
        }





        // Открыть элемент в выбранной пользователем программе.
        private async void OpenWith(object sender, RoutedEventArgs e)
        {
            var clickedItem = (sender as MenuFlyoutItem)
                .DataContext as PinnedSystemItemInfo;

            WorkspaceControl.Current.Hide();
            // Waits 100 ms after hiding before asking for the open-with choice; ShareFile makes no
            // such pause.
            await Task.Delay(100);

            WorkspaceControl.Current.OpenWith(clickedItem.Path);
        }





        // Открыть расположение закрепляемого файла.
        private async void OpenFileLocation(object sender, RoutedEventArgs e)
        {
            var clickedItem = (sender as MenuFlyoutItem)
                .DataContext as PinnedSystemItemInfo;
            // Null means the parent folder could not be reached, and then nothing is launched.
            var storageFolder = await GetContainingFolder(clickedItem.Path);

            if (storageFolder != null)
            {
                // If the file is gone but its folder exists, the folder still opens with nothing
                // selected.
                var storageFile = await GetFileFromFolder(storageFolder, clickedItem.Path);

                FolderLauncherOptions folderLauncherOptions = new FolderLauncherOptions();
                if (storageFile != null)
                {
                    folderLauncherOptions.ItemsToSelect.Add(storageFile);
                }

                await Launcher.LaunchFolderAsync(storageFolder, folderLauncherOptions);
            }
        }



        private async Task<StorageFolder> GetContainingFolder(string path)
        {
            try
            {
                // For the path C:\Docs\a.txt, GetDirectoryName gives C:\Docs. Any failure of the
                // lookup becomes null.
                return await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(path));
            }
            catch { return null; }
        }


        private async Task<StorageFile> GetFileFromFolder(StorageFolder storageFolder, string path)
        {
            try
            {
                // For C:\Docs\a.txt, the name a.txt is looked up inside the folder, and null is
                // returned on failure.
                return await storageFolder.GetFileAsync(Path.GetFileName(path));
            }
            catch { return null; }
        }



        private void ShareFile(object sender, RoutedEventArgs e)
        {
            var clickedItem = (sender as MenuFlyoutItem)
                .DataContext as PinnedSystemItemInfo;

            WorkspaceControl.Current.Hide();

            WorkspaceControl.Current.ShareFile(clickedItem.Path);
        }



        // Удалить конкретный элемент из списка. Вызывается из контекстного меню.
        private void RemoveFromList(object sender, RoutedEventArgs e)
        {
            var clickedItem = (sender as MenuFlyoutItem)
                .DataContext as PinnedSystemItemInfo;

            // Wrapping the single item in a list sends it through the same RemovePinnedItems path
            // as a bulk removal.
            var tempItemList = new List<PinnedSystemItemInfo>()
            {
                clickedItem
            };

            WorkspaceControl.Current.WorkspaceViewModel.RemovePinnedItems(tempItemList);
        }





        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The bulk remove button is enabled only while at least one item is selected.
            RemoveSelectedPinnedItemsButton.IsEnabled
                = PinnedItemsList.SelectedItems.Count > 0;
        }





        private void RestartDevice(object sender, RoutedEventArgs e)
        {
            // The setting is cleared before the restart, so the info bar stays closed on later
            // navigations.
            SettingsHelper.SetValue("ShowRestartInfoInPinnedView", false);
            WorkspaceControl.Current.Hide();

            WorkspaceControl.Current.RestartDevice();
        }
    }
}
