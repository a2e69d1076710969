/*
 * Turns a colour into a SolidColorBrush and reuses one brush per distinct colour. A null colour
 * maps to the brush for Transparent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Fusion.UI
{
  [ValueConversion(typeof(Color), typeof(SolidColorBrush))]
  [ValueConversion(typeof(Color?), typeof(SolidColorBrush))]
  public class ConvertColorToSolidColorBrush : ValueConverter<Color?, SolidColorBrush>
  {
    /// <summary>
    /// A shared static cache that only grows, holding one entry for each colour ever converted.
    /// </summary>
    static readonly Dictionary<Color, SolidColorBrush> ColorToSolidColorBrushCache = new Dictionary<Color, SolidColorBrush>();
    public override SolidColorBrush Convert(Color? value, object parameter, System.Globalization.CultureInfo culture)
    {
      // Freezing makes the brush unmodifiable, so one instance can be shared by every element that
      // binds the same colour.
      return ColorToSolidColorBrushCache.GetOrAdd(value ?? Colors.Transparent, x => { var brush = new SolidColorBrush(x); brush.Freeze(); return brush; });
    }
  }
}
