/*
 * A FormattedTextBox for Angle values that formats and parses through its Formatter, falling back
 * to AngleFormatter.Default when none is set, and that uses a default style keyed to its own type.
 */
using System.Windows;

namespace Fusion.UI
{
  public class AngleTextBox : FormattedTextBox<Angle, Fusion.Formatting.AngleFormatter>
  {
    static AngleTextBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(AngleTextBox), new FrameworkPropertyMetadata(typeof(AngleTextBox)));
    }

    protected override string ToString(object value)
    {
      return (Formatter ?? Fusion.Formatting.AngleFormatter.Default).ToString(value);
    }

    protected override bool TryParse(string text, out object value)
    {
      return (this.Formatter ?? Fusion.Formatting.AngleFormatter.Default).TryParse(text, out value);
    }
  }
}
