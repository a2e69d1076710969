/*
 * Wraps content together with a bindable Text string and IsReadOnly flag, and points WPF at a
 * default style keyed to this type; any use of the two values is left to that style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fusion.UI
{
  public class ReadOnlyModeWrapper : ContentControl
  {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ReadOnlyModeWrapper));
    public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

    /// <summary>
    /// Registered without metadata, so IsReadOnly is false until set.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ReadOnlyModeWrapper));
    public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }

    static ReadOnlyModeWrapper()
    {
      // Without this override, the style of the ContentControl type would be looked up instead.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ReadOnlyModeWrapper), new FrameworkPropertyMetadata(typeof(ReadOnlyModeWrapper)));
    }
  }
}
