/*
 * Shows an element only for true. False and null both map to Collapsed, or to the parameter when
 * it is a Visibility such as Hidden.
 */
namespace Fusion.UI
{
  using System;
  using System.Windows;
  using System.Windows.Data;

  [ValueConversion(typeof(bool), typeof(Visibility))]
  [ValueConversion(typeof(bool?), typeof(Visibility))]
  public class ConvertBooleanToVisibility : TwoWayValueConverter<bool?, Visibility>
  {
    public override Visibility Convert(bool? value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (value == true) ? Visibility.Visible : ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed);
    }

    public override bool? ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only Visible converts back to true; Hidden and Collapsed both give false.
      return (value == Visibility.Visible);
    }
  }
}
