// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Windows;

namespace Prism.Common;

public static class MvvmHelpers
{
    /// <summary>The view if it is a T, else its DataContext if that is a T, else null.</summary>
    public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class =>
        view as T ?? (view as FrameworkElement)?.DataContext as T;
}
