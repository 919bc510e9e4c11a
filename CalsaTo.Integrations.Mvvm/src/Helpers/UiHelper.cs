/*
 * Static helpers that walk the WPF tree in three ways: upward through visual parents, downward
 * through visual children, and through logical and templated parents. Each helper recurses and
 * returns null when it finds nothing.
 */
using System.Windows;
using System.Windows.Media;

namespace CalsaTo.Integrations.Mvvm.Helpers;

public static class UiHelper
{
    /// <summary>
    /// Climbs visual parents until one is a T. It returns null at the root, for a null child, or
    /// when the element being climbed from is a TStop. The starting element itself is never
    /// returned.
    /// </summary>
    public static T FindParent<T, TStop>(DependencyObject child) where T : DependencyObject
    {
        if (child == null) 
            return null;

        if (child is TStop)
            return null;

        var parent = VisualTreeHelper.GetParent(child);

        //check if the parent matches the type we're looking for
        if (parent is T parentObj)
        {
            return parentObj;
        }

        // A null parent at the root ends the recursion through the null check.
        return FindParent<T, TStop>(parent);
    }

    /// <summary>
    /// Depth-first search for a visual descendant of type T. With an empty or null name, the first
    /// T found wins. Otherwise its FrameworkElement.Name must match.
    /// </summary>
    public static T FindVisualChild<T>(DependencyObject parent, string name) where T : DependencyObject
    {
        if (parent == null) 
            return null;

        T result = null;
        int count = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            // A child of type T whose name does not match is skipped together with its subtree.
            // Only children that are not T are searched deeper.
            if (child is T childType)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    if (child is FrameworkElement frameworkElem && frameworkElem.Name == name)
                    {
                        result = (T)child;
                        break;
                    }
                }
                else
                {
                    result = (T)child;
                    break;
                }
            }
            else
            {
                result = FindVisualChild<T>(child, name);
                if (result != null)
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Looks at three candidates per step: the element's logical Parent, its TemplatedParent, and
    /// that templated parent's logical Parent. It returns the first candidate that is a T and, when
    /// a name is given, carries that name. Otherwise it repeats from the templated parent.
    /// </summary>
    public static T FindVisualTemplatedParent<T>(DependencyObject dependencyObject, string name) 
        where T : DependencyObject
    {
        var element                = dependencyObject as FrameworkElement;
        var dependencyObjectParent = (dependencyObject as FrameworkElement)?.Parent;
        var parent                 = element?.TemplatedParent;
        // Non-FrameworkElement input ends the search with null. That includes null, which a
        // missing templated parent passes in.
        if (element == null)
            return null;
        var parentElement = parent as FrameworkElement;
        var parentParent  = parentElement?.Parent as FrameworkElement;
        if (dependencyObjectParent is T || parent is T || parentElement?.Parent is T)
        {
            T result;
            if (!string.IsNullOrEmpty(name))
            {
                if (dependencyObjectParent is FrameworkElement element1 && element1.Name == name)
                {
                    result = (T)dependencyObjectParent;
                }
                else if (parentElement != null && parentElement.Name == name)
                {
                    result = (T)parent;
                }
                else if (parentParent != null && parentParent.Name == name)
                {
                    result = (T)parentElement.Parent;
                }
                else
                {
                    result = FindVisualTemplatedParent<T>(parent, name);
                }
            }
            else
            {
                // With no name, the priority order is logical parent, then templated parent, then
                // the templated parent's parent.
                result = dependencyObjectParent is T dependencyParent ? dependencyParent :
                    parent is T parentInstance ? parentInstance : (T)parentElement?.Parent;
            }

            return result;
        }

        return FindVisualTemplatedParent<T>(parent, name);
    }
}
