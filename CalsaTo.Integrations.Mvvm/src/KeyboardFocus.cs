/*
 * Attached property that moves keyboard focus to a chosen element once that element loads. Setting
 * Element hooks the element's Loaded event, and the handler unhooks itself before it calls
 * Keyboard.Focus, so each assignment focuses the element at most once.
 */
using System.Windows;
using System.Windows.Input;

namespace CalsaTo.Integrations.Mvvm;

public static class KeyboardFocus
{
  public static readonly DependencyProperty ElementProperty = DependencyProperty.RegisterAttached("Element", typeof(FrameworkElement), typeof(KeyboardFocus), new PropertyMetadata(default(FrameworkElement), OnElementChanged));

  public static FrameworkElement GetElement(DependencyObject dependencyObject)
  {
    return (FrameworkElement)dependencyObject.GetValue(ElementProperty);
  }

  public static void SetElement(DependencyObject dependencyObject, FrameworkElement value)
  {
    dependencyObject.SetValue(ElementProperty, value);
  }

  private static void OnElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    // A null value, or a value that is not a FrameworkElement, hooks nothing.
    if (e.NewValue is FrameworkElement frameworkElement)
    {
      frameworkElement.Loaded += OnLoaded;
    }
  }

  private static void OnLoaded(object sender, RoutedEventArgs e)
  {
    var element = (FrameworkElement)sender;
    // Detaching first means a later reload of the same element does not take focus again.
    element.Loaded -= OnLoaded;
    Keyboard.Focus(element);
  }
}
