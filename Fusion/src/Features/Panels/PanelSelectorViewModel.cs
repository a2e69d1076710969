/*
 * Backs a panel selector. It exposes the content panels grouped by Group, with groups sorted by
 * key and members by Order. It also exposes the layout panel for this selector's location. Its
 * commands show, hide, float or dock a content panel in the layout panel matching that panel's own
 * Location. The navigation action is a static setting stored in PanelsFeature and shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Input;

namespace Fusion.Features.Panels
{
	class PanelSelectorViewModel : ViewModel
	{
		readonly Dictionary<string, LayoutPanelViewModel> layoutPanels;

		public PanelSelectorViewModel(
			Dictionary<string, ContentPanel> contentPanels,
			Dictionary<string, LayoutPanelViewModel> layoutPanels,
			string location,
			LayoutPanelVisibilityToggleMode layoutPanelVisibilityToggleMode)
		{
			this.layoutPanels = layoutPanels;
			LayoutPanel = GetLayoutPanel(location);
			// The query is deferred, so it reads contentPanels' current values each time it is
			// enumerated.
			ContentPanels = from p in contentPanels.Values
				group p by p.Group into g
				orderby g.Key
				select from i in g orderby i.Order select i;
			LayoutPanelVisibilityToggleMode = layoutPanelVisibilityToggleMode;
		}

		public static event EventHandler PanelSelectorNavigationActionChanged;

		public static PanelSelectorNavigationAction PanelSelectorNavigationAction
		{
			get { return PanelsFeature.PanelSelectorNavigationAction; }
			set
			{
				PanelsFeature.PanelSelectorNavigationAction = value;
				// Raised with a null sender because the setting is static; ChangeNavigationAction
				// goes through this setter so listeners are notified.
				PanelSelectorNavigationActionChanged.Raise(null, EventArgs.Empty);
			}
		}

		public LayoutPanelViewModel LayoutPanel { get; private set; }
		public IEnumerable<IEnumerable<ContentPanel>> ContentPanels { get; private set; }
		public LayoutPanelVisibilityToggleMode LayoutPanelVisibilityToggleMode { get; }
		
		[CommandHandler]
		public void ToggleLayoutPanels(object parameter)
		{
			switch (LayoutPanelVisibilityToggleMode)
			{
				case LayoutPanelVisibilityToggleMode.SelectedOnly:
					if (LayoutPanel != null) LayoutPanel.IsVisible = !LayoutPanel.IsVisible;
					break;
				
				case LayoutPanelVisibilityToggleMode.AllLayoutPanels:
					// Works as a group toggle: if any layout panel is visible, all are hidden,
					// otherwise all are shown.
					if (layoutPanels.Values.Any(i => i.IsVisible))
						layoutPanels.Values.ForEach(i => i.IsVisible = false);
					else
						layoutPanels.Values.ForEach(i => i.IsVisible = true);
					break;
			}
		}
		
		[CommandHandler]
		public void NavigateToPanel(object parameter)
		{
			switch (PanelsFeature.PanelSelectorNavigationAction)
			{
				case PanelSelectorNavigationAction.Replace:
					// Holding Control picks the other behavior of each mode, toggling instead of
					// showing, or showing instead of toggling.
					if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
						Toggle(parameter);
					else
						ShowOrActivate(parameter);
					break;
				
				case PanelSelectorNavigationAction.ToggleVisibility:
					if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
						Show(parameter);
					else
						Toggle(parameter);
					break;
			}
		}

		[CommandHandler]
		public void Show(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
			{
				// A floating panel is hidden before Show; unlike Dock, this does not clear
				// IsFloating.
				if (contentPanel.IsFloating) contentPanel.Hide();
				contentPanel.Show(GetLayoutPanel(contentPanel.Location), false);
			}
		}
		
		[CommandHandler]
		public void ShowOrActivate(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
			{
				// A floating panel is brought up through Float instead of being placed in a layout
				// panel.
				if (contentPanel.IsFloating)
				{
					contentPanel.Float(false);
					return;
				}
				contentPanel.Show(GetLayoutPanel(contentPanel.Location), false);
			}
		}
		
		[CommandHandler]
		public void ShowWithOthers(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
				contentPanel.Show(GetLayoutPanel(contentPanel.Location), true);
		}
		
		[CommandHandler]
		public void Toggle(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
			{
				if (contentPanel.IsVisible)
					contentPanel.Hide();
				else
					contentPanel.Show(GetLayoutPanel(contentPanel.Location), true);
			}
		}

		[CommandHandler]
		public void ChangeNavigationAction(object parameter)
		{
			// Accepts only a boxed PanelSelectorNavigationAction; any other value is traced as an
			// error and ignored.
			if (parameter is PanelSelectorNavigationAction)
				PanelSelectorNavigationAction = (PanelSelectorNavigationAction)parameter;
			else
				Trace.TraceError("Invalid parameter for ChangeNavigationAction: Expected a PanelSelectorNavigationAction");
		}

		[CommandHandler]
		public void Float(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
				contentPanel.Float(false);
		}
		
		[CommandHandler]
		public void Dock(object parameter)
		{
			var contentPanel = parameter as ContentPanel;
			if (contentPanel != null)
			{
				// Hides the panel, then clears IsFloating before showing, so it is shown again in
				// the layout panel for its Location.
				contentPanel.Hide();
				contentPanel.IsFloating = false;
				contentPanel.Show(GetLayoutPanel(contentPanel.Location), true);
			}
		}

		LayoutPanelViewModel GetLayoutPanel(string location)
		{
			// Returns null directly because a Dictionary does not accept null keys.
			if (location == null) return null;
			return layoutPanels.GetValueOrDefault(location);
		}
	}
}
