/*
 * Adds a Frame.Navigate overload that takes the page type as a type argument and returns the page
 * instance the navigation created.
 */
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Extensions;

public static class FrameExtensions
{
    public static TPage Navigate<TPage>(this Frame frame, object parameter = null, bool disableFadeInAnimation = false)
        where TPage : Page
    {
        TPage page = null;
        // The handler is removed once this navigation is done, so calls leave no subscription.
        NavigatedEventHandler handler = (sender, e) => page = e.Content as TPage;
        frame.Navigated += handler;

        // page stays null if Navigated is not raised before Navigate returns, or if the content is
        // not a TPage.
        frame.Navigate(typeof(TPage), parameter, disableFadeInAnimation ? new SuppressNavigationTransitionInfo() : null);
        frame.Navigated -= handler;

        return page;
    }
}
