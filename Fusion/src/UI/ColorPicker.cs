/*
 * Implements a templated color picker that keeps its Color dependency property and three pixel
 * positions in step: a vertical hue offset, a saturation/value point in a square sample, and a
 * horizontal alpha offset. OnApplyTemplate looks up the named template parts, stores the display
 * rectangles and indicator canvases, and wires mouse and touch capture on the hit targets. Pointer
 * input flows through DragSliders, which clamps the position, moves the matching indicator and
 * rebuilds Color through SelectedColorChanged. Outside changes to Color flow the other way through
 * CheckAllSliders, which converts RGB to HSV and repositions every indicator. The selecting flag
 * stops the picker's own writes from starting that reverse pass, and positions are recomputed on
 * Loaded and SizeChanged because they are in pixels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Fusion.UI
{
    /// <summary>
    /// The hue and alpha targets report positions relative to their monitor rectangles, so a target
    /// offset from its monitor would shift the reading.
    /// </summary>
    [TemplatePart(Name = ElementHueMonitor, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementHueTarget, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementHueSelector, Type = typeof(Canvas))]

    [TemplatePart(Name = ElementColorSample, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementColorSampleSelector, Type = typeof(Canvas))]

    [TemplatePart(Name = ElementAlphaMonitor, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementAlphaTarget, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementAlphaSelector, Type = typeof(Canvas))]

    [TemplatePart(Name = ElementInitialColorView, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementSelectedColorView, Type = typeof(Rectangle))]
    public sealed class ColorPicker : Control
    {
        // Using a DependencyProperty as the backing store for Color.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker), new PropertyMetadata(
                Colors.White, OnColorPropertyChanged));

        private const string ElementHueMonitor = "PART_HueMonitor";

        private const string ElementHueTarget = "PART_HueTarget";

        private const string ElementHueSelector = "PART_HueSelector";

        private const string ElementColorSample = "PART_ColorSample";

        private const string ElementColorSampleSelector = "PART_SampleSelector";

        private const string ElementAlphaMonitor = "PART_AlphaMonitor";

        private const string ElementAlphaTarget = "PART_AlphaTarget";

        private const string ElementAlphaSelector = "PART_AlphaSelector";

        private const string ElementSelectedColorView = "PART_SelectedColorView";

        private const string ElementInitialColorView = "PART_InitialColorView";

        /// <summary>
        /// Pixel offset down the hue monitor, kept within 0..ActualHeight by DragSliders; the top
        /// maps to 0° and the full height to 360°.
        /// </summary>
        private double hue;

        /// <summary>
        /// Pixel point in the color sample: X grows with saturation and Y grows as value falls, so
        /// the top-right corner is full saturation and full value.
        /// </summary>
        private Point saturation;

        /// <summary>
        /// Pixel offset along the alpha monitor; the full width maps to alpha 255.
        /// </summary>
        private double alpha;

        private Rectangle hueSlider;

        private Rectangle saturationSlider;

        private Rectangle alphaSlider;

        private Canvas hueIndicator;

        private Canvas saturationIndicator;

        private Canvas alphaIndicator;

        private Rectangle initialColorView;

        private Rectangle selectedColorView;

        /// <summary>
        /// Whichever of these three flags is set decides which slider DragSliders updates; each is
        /// set from the capture result on press and cleared on release.
        /// </summary>
        private bool hueMouseCaptured;

        private bool saturationMouseCaptured;

        private bool alphaMouseCaptured;

        /// <summary>
        /// True only while SelectedColorChanged writes Color, so OnColorPropertyChanged can tell
        /// the picker's own writes from outside ones.
        /// </summary>
        private bool selecting;

        /// <summary>
        /// Initializes the <see cref="ColorPicker"/> class.
        /// </summary>
        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ColorPicker),
                new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            // SetCurrentValue changes the value without replacing a binding or style setter on
            // ColorProperty, so dragging updates Color while a two-way binding stays in place.
            set { SetCurrentValue(ColorProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes
        /// (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The monitor only serves as the coordinate frame and size reference; it gets no input
            // handlers.
            this.TemplatedPart<Rectangle>(ElementHueMonitor, rectangle => { hueSlider = rectangle; });

            this.TemplatedPart<Rectangle>(ElementHueTarget, rectangle =>
            {
                rectangle.MouseLeftButtonDown += (s, e) =>
                {
                    // The flag takes the result of CaptureMouse, so if capture fails no drag
                    // starts and later moves are ignored.
                    hueMouseCaptured = rectangle.CaptureMouse();
                    DragSliders(e.GetPosition(hueSlider));
                };

                rectangle.MouseLeftButtonUp += (s, e) =>
                {
                    rectangle.ReleaseMouseCapture();
                    hueMouseCaptured = false;
                };

                // Moves arrive whether or not a button is held; DragSliders ignores them unless a
                // capture flag is set.
                rectangle.MouseMove += (s, e) => DragSliders(e.GetPosition(hueSlider));

                // Touch mirrors the mouse handlers, capturing the specific TouchDevice that went
                // down.
                rectangle.TouchDown += (s, e) =>
                {
                    hueMouseCaptured = rectangle.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint(hueSlider).Position);
                };

                rectangle.TouchUp += (s, e) =>
                {
                    rectangle.ReleaseTouchCapture(e.TouchDevice);
                    hueMouseCaptured = false;
                };
            });

            this.TemplatedPart<Canvas>(ElementHueSelector, canvas => { hueIndicator = canvas; });

            this.TemplatedPart<Rectangle>(ElementColorSample, rectangle =>
            {
                saturationSlider = rectangle;

                saturationSlider.MouseLeftButtonDown += (s, e) =>
                {
                    saturationMouseCaptured = saturationSlider.CaptureMouse();
                    // The sample is its own coordinate frame, so positions are taken relative to
                    // the sender.
                    DragSliders(e.GetPosition((UIElement)s));
                };

                saturationSlider.MouseLeftButtonUp += (s, e) =>
                {
                    saturationSlider.ReleaseMouseCapture();
                    saturationMouseCaptured = false;
                };

                saturationSlider.MouseMove += (s, e) => DragSliders(e.GetPosition((UIElement)s));

                saturationSlider.TouchDown += (s, e) =>
                {
                    saturationMouseCaptured = saturationSlider.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint((UIElement)s).Position);
                };

                saturationSlider.TouchUp += (s, e) =>
                {
                    saturationSlider.ReleaseTouchCapture(e.TouchDevice);
                    saturationMouseCaptured = false;
                };
            });

            this.TemplatedPart<Canvas>(ElementColorSampleSelector, canvas => { saturationIndicator = canvas; });

            this.TemplatedPart<Rectangle>(ElementAlphaMonitor, rectangle => { alphaSlider = rectangle; });

            this.TemplatedPart<Rectangle>(ElementAlphaTarget, rectangle =>
            {
                rectangle.MouseLeftButtonDown += (s, e) =>
                {
                    alphaMouseCaptured = rectangle.CaptureMouse();
                    DragSliders(e.GetPosition(alphaSlider));
                };

                rectangle.MouseLeftButtonUp += (s, e) =>
                {
                    rectangle.ReleaseMouseCapture();
                    alphaMouseCaptured = false;
                };

                rectangle.MouseMove += (s, e) => DragSliders(e.GetPosition(alphaSlider));

                rectangle.TouchDown += (s, e) =>
                {
                    alphaMouseCaptured = rectangle.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint(alphaSlider).Position);
                };

                rectangle.TouchUp += (s, e) =>
                {
                    rectangle.ReleaseTouchCapture(e.TouchDevice);
                    alphaMouseCaptured = false;
                };
            });

            this.TemplatedPart<Canvas>(ElementAlphaSelector, canvas => { alphaIndicator = canvas; });

            this.TemplatedPart<Rectangle>(ElementSelectedColorView, rectangle =>
            {
                selectedColorView = rectangle;
            });

            this.TemplatedPart<Rectangle>(ElementInitialColorView, rectangle =>
            {
                initialColorView = rectangle;

                // Filled once with Color as it stands when the template is applied; nothing here
                // updates it afterwards, so it keeps the starting color.
                initialColorView.Fill = new SolidColorBrush(Color);
            });

            // Positions need real ActualWidth and ActualHeight values, so they are rebuilt from
            // Color once loaded and after every resize.
            Loaded += (sender, args) => CheckAllSliders();
            SizeChanged += (sender, args) => CheckAllSliders();

            TouchDown += (s, e) => { IsEnabled = true; };
        }

        /// <summary>
        /// Called when [color property changed].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnColorPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var picker = element as ColorPicker;

            // Skipped while the picker writes Color itself; otherwise the RGB-to-HSV round trip
            // would move the indicators under the pointer, for example snapping hue to 0° whenever
            // a gray is picked.
            if (!picker.selecting)
            {
                picker.CheckAllSliders();
            }
        }

        /// <summary>
        /// Drags the sliders.
        /// </summary>
        /// <param name="point">The point.</param>
        private void DragSliders(Point point)
        {
            // Only one branch runs, checked hue first, then saturation, then alpha.
            if (hueMouseCaptured)
            {
                // With ActualHeight 200, a Y of -15 becomes 0 and a Y of 250 becomes 200, so
                // dragging past the ends pins hue at 0° or 360°.
                hue = Math.Max(0, Math.Min(point.Y, hueSlider.ActualHeight));

                HueChanged();
                SelectedColorChanged();
            }
            else if (saturationMouseCaptured)
            {
                saturation.X = Math.Max(0, Math.Min(point.X, saturationSlider.ActualWidth));
                saturation.Y = Math.Max(0, Math.Min(point.Y, saturationSlider.ActualHeight));

                SaturationChanged();
                SelectedColorChanged();
            }
            else if (alphaMouseCaptured)
            {
                alpha = Math.Max(0, Math.Min(point.X, alphaSlider.ActualWidth));

                AlphaChanged();
                SelectedColorChanged();
            }
        }

        /// <summary>
        /// Checks all sliders.
        /// </summary>
        private void CheckAllSliders()
        {
            // Before loading, the parts have no layout size for the pixel math to use.
            if (IsLoaded)
            {
                var hsv = Hsv.ConvertRgbToHsv(Color);

                // Hue 180° on a 200-pixel monitor gives 100.
                hue = hsv.Hue / 360 * hueSlider.ActualHeight;
                // Value is inverted onto Y, so value 1 lands at the top and value 0 at the bottom.
                saturation.Y = (1 - hsv.Value) * saturationSlider.ActualHeight;
                saturation.X = hsv.Saturation * saturationSlider.ActualWidth;
                // Alpha 128 on a 100-pixel-wide monitor gives about 50.2, computed in double
                // because ActualWidth is double.
                alpha = (Color.A * alphaSlider.ActualWidth) / 255;

                HueChanged();
                SaturationChanged();
                AlphaChanged();
                // Writes Color back with selecting set, so the color settles on the one rebuilt
                // from the positions without re-entering this method.
                SelectedColorChanged();
            }
        }

        /// <summary>
        /// Hues the changed.
        /// </summary>
        private void HueChanged()
        {
            if (!double.IsNaN(hue))
            {
                // Subtracting half the indicator height centres it on the hue position.
                hueIndicator.SetValue(Canvas.TopProperty, hue - hueIndicator.ActualHeight / 2);

                // The sample shows the fully saturated hue: the offset is rescaled to 0..255 for
                // GetColorFromPosition, so the middle of the monitor gives cyan.
                saturationSlider.Fill = new SolidColorBrush(Hsv.GetColorFromPosition(hue / hueSlider.ActualHeight * 255));
            }
        }

        /// <summary>
        /// Saturations the changed.
        /// </summary>
        private void SaturationChanged()
        {
            if (!double.IsNaN(saturation.X) && !double.IsNaN(saturation.Y))
            {
                // Both offsets are reduced by half the indicator size so it is centred on the
                // chosen point.
                saturationIndicator.SetValue(Canvas.LeftProperty, saturation.X - saturationIndicator.ActualWidth / 2);
                saturationIndicator.SetValue(Canvas.TopProperty, saturation.Y - saturationIndicator.ActualHeight / 2);
            }
        }

        /// <summary>
        /// Alphas the changed.
        /// </summary>
        private void AlphaChanged()
        {
            if (!double.IsNaN(alpha))
            {
                alphaIndicator.SetValue(Canvas.LeftProperty, alpha - alphaIndicator.ActualWidth / 2);
            }
        }

        /// <summary>
        /// Selecteds the color changed.
        /// </summary>
        private void SelectedColorChanged()
        {
            // The locals shadow the fields, which are read through this. Hue 50 of 200 pixels
            // gives 90°, and a point (75, 25) in a 100 by 100 sample gives saturation 0.75 and
            // value 0.75.
            var hue = this.hue / hueSlider.ActualHeight * 360;
            var saturation = this.saturation.X / saturationSlider.ActualWidth;
            var value = 1.0 - this.saturation.Y / saturationSlider.ActualHeight;
            // Alpha 50 of 100 pixels gives 127.5, which Math.Round takes to the even value 128.
            var alpha = (byte)Math.Round((this.alpha / alphaSlider.ActualWidth) * 255);

            var rgb = Hsv.ConvertHsvToRgb(hue, saturation, value);

            // The alpha returned by ConvertHsvToRgb is dropped; only the alpha slider's value is
            // used.
            var color = Color.FromArgb(alpha, rgb.R, rgb.G, rgb.B);

            // Setting Color runs OnColorPropertyChanged synchronously, so the flag must be set
            // before the write to keep CheckAllSliders from recomputing the positions being
            // dragged.
            selecting = true;
            Color = color;
            selecting = false;
            // The alpha track is filled with the color as ConvertHsvToRgb returned it, without the
            // slider's alpha.
            alphaSlider.Fill = new SolidColorBrush(rgb);
            selectedColorView.Fill = new SolidColorBrush(color);
        }

        /// <summary>
        /// Immutable hue, saturation and value triple plus the static conversions the picker uses;
        /// Hue is in degrees from 0 up to 360, and Saturation and Value are fractions from 0 to 1.
        /// </summary>
        private class Hsv
        {
            private const byte Min = 0;

            private const byte Max = 255;

            private readonly double hue;

            private readonly double saturation;

            private readonly double value;


            private Hsv(double hue, double saturation, double value)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.value = value;
            }

            /// <summary>
            /// Gets the hue.
            /// </summary>
            public double Hue
            {
                get { return hue; }
            }

            /// <summary>
            /// Gets the saturation.
            /// </summary>
            public double Saturation
            {
                get { return saturation; }
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            public double Value
            {
                get { return value; }
            }

            /// <summary>
            /// Gets the color from position.
            /// </summary>
            /// <param name="position">The position.</param>
            public static Color GetColorFromPosition(double position)
            {
                // Scales the 0..255 input to 0..1530, six bands of 255: red to yellow, yellow to
                // green, green to cyan, cyan to blue, blue to magenta, magenta to red.
                position = position * 6;

                var farbintervall = position / 255;
                // The offset within the band drives the rising or falling channel; input 50 gives
                // 300, band 1, offset 45, returning (210, 255, 0).
                var offset = (byte)(position % 255);

                byte rising = offset;
                byte falling = (byte)(255 - offset);

                switch ((int)farbintervall)
                {
                    case 0:
                        return Color.FromArgb(255, 255, rising, 0);
                    case 1:
                        return Color.FromArgb(255, falling, 255, 0);
                    case 2:
                        return Color.FromArgb(255, 0, 255, rising);
                    case 3:
                        return Color.FromArgb(255, 0, falling, 255);
                    case 4:
                        return Color.FromArgb(255, rising, 0, 255);
                    case 5:
                        return Color.FromArgb(255, 255, 0, falling);
                    // Band 6 is reached at an input of exactly 255, where the offset is 0, giving
                    // pure red like the start of the wheel.
                    case 6:
                        return Color.FromArgb(255, 255, rising, 0);
                    // Any band index outside 0..6 yields transparent black.
                    default:
                        return Color.FromArgb(0, 0, 0, 0);
                }
            }

            /// <summary>
            /// Converts a tuple of hue, saturation, and value to a compatible color code.
            /// </summary>
            /// <param name="h">The hue (in degrees; 0 to 360).</param>
            /// <param name="s">The saturation (a fraction; 0 to 1).</param>
            /// <param name="v">The value (or brightness; a fraction; 0 to 1).</param>
            /// <returns>An <see cref="Color"/> object in RGB space.</returns>
            public static Color ConvertHsvToRgb(double h, double s, double v)
            {
                h = h / 360;

                if (s > 0)
                {
                    // 360° is the same hue as 0°; without the wrap, h of 1 would give sector 6 and
                    // fall to the transparent default.
                    if (h >= 1)
                    {
                        h = 0;
                    }

                    h = 6 * h;

                    // i is the sector and h - i the fraction f through it; b, c, d and e are v(1 -
                    // s), v(1 - s f), v(1 - s(1 - f)) and v as bytes. For 120°, s 1, v 1, h is
                    // 2.0, so i is 2 and the result is (0, 255, 0).
                    var i = (int)Math.Floor(h);
                    var b = (byte)Math.Round(255 * v * (1 - s));
                    var c = (byte)Math.Round(255 * v * (1 - (s * (h - i))));
                    var d = (byte)Math.Round(255 * v * (1 - (s * (1 - (h - i)))));
                    var e = (byte)Math.Round(255 * v);

                    switch (i)
                    {
                        case 0:
                            return Color.FromArgb(255, e, d, b);
                        case 1:
                            return Color.FromArgb(255, c, e, b);
                        case 2:
                            return Color.FromArgb(255, b, e, d);
                        case 3:
                            return Color.FromArgb(255, b, c, e);
                        case 4:
                            return Color.FromArgb(255, d, b, e);
                        case 5:
                            return Color.FromArgb(255, e, b, c);
                        // A negative hue gives a negative sector and lands here, yielding
                        // transparent black.
                        default:
                            return Color.FromArgb(0, 0, 0, 0);
                    }
                }

                // With no saturation the color is a gray of brightness v; v 0.5 gives 127.5,
                // rounded to even 128.
                var g = (byte)Math.Round(v * 255);

                return Color.FromArgb(255, g, g, g);
            }

            /// <summary>
            /// Converts a color from RGB space to HSV space.
            /// </summary>
            /// <param name="c">An <see cref="Color"/>.</param>
            /// <returns>A new instance of <see cref="Hsv"/>.</returns>
            public static Hsv ConvertRgbToHsv(Color c)
            {
                var rd = c.R/255.0;
                var gd = c.G/255.0;
                var bd = c.B/255.0;

                var max = Math.Max(rd, Math.Max(gd, bd));
                var min = Math.Min(rd, Math.Min(gd, bd));

                var hue = 0.0;

                // Grays, including black and white, have no defined hue and get 0.
                if (max.Equals(min))
                {
                    hue = 0;
                }
                else if (max.Equals(rd) && gd >= bd)
                {
                    hue = 60 * (gd - bd) / (max - min);
                }
                else if (max.Equals(rd) && gd < bd)
                {
                    // Adding 360 keeps red-dominant colors with more blue than green in 300..360
                    // instead of going negative; (255, 0, 128) gives about 330.
                    hue = 60 * (gd - bd) / (max - min) + 360;
                }
                else if (max.Equals(gd))
                {
                    // Green-dominant colors fall in 60..180 and blue-dominant ones in 180..300
                    // through these offsets.
                    hue = 60 * (bd - rd) / (max - min) + 120;
                }
                else if (max.Equals(bd))
                {
                    hue = 60 * (rd - gd) / (max - min) + 240;
                }

                // Black has max 0, so saturation is set to 0 instead of dividing by zero.
                var saturation = max.Equals(0.0) ? 0.0 : 1 - min / max;

                return new Hsv(hue, saturation, max);
            }
        }
    }
}
