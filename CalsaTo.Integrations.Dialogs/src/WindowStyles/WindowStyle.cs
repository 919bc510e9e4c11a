/*
 * Attached property that changes a window's chrome once its native handle exists. Setting a
 * non-Ignore value adds a one-shot SourceInitialized handler, which reads the current value and
 * either clears Win32 style bits through user32 or sets WPF borderless, fixed-size settings.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CalsaTo.Integrations.Dialogs.WindowStyles;

public class WindowStyle
{
	public static readonly DependencyProperty StyleProperty = DependencyProperty.RegisterAttached(
		"Style",
		typeof(WinStyle),
		typeof(WindowStyle),
		new PropertyMetadata(WinStyle.Ignore, PropertyChangedCallback));

	/// <summary>
	/// Win32 GetWindowLong index and style bit flags, removed with AND-NOT so the other style bits
	/// are kept.
	/// </summary>
	private const int GWL_STYLE = -16;
	private const int WS_MAXIMIZEBOX = 65536;
	private const int WS_MINIMIZEBOX = 131072;
	private const int WS_SYSMENU = 524288;

	private static void DisableMinimizeAndMaximize(Window window)
	{
		var hwnd = new WindowInteropHelper(window).Handle;
		int oldStyle = NativeMethods.GetWindowLong(hwnd, GWL_STYLE);
		NativeMethods.SetWindowLong(hwnd, GWL_STYLE, oldStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
	}

	private static void NoSystemButtons(Window window)
	{
		var hwnd = new WindowInteropHelper(window).Handle;
		// Also clears the system menu bit, which hides the title-bar buttons along with it.
		int oldStyle = NativeMethods.GetWindowLong(hwnd, GWL_STYLE);
		NativeMethods.SetWindowLong(hwnd, GWL_STYLE, oldStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX & ~WS_SYSMENU);
	}

	public static int GetStyle(DependencyObject obj) => (int)obj.GetValue(StyleProperty);

	public static void SetStyle(DependencyObject obj, WinStyle value) => obj.SetValue(StyleProperty, value);

	/// <summary>
	/// Only subscribes the handler; the style is applied when SourceInitialized fires, so a value
	/// set after the handle exists has no effect.
	/// </summary>
	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var winStyle = (WinStyle)e.NewValue;
		if (winStyle == WinStyle.Ignore)
		{
			return;
		}
		if (d is Window window)
		{
			window.SourceInitialized += Window_SourceInitialized;
		}
	}

	private static void Window_SourceInitialized(object sender, EventArgs e)
	{
		var window = (Window)sender;
		window.SourceInitialized -= Window_SourceInitialized;
		// Reads the value current at this point, so the latest setting before the handle is
		// created is the one applied.
		var winStyle = (WinStyle)GetStyle(window);
		ApplyStyle(window, winStyle);
	}

	private static void ApplyStyle(Window window, WinStyle winStyle)
	{
		switch (winStyle)
		{
			case WinStyle.Ignore:
				return;
			case WinStyle.NoMaximizeMinimize:
			{
				DisableMinimizeAndMaximize(window);
				return;
			}
			case WinStyle.NoSystemButtons:
			{
				NoSystemButtons(window);
				return;
			}
			// Toast uses only WPF properties: no border, no resizing, and a position chosen by the
			// caller.
			case WinStyle.Toast:
			{
				window.WindowStyle = System.Windows.WindowStyle.None;
				window.ResizeMode = ResizeMode.NoResize;
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				return;
			}
			default:
				// Reached only for a cast integer outside the defined WinStyle values.
				throw new ArgumentOutOfRangeException();
		}
	}
}

internal static class NativeMethods
{
	[DllImport("user32.dll")]
	internal static extern int GetWindowLong(IntPtr hwnd, int index);

	[DllImport("user32.dll")]
	internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
}
