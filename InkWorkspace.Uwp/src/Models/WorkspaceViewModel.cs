/*
 * Holds the workspace's observable lists of applications, pinned applications, recent files,
 * recent colors, captured files and pinned system items, and keeps several of them in step with
 * JSON files through LocalDataHelper. The constructor starts loading recent colors and pinned
 * items without awaiting them. InitializeAllApplications then merges the passed-in applications
 * with the stored classic ones, sorts them by DisplayName, and rebuilds the pinned list from
 * stored pins and, on first run, from Apps.FeaturedApps. The add, remove, pin and unpin methods
 * edit the in-memory collections and then rewrite the matching file, while recent and captured
 * files are held only in memory here. GetApplication maps an incoming ApplicationInfo to the
 * instance already in the full list, so pin state is kept on that instance.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Storage.FileProperties;
using Windows.UI;

namespace InkWorkspace.Uwp.Models
{
    public class WorkspaceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Many methods below write this field directly rather than through the setter, so they
        /// raise PropertyChanged themselves when a rebind is needed.
        /// </summary>
        private ObservableCollection<ApplicationInfo> _allApplications = new ObservableCollection<ApplicationInfo>();
        public ObservableCollection<ApplicationInfo> AllApplications
        {
            get { return _allApplications; }
            set
            {
                _allApplications = value;
                OnPropertyChanged(nameof(AllApplications));
            }
        }

        private ObservableCollection<ApplicationInfo> _pinnedApplications = new ObservableCollection<ApplicationInfo>();
        public ObservableCollection<ApplicationInfo> PinnedApplications
        {
            get { return _pinnedApplications; }
            set
            {
                _pinnedApplications = value;
                OnPropertyChanged(nameof(PinnedApplications));
            }
        }

        /// <summary>
        /// Holds entries that have an ExePath and no Arguments. It has no public property and is
        /// what ClassicApplications.json stores.
        /// </summary>
        private ObservableCollection<ApplicationInfo> _classicApplications = new ObservableCollection<ApplicationInfo>();

        private ObservableCollection<RecentFileInfo> _recentFiles = new ObservableCollection<RecentFileInfo>();
        public ObservableCollection<RecentFileInfo> RecentFiles
        {
            get { return _recentFiles; }
            set
            {
                _recentFiles = value;
                OnPropertyChanged(nameof(RecentFiles));
            }
        }

        private ObservableCollection<ColorInfo> _recentColors = new ObservableCollection<ColorInfo>();
        public ObservableCollection<ColorInfo> RecentColors
        {
            get { return _recentColors; }
            set
            {
                _recentColors = value;
                OnPropertyChanged(nameof(RecentColors));
            }
        }

        private ObservableCollection<CapturedFileInfo> _capturedFiles = new ObservableCollection<CapturedFileInfo>();
        public ObservableCollection<CapturedFileInfo> CapturedFiles
        {
            get { return _capturedFiles; }
            set
            {
                _capturedFiles = value;
                OnPropertyChanged(nameof(CapturedFiles));
            }
        }

        private ObservableCollection<PinnedSystemItemInfo> _pinnedItems = new ObservableCollection<PinnedSystemItemInfo>();
        public ObservableCollection<PinnedSystemItemInfo> PinnedItems
        {
            get { return _pinnedItems; }
            set
            {
                _pinnedItems = value;
                OnPropertyChanged(nameof(PinnedItems));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller in this class passes nameof explicitly, so CallerMemberName only fills the
        /// name when it is omitted.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Both loaders are async void, so the constructor returns before they finish. RecentColors
        /// is swapped for the loaded collection later, raising PropertyChanged when that happens.
        /// </summary>
        public WorkspaceViewModel()
        {
            LoadRecentColors();
            LoadPinnedFiles();
        }


        // Applications
        async public void InitializeAllApplications(ObservableCollection<ApplicationInfo> applications)
        {
            try
            {
                // A null or empty argument gets a fresh collection. A non-empty one is used as is,
                // so the classic applications added below also land in the caller's collection.
                ObservableCollection<ApplicationInfo> allApplications = applications?.Count > 0
                    ? applications
                    : new ObservableCollection<ApplicationInfo>();

                _classicApplications = await LoadClassicApplications();

                foreach (var application in _classicApplications)
                {
                    // A stored classic application is kept only if its logo loads.
                    if (await application.LoadLogo()) { allApplications.Add(application); }
                }

                // This assigns the field and skips the setter, so listeners are notified once, at
                // the end of the method.
                _allApplications = new ObservableCollection<ApplicationInfo>(allApplications.OrderBy(x => x.DisplayName));

                // Rebuilt from the merged list, so stored entries whose logo failed are left out,
                // and passed-in entries with an ExePath and no Arguments are taken in. The save
                // then writes that set back.
                _classicApplications = new ObservableCollection<ApplicationInfo>
                    (_allApplications.Where(x => !string.IsNullOrEmpty(x.ExePath) && string.IsNullOrEmpty(x.Arguments)));

                SaveClassicApplications();

                foreach (var pinnedApplication in await LoadPinnedApplications())
                {
                    // Pins are passed with saveApplications false and saved once after the
                    // featured apps. PinApplication resolves each stored pin to the instance in
                    // the full list, so a pin for an application no longer listed is not restored.
                    PinApplication(pinnedApplication, false);
                }

                InitializePinnedApplications();

                SavePinnedApplications();

                OnPropertyChanged(nameof(AllApplications));
            }
            catch { }
        }
        private void InitializePinnedApplications()
        {
            // The flag is cleared at the end, so featured apps are pinned only while it is still
            // true.
            if (!(bool)SettingsHelper.GetValue("InitializePinnedApplications")) { return; }

            try
            {
                foreach (var productFamilyName in Apps.FeaturedApps)
                {
                    // Matches the first application whose ApplicationId contains the family name,
                    // ignoring case.
                    var application = _allApplications.FirstOrDefault(x =>
                        x.ApplicationId != null && x.ApplicationId.Contains(productFamilyName, StringComparison.InvariantCultureIgnoreCase));

                    if (application != null)
                    {
                        PinApplication(application, false);
                    }
                }
            }
            catch { }

            // Runs even if pinning threw, because the catch above swallows the error.
            SettingsHelper.SetValue("InitializePinnedApplications", false);
        }
        public void AddClassicApplication(ApplicationInfo applicationInfo)
        {
            // An application whose ExePath is already classic is ignored.
            if (_classicApplications.Any(x => x.ExePath == applicationInfo.ExePath)) { return; }

            // Finds the sorted position by adding to a copy. For example, with [A, C] and new B,
            // the sorted copy is [A, B, C], so B is inserted at index 1. OrderBy is stable, so a
            // name tie places the new item after the existing ones.
            var applications = _allApplications.ToList();

            applications.Add(applicationInfo);
            applications = applications.OrderBy(x => x.DisplayName).ToList();

            AllApplications.Insert(applications.IndexOf(applicationInfo), applicationInfo);
            _classicApplications.Add(applicationInfo);

            SaveClassicApplications();
        }
        public void RemoveClassicApplication(ApplicationInfo applicationInfo)
        {
            // The same instance is removed from all three lists, and both files are then
            // rewritten.
            _allApplications.Remove(applicationInfo);
            _pinnedApplications.Remove(applicationInfo);
            _classicApplications.Remove(applicationInfo);

            SavePinnedApplications();
            SaveClassicApplications();
        }
        public void PinApplication(ApplicationInfo applicationInfo, bool saveApplications = true)
        {
            // Pinning stops at 9 entries unless Product.IsProVersion is set.
            int limit = Product.IsProVersion ? 99999 : 9;

            if (_pinnedApplications.Count() >= limit) { return; }

            // An entry already pinned with the same ExePath and Arguments, or the same
            // ApplicationId, is not pinned again.
            if (!string.IsNullOrEmpty(applicationInfo.ExePath) &&
                 _pinnedApplications.Any(x => x.ExePath == applicationInfo.ExePath && x.Arguments == applicationInfo.Arguments))
            {
                return;
            }

            if (!string.IsNullOrEmpty(applicationInfo.ApplicationId) &&
                _pinnedApplications.Any(x => x.ApplicationId == applicationInfo.ApplicationId))
            {
                return;
            }

            var application = GetApplication(applicationInfo);
            // Pin state is set on the instance in the full list, not on the argument, so the
            // argument's own IsPinned is not consulted.
            if (application == null || application.IsPinned) { return; }

            application.IsPinned = true;
            _pinnedApplications.Add(application);
          
            OnPropertyChanged(nameof(PinnedApplications));

            if (saveApplications) { SavePinnedApplications(); }
        }
        public void MovePinnedApplicationToTop(ApplicationInfo applicationInfo)
        {
            var application = GetApplication(applicationInfo);
            if (application == null) { return; }

            // Already first means there is nothing to reorder or save.
            if (_pinnedApplications.IndexOf(application) == 0) { return; }

            // Removing and then inserting at 0 moves the item while keeping every other entry in
            // order.
            _pinnedApplications.Remove(application);

            _pinnedApplications.Insert(0, application);
            OnPropertyChanged(nameof(PinnedApplications));

            SavePinnedApplications();
        }
        public void UnpinApplication(ApplicationInfo applicationInfo)
        {
            var application = GetApplication(applicationInfo);
            if (application == null ) { return; }

            _pinnedApplications.Remove(application);
            OnPropertyChanged(nameof(PinnedApplications));

            // The flag is cleared and the file is saved even when the resolved application was not
            // in the pinned list.
            application.IsPinned = false;        
          
            SavePinnedApplications();
        }
        public void AddWindowsApplications(ObservableCollection<ApplicationInfo> applications)
        {
            // Indexes come from the combined sorted list, and items are inserted in ascending
            // order so each index is correct once the earlier ones are in place. Items whose
            // ApplicationId is already listed are left out of that list, as they are not inserted.
            var list = _allApplications.Concat(applications.Where(x => !_allApplications.Any(y => y.ApplicationId == x.ApplicationId)))
                .OrderBy(x => x.DisplayName).ToList();

            // Example: existing [A, D] with incoming [C, B] gives list [A, B, C, D]. B goes to
            // index 1, making [A, B, D], and then C goes to index 2, making [A, B, C, D].
            foreach (var application in applications.OrderBy(x => x.DisplayName))
            {
                if (!_allApplications.Any(x => x.ApplicationId == application.ApplicationId))
                {
                    int index = list.IndexOf(application);

                    _allApplications.Insert(index, application);
                }
            }

            OnPropertyChanged(nameof(AllApplications));
        }
        public void RemoveWindowsApplications(ObservableCollection<ApplicationInfo> applications)
        {
            foreach (var application in applications)
            {
                // Unpinning comes first so the pinned list and its file drop the entry before it
                // leaves the full list.
                UnpinApplication(application);

                var currentApplication = GetApplication(application);
                // When no match is found this removes null, which changes nothing.
                _allApplications.Remove(currentApplication);
            }

            OnPropertyChanged(nameof(AllApplications));
        }
        async public Task RefreshAndroidApplications(ObservableCollection<ApplicationInfo> applications)
        {
            try
            {
                // Android entries are the ones with both an ExePath and Arguments. This query is
                // lazy over _allApplications.
                var currentApplications = _allApplications.Where(x => !string.IsNullOrEmpty(x.ExePath) && !string.IsNullOrEmpty(x.Arguments));

                // Removals are collected first, because removing from _allApplications while
                // enumerating the lazy query over it would throw.
                List<ApplicationInfo> applicationsToDelete = new List<ApplicationInfo>();
                foreach (var currentAndroidApplication in currentApplications)
                {
                    if (!applications.Any(x => x.ExePath == currentAndroidApplication.ExePath && x.Arguments == currentAndroidApplication.Arguments))
                    {
                        applicationsToDelete.Add(currentAndroidApplication);
                    }
                }

                foreach(var application in applicationsToDelete)
                {
                    UnpinApplication(application);
                    _allApplications.Remove(application);
                }
            
                List<ApplicationInfo> applicationsToAdd = new List<ApplicationInfo>();
                foreach (var application in applications)
                {
                    // New entries are checked against every application, not just Android ones, by
                    // ExePath and Arguments.
                    if (!_allApplications.Any(x => x.ExePath == application.ExePath && x.Arguments == application.Arguments))
                    {
                        applicationsToAdd.Add(application);
                    }
                }

                // Notification is still raised here because removals may already have changed the
                // list.
                if(applicationsToAdd.Count == 0)
                {
                    OnPropertyChanged(nameof(AllApplications));
                    return;
                }

                var list = _allApplications.Concat(applicationsToAdd).OrderBy(x => x.DisplayName).ToList();

                foreach (var currentAndroidApplication in applicationsToAdd.OrderBy(x => x.DisplayName))
                {
                    // Unlike at startup, an entry is inserted whether or not its logo loads.
                    await currentAndroidApplication.LoadLogo();

                    // Same ascending insert scheme as AddWindowsApplications, with indexes taken
                    // from the combined sorted list.
                    int index = list.IndexOf(currentAndroidApplication);

                    _allApplications.Insert(index, currentAndroidApplication);
                }

                OnPropertyChanged(nameof(AllApplications));
              }
            catch { }
        }


        // Pinned items
        public void RemovePinnedItems(List<PinnedSystemItemInfo> pinnedItems)
        {
            foreach(var pinnedItem in pinnedItems)
            {
                // Removal goes by the item's equality, and the file is rewritten afterwards.
                PinnedItems.Remove(pinnedItem);
            }

            SavePinnedFiles();
        }


        // Recent files
        public void UpdateRecentFiles(ObservableCollection<RecentFileInfo> recentFiles)
        {
            // Cleared and refilled in place, so the bound collection instance stays the same. When
            // the input repeats a Path, only the first occurrence is kept.
            RecentFiles.Clear();

            foreach (var recentFile in recentFiles)
            {
                if (!RecentFiles.Any(x => x.Path == recentFile.Path))
                {
                    RecentFiles.Add(recentFile);
                }
            }
        }
        public void RemoveRecentFiles(List<RecentFileInfo> recentFiles)
        {
            foreach (var recentFile in recentFiles)
            {
                RecentFiles.Remove(recentFile);
            }
        }


        // Captured files
        public void UpdateCapturedFiles(ObservableCollection<CapturedFileInfo> capturedFiles)
        {
            // Replaced in place without removing duplicates.
            CapturedFiles.Clear();

           foreach (var capturedFile in capturedFiles)
           {
                CapturedFiles.Add(capturedFile);
            }
        }
        public void RemoveCapturedFiles(List<CapturedFileInfo> capturedFiles)
        {
            foreach (var capturedFile in capturedFiles)
            {
                CapturedFiles.Remove(capturedFile);
            }
        }


        // Recent Colors
        async public void AddColor(ColorInfo colorInfo)
        {
            try
            {
                // A color value already present is ignored. New colors go to the front.
                if (RecentColors.Any(x => x.Color == colorInfo.Color)) { return; }
                RecentColors.Insert(0, colorInfo);

                // After a 500 ms wait, the list is trimmed to 6 entries.
                await Task.Delay(500);

                if (RecentColors.Count > 6)
                {
                    // Sorting descending by CreationDate and taking the last entry picks the
                    // earliest-created color. For example, at 7 colors the oldest is dropped,
                    // leaving 6.
                    var lastColorInfo = RecentColors.OrderByDescending(x => x.CreationDate).Last();

                    RecentColors.Remove(lastColorInfo);
                }

                await LocalDataHelper.SaveAsync("RecentColors.json", RecentColors);
            }
            catch { }
        }
        async public void RemoveColor(ColorInfo colorInfo)
        {
            try
            {
                // Matches by color value, so a different ColorInfo instance with the same color
                // still removes the stored one.
                var currentItem = RecentColors.FirstOrDefault(x => x.Color == colorInfo.Color);
                if (currentItem != null)
                {
                    RecentColors.Remove(currentItem);

                    await LocalDataHelper.SaveAsync("RecentColors.json", RecentColors);
                }
            }
            catch { }
        }
        async public void RemoveAllColors()
        {
            try
            {
                RecentColors.Clear();

                await LocalDataHelper.SaveAsync("RecentColors.json", RecentColors);
            }
            catch { }
        }


        // Pinned items
       
        async public void AddPinnedItems(ObservableCollection<PinnedSystemItemInfo> pinnedItems)
        {
            try
            {
                foreach (var pinnedItem in pinnedItems)
                {
                    // Duplicates are found by Path, and an item is added only if its logo loads.
                    // The file is saved even when nothing was added.
                    if (!_pinnedItems.Any(x => x.Path == pinnedItem.Path))
                    {
                        if (await pinnedItem.LoadLogo())
                        {
                            PinnedItems.Add(pinnedItem);
                        }
                    }
                }

                SavePinnedFiles();
            }
            catch { }
        }


        // Utils
        private ApplicationInfo GetApplication(ApplicationInfo applicationInfo)
        {
            // Lookup in three tiers: ExePath plus Arguments when ExePath is set, then
            // ApplicationId when set, then FullName. For example, an entry with a known ExePath
            // but new Arguments misses the first tier and can still match by ApplicationId.
            ApplicationInfo application = null;

            if (!string.IsNullOrEmpty(applicationInfo.ExePath))
            {
                application = _allApplications.FirstOrDefault(x => x.ExePath == applicationInfo.ExePath && x.Arguments == applicationInfo.Arguments);
            }

            if (application == null && !string.IsNullOrEmpty(applicationInfo.ApplicationId))
            {
                application = _allApplications.FirstOrDefault(x => x.ApplicationId == applicationInfo.ApplicationId);
            }

            if (application == null)
            {
                application = _allApplications.FirstOrDefault(x => x.FullName == applicationInfo.FullName);
            }

            return application;
        }


        // Local data
        async private Task<ObservableCollection<ApplicationInfo>> LoadClassicApplications() 
        {
            return await LocalDataHelper.LoadAsync<ObservableCollection<ApplicationInfo>>("ClassicApplications.json");
        }
        /// <summary>
        /// Async void: callers continue before the write finishes and never see its errors. The
        /// other Save methods behave the same way.
        /// </summary>
        async private void SaveClassicApplications()
        {
            await LocalDataHelper.SaveAsync("ClassicApplications.json", _classicApplications);
        }


        async private Task<ObservableCollection<ApplicationInfo>> LoadPinnedApplications()
        {
            return await LocalDataHelper.LoadAsync<ObservableCollection<ApplicationInfo>>("PinnedApplications.json");
        }
        async private void SavePinnedApplications()
        {
            await LocalDataHelper.SaveAsync("PinnedApplications.json", _pinnedApplications);
        }


        async private void LoadRecentColors()
        {
            try
            {
                // Going through the setter replaces the collection instance and raises
                // PropertyChanged, so bindings pick up the loaded list.
                RecentColors = await LocalDataHelper.LoadAsync<ObservableCollection<ColorInfo>>("RecentColors.json");
            }
            catch { }
        }
        async private void LoadPinnedFiles()
        {
            try
            {
                var pinnedItems = await LocalDataHelper.LoadAsync<ObservableCollection<PinnedSystemItemInfo>>("PinnedItems.json");

                foreach (var pinnedItem in pinnedItems)
                {
                    // Only items whose logo loads are kept.
                    if ( await pinnedItem.LoadLogo())
                    {
                        PinnedItems.Add(pinnedItem);
                    }   
                }

                // Saving right after load rewrites the file without the items whose logo failed.
                SavePinnedFiles();
            }
            catch { }
        }
        async private void SavePinnedFiles()
        {
            await LocalDataHelper.SaveAsync("PinnedItems.json", _pinnedItems);
        }
    }
}
