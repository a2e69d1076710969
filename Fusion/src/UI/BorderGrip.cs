/*
 * Adds a CornerRadius dependency property to Grip and points the default style key at BorderGrip,
 * so a theme style keyed on this type supplies its look.
 */
using System.Windows;

namespace Fusion.UI
{
    public class BorderGrip : Grip
    {
        /// <summary>
        /// Defaults to a zero CornerRadius and has no change callback, so it only matters where a
        /// style or template reads it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(BorderGrip), new PropertyMetadata(default(CornerRadius)));

        static BorderGrip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BorderGrip),
                new FrameworkPropertyMetadata(typeof(BorderGrip)));
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
