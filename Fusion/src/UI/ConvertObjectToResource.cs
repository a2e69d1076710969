/*
 * Returns the application resource keyed by the value, or the value itself when no resource is
 * found or there is no application.
 */
using System;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertObjectToResource : ValueConverter<object, object>
  {
    public override object Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (Application.Current != null) ? (Application.Current.TryFindResource(value ?? string.Empty) ?? value) : value;
    }
  }
}
