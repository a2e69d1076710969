/*
 * Visible only when the value is null. Otherwise it gives Collapsed, or the parameter when that is
 * a Visibility value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  [ValueConversion(typeof(object), typeof(Visibility))]
  public class ConvertObjectIsNullToVisibility : ValueConverter<object, Visibility>
  {
    public override Visibility Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (value == null) ? Visibility.Visible : ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed);
    }
  }
}
