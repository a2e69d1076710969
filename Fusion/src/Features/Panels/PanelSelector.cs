/*
 * Keeps a process-wide set of selectors that are visible in a non-minimized window. Floating
 * windows are shown when the first selector enters the set and hidden when the last one leaves it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
	class PanelSelector : ItemsControl
	{
		static readonly HashSet<PanelSelector> visiblePanelSelectors;

		static PanelSelector()
		{
			visiblePanelSelectors = new HashSet<PanelSelector>();
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PanelSelector), new FrameworkPropertyMetadata(typeof(PanelSelector)));
		}
		
		Window parentWindow;

		public PanelSelector()
		{
			IsVisibleChanged += (s, e) => SetVisibility((bool)e.NewValue);
			// The window's state is tracked only while loaded, so minimizing the hosting window
			// counts as hiding this selector.
			Loaded += (s, e) => SetParentWindow(Window.GetWindow(this));
			Unloaded += (s, e) => SetParentWindow(null);
		}

		void OnParentWindowStateChanged(object sender, EventArgs e)
		{
			SetVisibility(IsVisible && parentWindow.WindowState != WindowState.Minimized);
		}

		void SetParentWindow(Window window)
		{
			if (parentWindow != window)
			{
				if (parentWindow != null)
					parentWindow.StateChanged -= OnParentWindowStateChanged;
				parentWindow = window;
				if (parentWindow != null)
					parentWindow.StateChanged += OnParentWindowStateChanged;
			}
		}

		void SetVisibility(bool isVisible)
		{
			if (isVisible)
			{
				// Add and Remove return false for repeated notifications, so ShowAll and HideAll
				// run only when the count moves between zero and one.
				if (visiblePanelSelectors.Add(this))
				{
					if (visiblePanelSelectors.Count == 1)
						FloatingWindow.ShowAll();
				}
			}
			else
			{
				if (visiblePanelSelectors.Remove(this))
				{
					if (visiblePanelSelectors.Count == 0)
						FloatingWindow.HideAll();
				}
			}
		}
	}
}
