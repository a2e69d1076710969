/*
 * Adds the bound values with nulls counted as zero, so all-null or no values give 0, not null.
 */
using System;
using System.Linq;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertDoublesToSum : MultiValueConverter<double?, double?>
  {
    public override double? Convert(double?[] values, object parameter, System.Globalization.CultureInfo culture)
    {
      return values.Sum();
    }
  }
}
