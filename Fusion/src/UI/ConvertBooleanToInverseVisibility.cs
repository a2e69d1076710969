/*
 * Maps true to a hidden state, and false or null to Visible.
 */
namespace Fusion.UI
{
  using System;
  using System.Windows;
  using System.Windows.Data;

  [ValueConversion(typeof(bool), typeof(Visibility))]
  [ValueConversion(typeof(bool?), typeof(Visibility))]
  public class ConvertBooleanToInverseVisibility : TwoWayValueConverter<bool?, Visibility>
  {
    public override Visibility Convert(bool? value, object parameter, System.Globalization.CultureInfo culture)
    {
      // The hidden state is the parameter when it is a Visibility value, otherwise Collapsed. Null
      // does not equal true, so it shows.
      return (value == true) ? ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed) : Visibility.Visible;
    }

    public override bool? ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only Visible converts back to false; Hidden and Collapsed both give true.
      return (value == Visibility.Visible) ? false : true;
    }
  }
}
