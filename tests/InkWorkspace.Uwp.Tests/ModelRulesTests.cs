/*
 * Checks the display properties the model classes derive: the Location shown for recent files and
 * pinned items, and how ApplicationInfo's executable path, arguments, id and crop flag decide
 * whether it is removable and what tile margins it gets.
 */
using InkWorkspace.Uwp.Models;
using Windows.UI.Xaml;
using Xunit;

namespace InkWorkspace.Uwp.Tests;

public class ModelRulesTests
{
    [Fact]
    public void Location_IsTheParentFolder_OrTheWholePathWithoutOne()
    {
        Assert.Equal("Docs", new RecentFileInfo { Path = @"C:\Users\Docs\a.txt" }.Location);
        // A bare file name has no parent folder, so Location falls back to the whole path.
        Assert.Equal("a.txt", new RecentFileInfo { Path = "a.txt" }.Location);
        Assert.Equal("Docs", new PinnedSystemItemInfo { Path = @"C:\Users\Docs\a.txt" }.Location);
        Assert.Null(new PinnedSystemItemInfo().Location);
    }

    [Fact]
    public void OnlyDesktopEntriesWithoutArguments_AreRemovable_AndDesktopOrCroppedLogosGetMargins()
    {
        var desktop = new ApplicationInfo { ExePath = @"C:\app.exe" };
        var android = new ApplicationInfo { ExePath = @"C:\emu.exe", Arguments = "game" };
        var store = new ApplicationInfo { ApplicationId = "Mail!App" };

        Assert.Equal(Visibility.Visible, desktop.IsRemovable);
        // An executable path alone is not enough: once Arguments is set, the entry is no longer
        // removable.
        Assert.Equal(Visibility.Collapsed, android.IsRemovable);
        Assert.Equal(Visibility.Collapsed, store.IsRemovable);
        Assert.Equal(new Thickness(36), desktop.TileMargins);
        Assert.Equal(new Thickness(0), store.TileMargins);
        Assert.Equal(new Thickness(36), new ApplicationInfo { ApplicationId = "Mail!App", IsCropped = true }.TileMargins);
    }
}
