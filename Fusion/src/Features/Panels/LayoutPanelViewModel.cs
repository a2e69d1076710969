/*
 * View model of one docking area (a location such as Panels.RightPanels): the content panels
 * docked there in order, each shown or hidden, whether the area is shown, and its fixed size
 * across the window edge (NaN while it sizes to its content). The LayoutPanel of the area's view
 * presents it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Fusion.Features.Panels
{
	class LayoutPanelViewModel : ViewModel
	{
		static readonly DependencyPropertyDescriptor VisibilityDescriptor =
			DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(ContentPanel));

		readonly ObservableCollection<ContentPanel> contentPanels = new ObservableCollection<ContentPanel>();
		bool isVisible = true;
		double fixedSize = double.NaN;

		public IEnumerable<ContentPanel> ContentPanels
		{
			get { return contentPanels; }
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set { SetValue(ref isVisible, value); }
		}

		public double FixedSize
		{
			get { return fixedSize; }
			set { SetValue(ref fixedSize, value); }
		}

		public bool HasVisibleItems
		{
			get { return contentPanels.Any(i => i.Visibility == Visibility.Visible); }
		}

		/// <summary>
		/// Docks the panel here, at the end, unless it is already here, and shows it.
		/// </summary>
		public void Add(ContentPanel contentPanel)
		{
			if (!contentPanels.Contains(contentPanel))
			{
				contentPanels.Add(contentPanel);
				VisibilityDescriptor.AddValueChanged(contentPanel, OnContentPanelVisibilityChanged);
			}
			contentPanel.Visibility = Visibility.Visible;
			RaisePropertyChanged("HasVisibleItems");
		}

		public void Remove(ContentPanel contentPanel)
		{
			if (contentPanels.Remove(contentPanel))
			{
				VisibilityDescriptor.RemoveValueChanged(contentPanel, OnContentPanelVisibilityChanged);
				RaisePropertyChanged("HasVisibleItems");
			}
		}

		public void RemoveAll()
		{
			foreach (var contentPanel in contentPanels.ToArray())
				Remove(contentPanel);
		}

		/// <summary>
		/// Hides the panel and keeps it docked here.
		/// </summary>
		public void Hide(ContentPanel contentPanel)
		{
			if (contentPanels.Contains(contentPanel))
				contentPanel.Visibility = Visibility.Collapsed;
		}

		public void HideAll()
		{
			foreach (var contentPanel in contentPanels)
				Hide(contentPanel);
		}

		void OnContentPanelVisibilityChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged("HasVisibleItems");
		}
	}
}
