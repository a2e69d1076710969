/*
 * Lays out children like a WrapPanel, but when ItemStretch is not None it first gives every child
 * one shared size along the wrap direction. Each measure pass measures all children and takes the
 * largest finite desired width (horizontal) or height (vertical). With UniformStretchToFit, that
 * size is widened so that a whole number of items fills the available length. The result is
 * written into ItemWidth or ItemHeight, which the base WrapPanel then applies to every child.
 */
namespace Fusion.UI
{
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;

  public class UniformWrapPanel : WrapPanel
  {
    /// <summary>
    /// The field is named ItemtStretchProperty but is registered as "ItemStretch". AffectsMeasure
    /// makes each change queue a new measure pass.
    /// </summary>
    public static readonly DependencyProperty ItemtStretchProperty = DependencyProperty.Register("ItemStretch", typeof(ItemStretch), typeof(UniformWrapPanel), new FrameworkPropertyMetadata(ItemStretch.None, FrameworkPropertyMetadataOptions.AffectsMeasure, ItemStretchChanged));
    public ItemStretch ItemStretch { get { return (ItemStretch)GetValue(ItemtStretchProperty); } set { SetValue(ItemtStretchProperty, value); } }

    protected override Size MeasureOverride(Size availableSize)
    {
      // With no children, or with None, ItemWidth and ItemHeight are left untouched, so any size
      // written earlier stays.
      if ((this.Children.Count > 0) && (ItemStretch != ItemStretch.None))
      {
        if (this.Orientation == Orientation.Horizontal)
        {
          UpdateItemWidth(availableSize);
        }
        else
        {
          UpdateItemHeight(availableSize);
        }
      }
      return base.MeasureOverride(availableSize);
    }

    /// <summary>
    /// Resets the size along the current orientation to NaN (automatic) so that a leftover uniform
    /// size is dropped. The measure pass that follows sets the size again if it is still needed.
    /// </summary>
    private static void ItemStretchChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var panel = sender as UniformWrapPanel;
      if (panel != null)
      {
        if (panel.Orientation == Orientation.Horizontal) 
          panel.ItemWidth = double.NaN;
        else
          panel.ItemHeight = double.NaN;
      }
    }

    private void UpdateItemWidth(Size availableSize)
    {
      double itemWidth = 0;
      foreach (UIElement item in this.Children.OfType<UIElement>())
      {
        // Children are measured against the full available size here; the base measure then
        // measures them again using the new ItemWidth.
        item.Measure(availableSize);
        // Infinite or NaN widths are skipped. If no child gives a finite width, itemWidth stays 0,
        // and that 0 is what gets written.
        if (!double.IsInfinity(item.DesiredSize.Width) && !double.IsNaN(item.DesiredSize.Width))
        {
          itemWidth = Math.Max(item.DesiredSize.Width, itemWidth);
        }
      }

      // Example: available width 500 and widest child 120 give count 4, so each item is 125 wide.
      // With only 2 children, count 4 exceeds 2, so each item is 250 wide. An infinite available
      // width keeps the widest child's width.
      if (ItemStretch == ItemStretch.UniformStretchToFit)
      {
        if (!double.IsNaN(itemWidth) && !double.IsInfinity(itemWidth) &&
            !double.IsNaN(availableSize.Width) && !double.IsInfinity(availableSize.Width))
        {
          // Guards the division. A count of 0, when the widest child is wider than the space,
          // keeps the widest width.
          if (itemWidth > 0)
          {
            var count = (int)(availableSize.Width / itemWidth);
            if (count > 0)
            {
              if (count <= this.Children.Count)
              {
                itemWidth = availableSize.Width / count;
              }
              else
              {
                itemWidth = availableSize.Width / this.Children.Count;
              }
            }
          }
        }
      }

      // The size is written only when it differs, so a settled size causes no further property
      // change.
      if (this.ItemWidth != itemWidth)
      {
        this.ItemWidth = itemWidth;
      }
    }

    /// <summary>
    /// Mirrors UpdateItemWidth for vertical orientation, using heights in place of widths.
    /// </summary>
    private void UpdateItemHeight(Size availableSize)
    {
      double itemHeight = 0;
      foreach (UIElement item in this.Children.OfType<UIElement>())
      {
        item.Measure(availableSize);
        if (!double.IsInfinity(item.DesiredSize.Height) && !double.IsNaN(item.DesiredSize.Height))
        {
          itemHeight = Math.Max(item.DesiredSize.Height, itemHeight);
        }
      }

      if (this.ItemStretch == ItemStretch.UniformStretchToFit)
      {
        if (!double.IsNaN(itemHeight) && !double.IsInfinity(itemHeight) &&
            !double.IsNaN(availableSize.Height) && !double.IsInfinity(availableSize.Height))
        {
          if (itemHeight > 0)
          {
            var count = (int)(availableSize.Height / itemHeight);
            if (count > 0)
            {
              if (count <= this.Children.Count)
              {
                itemHeight = availableSize.Height / count;
              }
              else
              {
                itemHeight = availableSize.Height / this.Children.Count;
              }
            }
          }
        }
      }

      if (this.ItemHeight != itemHeight)
      {
        this.ItemHeight = itemHeight;
      }
    }
  }
}
