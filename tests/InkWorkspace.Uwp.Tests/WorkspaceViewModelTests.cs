/*
 * Exercises WorkspaceViewModel's in-memory list rules: merging applications into a name-sorted
 * list without repeated ids, capping pins and deduplicating them, ordering entries that share an
 * executable, and dropping repeated recent file paths. Each test builds a fresh view model and
 * feeds it collections made by the two helpers.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using InkWorkspace.Uwp.Models;
using Xunit;

namespace InkWorkspace.Uwp.Tests;

/// <summary>
/// List rules that touch no WinRT object; the calls that save go through ApplicationData and are
/// left out.
/// </summary>
public class WorkspaceViewModelTests
{
    /// <summary>
    /// The id defaults to the name plus "!App", so two calls with one name give equal ids but
    /// separate instances.
    /// </summary>
    private static ApplicationInfo StoreApp(string name, string id = null) =>
        new ApplicationInfo { DisplayName = name, ApplicationId = id ?? name + "!App" };

    private static ObservableCollection<ApplicationInfo> List(params ApplicationInfo[] applications) => new(applications);

    [Fact]
    public void AddWindowsApplications_KeepsNameOrderAndSkipsKnownIds()
    {
        var viewModel = new WorkspaceViewModel();
        viewModel.AddWindowsApplications(List(StoreApp("Calendar"), StoreApp("Mail")));

        // Calendar is already listed, so only Zune, Alarms and Edge are added, and the whole list
        // comes out sorted by name rather than by arrival.
        viewModel.AddWindowsApplications(List(StoreApp("Zune"), StoreApp("Calendar"), StoreApp("Alarms"), StoreApp("Edge")));

        Assert.Equal(new[] { "Alarms", "Calendar", "Edge", "Mail", "Zune" }, viewModel.AllApplications.Select(x => x.DisplayName));
    }

    [Fact]
    public void PinApplication_StopsAtNineInTheFreeEdition()
    {
        var viewModel = new WorkspaceViewModel();
        var applications = Enumerable.Range(0, 10).Select(i => StoreApp("App" + i)).ToArray();
        viewModel.AddWindowsApplications(List(applications));

        foreach (var application in applications)
        {
            // With false passed, pins stop at nine: App0 to App8 are pinned and App9 stays
            // unpinned.
            viewModel.PinApplication(application, false);
        }

        Assert.Equal(9, viewModel.PinnedApplications.Count);
        Assert.False(applications[9].IsPinned);
    }

    [Fact]
    public void PinApplication_PinsTheListedInstanceOnce()
    {
        var viewModel = new WorkspaceViewModel();
        var listed = StoreApp("Mail");
        viewModel.AddWindowsApplications(List(listed));

        // These are new instances that match only by id. The pin resolves to the listed object,
        // the repeat adds nothing, and an id that is not listed is ignored.
        viewModel.PinApplication(StoreApp("Mail"), false);
        viewModel.PinApplication(StoreApp("Mail"), false);
        viewModel.PinApplication(StoreApp("Unknown"), false);

        Assert.Same(listed, Assert.Single(viewModel.PinnedApplications));
        Assert.True(listed.IsPinned);
    }

    [Fact]
    public async Task PinApplication_TellsAndroidEntriesApartByArguments()
    {
        var viewModel = new WorkspaceViewModel();
        var first = new ApplicationInfo { DisplayName = "Game A", ExePath = @"C:\emu.exe", Arguments = "a" };
        var second = new ApplicationInfo { DisplayName = "Game B", ExePath = @"C:\emu.exe", Arguments = "b" };
        // Both entries share one executable, so only their arguments tell them apart. Passed in as
        // B then A, they come back sorted as A then B.
        await viewModel.RefreshAndroidApplications(List(second, first));
        Assert.Equal(new[] { first, second }, viewModel.AllApplications);

        viewModel.PinApplication(second, false);
        viewModel.PinApplication(first, false);

        // The pinned order follows the order of the pin calls, not the name order of
        // AllApplications.
        Assert.Equal(new[] { second, first }, viewModel.PinnedApplications);
    }

    [Fact]
    public void UpdateRecentFiles_DropsLaterDuplicatePaths()
    {
        var viewModel = new WorkspaceViewModel();
        var first = new RecentFileInfo { Name = "a", Path = @"C:\Docs\a.txt" };

        viewModel.UpdateRecentFiles(new ObservableCollection<RecentFileInfo>
        {
            first, new RecentFileInfo { Name = "b", Path = @"C:\Docs\b.txt" }, new RecentFileInfo { Name = "a2", Path = @"C:\Docs\a.txt" }
        });

        // The third entry repeats a.txt's path and is dropped, while the earlier entry is kept as
        // the same object.
        Assert.Equal(new[] { "a", "b" }, viewModel.RecentFiles.Select(x => x.Name));
        Assert.Same(first, viewModel.RecentFiles[0]);
    }
}
