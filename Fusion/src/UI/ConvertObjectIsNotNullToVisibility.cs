/*
 * Visible for any non-null value. Null gives Collapsed, or the parameter instead when it is a
 * Visibility such as Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  [ValueConversion(typeof(object), typeof(Visibility))]
  public class ConvertObjectIsNotNullToVisibility : ValueConverter<object, Visibility>
  {
    public override Visibility Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (value != null) ? Visibility.Visible : ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed);
    }
  }
}
