/*
 * Returns the smallest bound value, skipping nulls. All-null or no values give null.
 */
using System;
using System.Linq;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertDoublesToMin : MultiValueConverter<double?, double?>
  {
    public override double? Convert(double?[] values, object parameter, System.Globalization.CultureInfo culture)
    {
      return values.Min();
    }
  }
}
