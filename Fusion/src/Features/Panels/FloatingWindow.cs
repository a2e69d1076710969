/*
 * The window of a content panel that floats. It passes itself to the panel through the inherited
 * ContentPanel.FloatingWindow property, lets the panel go when it closes (so the panel can dock
 * again), keeps its size and location in the settings under "Panels.Window:" + view name, and is
 * hidden and shown again with the others by HideAll and ShowAll.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Fusion.Features.Panels
{
	class FloatingWindow : Window
	{
		static readonly List<FloatingWindow> openWindows = new List<FloatingWindow>();
		bool hiddenByHideAll;

		public FloatingWindow()
		{
			ContentPanel.SetFloatingWindow(this, this);
			// no system title bar (AllowsTransparency needs none): the panel's header drags the window
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.CanResizeWithGrip;
			ShowInTaskbar = false;
			SetResourceReference(StyleProperty, "Theme.Window.Style");
			openWindows.Add(this);
			Closed += (s, e) =>
			{
				openWindows.Remove(this);
				Content = null;
			};
		}

		/// <summary>
		/// Shows again the floating windows that <see cref="HideAll" /> hid.
		/// </summary>
		public static void ShowAll()
		{
			foreach (var window in openWindows.Where(i => i.hiddenByHideAll).ToArray())
			{
				window.hiddenByHideAll = false;
				window.Show();
			}
		}

		public static void HideAll()
		{
			foreach (var window in openWindows.Where(i => i.IsVisible).ToArray())
			{
				window.hiddenByHideAll = true;
				window.Hide();
			}
		}

		/// <summary>
		/// Places the window where the settings say it was last; false when they hold nothing usable.
		/// </summary>
		public bool LoadSizeAndLocation(ISettings settings, string viewName)
		{
			var values = (settings[SettingsKey(viewName)] ?? string.Empty).Split(',')
				.Select(i => i.ParseAsDouble(NumberStyles.Float, CultureInfo.InvariantCulture))
				.ToArray();
			if (values.Length != 4 || values.Any(i => i == null) || values[2] <= 0 || values[3] <= 0)
				return false;

			WindowStartupLocation = WindowStartupLocation.Manual;
			SizeToContent = SizeToContent.Manual;
			Left = values[0].Value;
			Top = values[1].Value;
			Width = values[2].Value;
			Height = values[3].Value;
			return true;
		}

		public void SaveSizeAndLocation(ISettings settings, string viewName)
		{
			var bounds = RestoreBounds;
			if (bounds.IsEmpty)
				return;
			settings[SettingsKey(viewName)] = string.Join(",",
				new[] { bounds.Left, bounds.Top, bounds.Width, bounds.Height }.Select(i => i.ToString("R", CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// Lets the user drag the window while the left mouse button stays down.
		/// </summary>
		public void StartDragging()
		{
			if (Mouse.LeftButton == MouseButtonState.Pressed)
				DragMove();
		}

		static string SettingsKey(string viewName)
		{
			return "Panels.Window:" + viewName;
		}
	}
}
