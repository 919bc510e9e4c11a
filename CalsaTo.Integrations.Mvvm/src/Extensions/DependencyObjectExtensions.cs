/*
 * Adds a depth-first search of the visual tree to any DependencyObject. It finds the first
 * descendant of type T. A null start or a tree with no match returns null.
 */
using System.Windows;
using System.Windows.Media;

namespace CalsaTo.Integrations.Mvvm.Extensions;

public static class DependencyObjectExtensions
{
    public static T GetFirstChildOfType<T>(this DependencyObject dependencyObject)
        where T : DependencyObject
    {
        if (dependencyObject == null) 
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
        {
            var child = VisualTreeHelper.GetChild(dependencyObject, i);

            // A matching child wins before its own subtree is searched. Otherwise the search goes
            // down into that child, and only then moves on to the next sibling.
            var result = (child as T) ?? GetFirstChildOfType<T>(child);
            if (result != null)
                return result;
        }
        return null;
    }
}
