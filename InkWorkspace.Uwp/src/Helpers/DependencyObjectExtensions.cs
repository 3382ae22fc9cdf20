/*
 * Finds a ScrollViewer by depth-first search of the visual tree, checking the element itself first
 * and then each child's subtree in order.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace InkWorkspace.Uwp.Helpers;

public static class DependencyObjectExtensions
{
    public static ScrollViewer GetScrollViewer(this DependencyObject element)
    {
        if (element is ScrollViewer scrollViewer)
        {
            return scrollViewer;
        }

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(element, i);

            // The first match ends the search; null means no ScrollViewer exists anywhere below
            // the element.
            var result = child.GetScrollViewer();
            if (result == null)
            {
                continue;
            }
            else
            {
                return result;
            }
        }

        return null;
    }
}
