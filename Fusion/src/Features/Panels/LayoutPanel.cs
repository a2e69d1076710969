/*
 * The docking area at one window edge (Edge), as a panel view shows it: the content panels of its
 * LayoutPanelViewModel (the DataContext) in a LinearLayoutPanel, stacked vertically at the left and
 * right edges and horizontally at the top and bottom, and a grip on the inner side that sets the
 * view model's FixedSize. It is shown while the view model IsVisible and has a visible panel; being
 * shown from outside (Visibility) sets IsVisible. It passes itself to its content panels through
 * the inherited ContentPanel.LayoutPanel property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Fusion.UI;

namespace Fusion.Features.Panels
{
	class LayoutPanel : DockPanel
	{
		public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register(
			"Edge", typeof(Dock), typeof(LayoutPanel),
			new PropertyMetadata(Dock.Right, (d, e) => ((LayoutPanel)d).OnEdgeChanged()));

		static readonly DependencyPropertyKey OrientationPropertyKey = DependencyProperty.RegisterReadOnly(
			"Orientation", typeof(Orientation), typeof(LayoutPanel),
			new PropertyMetadata(Orientation.Vertical));

		public static readonly DependencyProperty OrientationProperty = OrientationPropertyKey.DependencyProperty;

		static readonly List<LayoutPanel> layoutPanels = new List<LayoutPanel>();

		readonly Grip grip = new Grip { Background = System.Windows.Media.Brushes.Transparent };
		readonly ItemsControl items = new ItemsControl { Focusable = false };
		LayoutPanelViewModel viewModel;
		bool updating;

		public LayoutPanel()
		{
			ContentPanel.SetLayoutPanel(this, this);

			var itemsPanel = new FrameworkElementFactory(typeof(LinearLayoutPanel));
			itemsPanel.SetBinding(LinearLayoutPanel.OrientationProperty, new Binding("Orientation")
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(LayoutPanel), 1)
			});
			items.ItemsPanel = new ItemsPanelTemplate(itemsPanel);

			grip.DragDelta += OnGripDragDelta;
			Children.Add(grip);
			Children.Add(items);
			OnEdgeChanged();

			DataContextChanged += (s, e) => SetViewModel(DataContext as LayoutPanelViewModel);
			Loaded += (s, e) => { if (!layoutPanels.Contains(this)) layoutPanels.Add(this); };
			Unloaded += (s, e) => layoutPanels.Remove(this);
		}

		/// <summary>
		/// The layout panels that are loaded.
		/// </summary>
		public static IEnumerable<LayoutPanel> LayoutPanels
		{
			get { return layoutPanels.ToArray(); }
		}

		public Dock Edge
		{
			get { return (Dock)GetValue(EdgeProperty); }
			set { SetValue(EdgeProperty, value); }
		}

		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
		}

		public LayoutPanelViewModel ViewModel
		{
			get { return viewModel; }
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == VisibilityProperty && !updating && viewModel != null)
				viewModel.IsVisible = (Visibility)e.NewValue == Visibility.Visible;
		}

		void OnEdgeChanged()
		{
			var vertical = Edge == Dock.Left || Edge == Dock.Right;
			SetValue(OrientationPropertyKey, vertical ? Orientation.Vertical : Orientation.Horizontal);
			// the grip sits on the inner side, away from the window edge
			SetDock(grip, Edge == Dock.Left ? Dock.Right : Edge == Dock.Right ? Dock.Left : Edge == Dock.Top ? Dock.Bottom : Dock.Top);
			grip.Width = vertical ? 5 : double.NaN;
			grip.Height = vertical ? double.NaN : 5;
			grip.Cursor = vertical ? Cursors.SizeWE : Cursors.SizeNS;
			Update();
		}

		void OnGripDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (viewModel == null)
				return;
			double size;
			switch (Edge)
			{
				case Dock.Left: size = ActualWidth + e.HorizontalChange; break;
				case Dock.Right: size = ActualWidth - e.HorizontalChange; break;
				case Dock.Top: size = ActualHeight + e.VerticalChange; break;
				default: size = ActualHeight - e.VerticalChange; break;
			}
			viewModel.FixedSize = Math.Max(0, size);
		}

		void SetViewModel(LayoutPanelViewModel value)
		{
			if (viewModel != null)
				viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			viewModel = value;
			items.ItemsSource = viewModel != null ? viewModel.ContentPanels : null;
			if (viewModel != null)
				viewModel.PropertyChanged += OnViewModelPropertyChanged;
			Update();
		}

		void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Update();
		}

		void Update()
		{
			if (viewModel == null)
				return;
			updating = true;
			try
			{
				Visibility = viewModel.IsVisible && viewModel.HasVisibleItems ? Visibility.Visible : Visibility.Collapsed;
			}
			finally
			{
				updating = false;
			}
			if (Orientation == Orientation.Vertical)
			{
				Width = viewModel.FixedSize;
				ClearValue(HeightProperty);
			}
			else
			{
				Height = viewModel.FixedSize;
				ClearValue(WidthProperty);
			}
			LinearLayoutPanel.SetHasFixedSize(this, !double.IsNaN(viewModel.FixedSize));
		}
	}
}
