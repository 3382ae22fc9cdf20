using Windows.UI.Xaml.Controls;

namespace InkWorkspace.Uwp.Helpers;

public static class NavigationAnimationsHelper
{
    /// <summary>
    /// Takes the page's navigation transitions off, so the next navigation does not animate.
    /// </summary>
    public static void Clear(Page page)
    {
        page.Transitions?.Clear();
    }
}
