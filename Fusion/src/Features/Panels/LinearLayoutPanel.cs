/*
 * Lays out visible children in a single row or column. Measuring runs in two passes. Children with
 * an explicit size along the stacking axis are measured first, and their total is kept in
 * fixedSize. The space left over is then split evenly among the remaining children, whose count is
 * kept in uniformSizeCount. ArrangeOverride reuses both fields, so it relies on a measure pass
 * having run first; collapsed children are skipped throughout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Fusion.UI;

namespace Fusion.Features.Panels
{
	class LinearLayoutPanel : Panel
	{
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
			"Orientation", typeof(Orientation), typeof(LinearLayoutPanel),
			new PropertyMetadata(Orientation.Vertical));

		/// <summary>
		/// Inherited down the tree and read from the panel itself, so setting it on an ancestor
		/// makes nested panels give children the full cross-axis size.
		/// </summary>
		public static readonly DependencyProperty HasFixedSizeProperty =
			DependencyProperty.RegisterAttached("HasFixedSize", typeof(bool), typeof(LinearLayoutPanel),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Main-axis total of the explicitly sized children from the last measure; ArrangeOverride
		/// subtracts it from the final size.
		/// </summary>
		double fixedSize;
		/// <summary>
		/// Number of visible children with no explicit main-axis size, which share the leftover
		/// space.
		/// </summary>
		int uniformSizeCount;
		
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		
		public static bool GetHasFixedSize(DependencyObject element)
		{
			return (bool)element.GetValue(HasFixedSizeProperty);
		}

		public static void SetHasFixedSize(DependencyObject element, bool value)
		{
			element.SetValue(HasFixedSizeProperty, value);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var size = new Size(0, 0);
			// Starts with every non-collapsed child and is decremented for each explicitly sized
			// one, leaving only the auto-sized count.
			uniformSizeCount = InternalChildren.OfType<FrameworkElement>().Count(i => i.Visibility != Visibility.Collapsed);
			var hasFixedSize = GetHasFixedSize(this);
			foreach (FrameworkElement child in InternalChildren)
			{
				if (child.Visibility == Visibility.Collapsed) continue;
				if (Orientation == Orientation.Horizontal)
				{
					if (!double.IsNaN(child.Width))
					{
						var desiredHeight = child.GetDesiredHeight();
						child.Measure(new Size(availableSize.Width,
							GetMaximumSize(availableSize.Height, desiredHeight, hasFixedSize)));
						size.Width += child.DesiredSize.Width;
						size.Height = Math.Max(size.Height, GetPreferredSize(availableSize.Height, child.DesiredSize.Height,
							desiredHeight, hasFixedSize));
						--uniformSizeCount;
					}
				}
				else
				{
					if (!double.IsNaN(child.Height))
					{
						var desiredWidth = child.GetDesiredWidth();
						child.Measure(new Size(
							GetMaximumSize(availableSize.Width, desiredWidth, hasFixedSize), availableSize.Height));
						size.Height += child.DesiredSize.Height;
						size.Width = Math.Max(size.Width, GetPreferredSize(availableSize.Width,
							child.DesiredSize.Width, desiredWidth, hasFixedSize));
						--uniformSizeCount;
					}
				}
			}
			
			if (Orientation == Orientation.Horizontal)
			{
				// Shrinks the main-axis budget to one equal share: width 300, fixed children
				// totalling 100 and two auto children give (300 - 100) / 2 = 100 each; a negative
				// remainder is clamped to 0.
				if (uniformSizeCount > 0)
					availableSize.Width = Math.Max(0, availableSize.Width - size.Width) / uniformSizeCount;
				fixedSize = size.Width;
			}
			else
			{
				if (uniformSizeCount > 0)
					availableSize.Height = Math.Max(0, availableSize.Height - size.Height) / uniformSizeCount;
				fixedSize = size.Height;
			}
			
			foreach (FrameworkElement child in InternalChildren)
			{
				if (child.Visibility == Visibility.Collapsed) continue;
				if (Orientation == Orientation.Horizontal)
				{
					if (double.IsNaN(child.Width))
					{
						var desiredHeight = child.GetDesiredHeight();
						child.Measure(new Size(availableSize.Width,
							GetMaximumSize(availableSize.Height, desiredHeight, hasFixedSize)));
						size.Width += child.DesiredSize.Width;
						size.Height = Math.Max(size.Height, GetPreferredSize(availableSize.Height, child.DesiredSize.Height,
							desiredHeight, hasFixedSize));
					}
				}
				else
				{
					if (double.IsNaN(child.Height))
					{
						var desiredWidth = child.GetDesiredWidth();
						child.Measure(new Size(
							GetMaximumSize(availableSize.Width, desiredWidth, hasFixedSize), availableSize.Height));
						size.Height += child.DesiredSize.Height;
						size.Width = Math.Max(size.Width, GetPreferredSize(availableSize.Width,
							child.DesiredSize.Width, desiredWidth, hasFixedSize));
					}
				}
			}

			return size;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// Recomputed from the final size rather than the measured share, so auto-sized
			// children absorb any gained or lost space; the result is clamped to 0 when fixed
			// children overflow.
			double uniformSize = 0;
			if (uniformSizeCount > 0)
			{
				if (Orientation == Orientation.Horizontal)
					uniformSize = (finalSize.Width - fixedSize) / uniformSizeCount;
				else
					uniformSize = (finalSize.Height - fixedSize) / uniformSizeCount;
				uniformSize = Math.Max(0, uniformSize);
			}
			
			double offset = 0;
			foreach (FrameworkElement child in InternalChildren)
			{
				if (child.Visibility == Visibility.Collapsed) continue;
				double arrangeSize;
				if (Orientation == Orientation.Horizontal)
				{
					// Explicitly sized children keep their measured size; every child spans the
					// whole cross axis and starts where the previous one ended.
					arrangeSize = double.IsNaN(child.Width) ? uniformSize : child.DesiredSize.Width;
					child.Arrange(new Rect(offset, 0, arrangeSize, finalSize.Height));
				}
				else
				{
					arrangeSize = double.IsNaN(child.Height) ? uniformSize : child.DesiredSize.Height;
					child.Arrange(new Rect(0, offset, finalSize.Width, arrangeSize));
				}
				offset += arrangeSize;
			}

			return finalSize;
		}

		/// <summary>
		/// Cross-axis constraint for measuring a child. A desired value up to 1.0 is a fraction of
		/// the available size (0.5 of 200 gives 100), and a larger value is an absolute size capped
		/// at the available size. NaN or HasFixedSize gives the full size.
		/// </summary>
		static double GetMaximumSize(double maximum, double desired, bool preferMaximum)
		{
			if (preferMaximum)
				return maximum;
			if (double.IsNaN(desired))
				return maximum;
			if (desired <= 1.0)
				return maximum * desired;
			return Math.Min(maximum, desired);
		}

		/// <summary>
		/// Cross-axis size the child adds to the panel's size, using the same rules as
		/// GetMaximumSize except that with no desired value the child's measured size is used,
		/// capped at the available size.
		/// </summary>
		static double GetPreferredSize(double maximum, double natural, double desired, bool preferMaximum)
		{
			if (preferMaximum)
				return maximum;
			if (double.IsNaN(desired))
				return Math.Min(maximum, natural);
			if (desired <= 1.0)
				return maximum * desired;
			return Math.Min(maximum, desired);
		}
	}
}
