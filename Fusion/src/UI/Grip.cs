/*
 * A thumb that the user drags to move or resize something, drawn flat or beveled as GripStyle
 * says; its default style sits in Themes/Generic.xaml.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fusion.UI
{
    public class Grip : Thumb
    {
        public static readonly DependencyProperty GripStyleProperty = DependencyProperty.Register("GripStyle", typeof(GripStyle), typeof(Grip), new PropertyMetadata(GripStyle.Flat));

        static Grip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Grip),
                new FrameworkPropertyMetadata(typeof(Grip)));
        }

        public GripStyle GripStyle
        {
            get { return (GripStyle)GetValue(GripStyleProperty); }
            set { SetValue(GripStyleProperty, value); }
        }
    }
}
