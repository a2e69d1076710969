/*
 * Returns true only for null. Any other value, even false, zero or an empty string, gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  [ValueConversion(typeof(object), typeof(bool))]
  public class ConvertObjectIsNullToBoolean : ValueConverter<object, bool>
  {
    public override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (value == null);
    }
  }
}
