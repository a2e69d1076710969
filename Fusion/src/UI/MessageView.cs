/*
 * Holds the contents of a message as bindable values: a title, body text, an icon string, a
 * collection of buttons, and strings for the default and cancel buttons. Each value is a
 * dependency property with no default value, so it reads null until it is set. The class has no
 * logic of its own and draws nothing itself, so how these values are shown is left to a template.
 */
namespace Fusion.UI
{
  using System.Collections;
  using System.Windows;
  using System.Windows.Controls;

  public class MessageView : Control
  {
    public static readonly DependencyProperty TitleProperty   = DependencyProperty.Register("Title"         , typeof(string), typeof(MessageView));
    public static readonly DependencyProperty TextProperty    = DependencyProperty.Register("Text"          , typeof(string), typeof(MessageView));
    public static readonly DependencyProperty IconProperty    = DependencyProperty.Register("Icon"          , typeof(string), typeof(MessageView));
    /// <summary>
    /// Buttons is typed as IEnumerable, so any sequence can be assigned. The class neither
    /// enumerates it nor watches it for changes.
    /// </summary>
    public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons"       , typeof(IEnumerable), typeof(MessageView));
    /// <summary>
    /// DefaultButton and CancelButton are plain strings. Nothing here checks that they match an
    /// entry in Buttons.
    /// </summary>
    static public readonly DependencyProperty DefaultButtonProperty = DependencyProperty.Register("DefaultButton", typeof(string), typeof(MessageView));
    static public readonly DependencyProperty CancelButtonProperty  = DependencyProperty.Register("CancelButton" , typeof(string), typeof(MessageView));
    
    /// <summary>
    /// These wrappers only forward to GetValue and SetValue. Bindings and styles set the dependency
    /// property directly, so logic added to a setter would be bypassed.
    /// </summary>
    public string    Title         { get { return (string)GetValue(TitleProperty)  ; } set { SetValue(TitleProperty, value); } }
    public string    Text          { get { return (string)GetValue(TextProperty)   ; } set { SetValue(TextProperty, value); } }
    public string    Icon          { get { return (string)GetValue(IconProperty)   ; } set { SetValue(IconProperty, value); } }
    public IEnumerable Buttons     { get { return (IEnumerable)GetValue(ButtonsProperty); } set { SetValue(ButtonsProperty, value); } }
    public string    DefaultButton { get { return (string)GetValue(DefaultButtonProperty); } set { SetValue(DefaultButtonProperty, value); } }
    public string    CancelButton  { get { return (string)GetValue(CancelButtonProperty) ; } set { SetValue(CancelButtonProperty , value); } }
  }
}
