/*
 * Text boxes that edit a typed value through a formatter. Each concrete subclass only chooses how
 * the value becomes text and back: it uses its Formatter or the type's default, and for lengths,
 * volumes and masses it uses Symbols or UnitSymbols.Default. The non-generic base holds the value
 * as an untyped, two-way bindable dependency property clamped to Minimum and Maximum, and rewrites
 * Text whenever Value, Formatter or Symbols change. It parses Text back into Value when focus
 * leaves, on Return, or whenever Text changes while the box is unfocused. The generic layer adds
 * typed accessors and the zero value used after a failed parse.
 */
namespace Fusion.UI
{
    using Fusion.Formatting;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A text box representation a double-precision floating-point value.
    /// </summary>
    public class DoubleTextBox : FormattedTextBox<double, DoubleFormatter>
    {
        /// <summary>
        /// Initializes the <see cref="DoubleTextBox" /> class.
        /// </summary>
        static DoubleTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleTextBox), new FrameworkPropertyMetadata(typeof(DoubleTextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            // A null Formatter falls back to the shared default, so the box works without
            // configuration; the other subclasses follow the same pattern.
            return (this.Formatter ?? DoubleFormatter.Default).ToString(value);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            // A failed parse returns false, which ConvertTextToValue turns into the OnParseFailure
            // behaviour.
            return (this.Formatter ?? DoubleFormatter.Default).TryParse(text, out value);
        }
    }

    /// <summary>
    /// A text box representation of a 32-bit signed integer.
    /// </summary>
    public class Int32TextBox : FormattedTextBox<int, Int32Formatter>
    {
        /// <summary>
        /// Initializes the <see cref="Int32TextBox" /> class.
        /// </summary>
        static Int32TextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32TextBox), new FrameworkPropertyMetadata(typeof(Int32TextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            return (this.Formatter ?? Int32Formatter.Default).ToString(value);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            return (this.Formatter ?? Int32Formatter.Default).TryParse(text, out value);
        }
    }

    /// <summary>
    /// A text box representation of a <see cref="Length" />.
    /// </summary>
    public class LengthTextBox : FormattedTextBox<Length, LengthFormatter>
    {
        /// <summary>
        /// Initializes the <see cref="LengthTextBox" /> class.
        /// </summary>
        static LengthTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LengthTextBox), new FrameworkPropertyMetadata(typeof(LengthTextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            // Length text carries unit symbols, taken from Symbols when set and from
            // UnitSymbols.Default otherwise. Parsing in the next method uses the same fallback, so
            // text and value are converted with one set of symbols.
            return (this.Formatter ?? LengthFormatter.Default).ToString(value, this.Symbols ?? UnitSymbols.Default);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            return (this.Formatter ?? LengthFormatter.Default).TryParse(text, this.Symbols ?? UnitSymbols.Default, out value);
        }
    }

    /// <summary>
    /// A text box representation of <see cref="Volume" />.
    /// </summary>
    public class VolumeTextBox : FormattedTextBox<Volume, VolumeFormatter>
    {
        /// <summary>
        /// Initializes the <see cref="VolumeTextBox" /> class.
        /// </summary>
        static VolumeTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VolumeTextBox), new FrameworkPropertyMetadata(typeof(VolumeTextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            return (this.Formatter ?? VolumeFormatter.Default).ToString(value, this.Symbols ?? UnitSymbols.Default);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            return (this.Formatter ?? VolumeFormatter.Default).TryParse(text, this.Symbols ?? UnitSymbols.Default, out value);
        }
    }

    /// <summary>
    /// A text box representing <see cref="Mass" />.
    /// </summary>
    public class MassTextBox : FormattedTextBox<Mass, MassFormatter>
    {
        /// <summary>
        /// Initializes the <see cref="MassTextBox" /> class.
        /// </summary>
        static MassTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MassTextBox), new FrameworkPropertyMetadata(typeof(MassTextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            return (this.Formatter ?? MassFormatter.Default).ToString(value, this.Symbols ?? UnitSymbols.Default);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            return (this.Formatter ?? MassFormatter.Default).TryParse(text, this.Symbols ?? UnitSymbols.Default, out value);
        }
    }

    /// <summary>
    /// A text box representing <see cref="TimeSpan" />.
    /// </summary>
    public class TimeSpanTextBox : FormattedTextBox<TimeSpan, TimeSpanFormatter>
    {
        /// <summary>
        /// Initializes the <see cref="TimeSpanTextBox" /> class.
        /// </summary>
        static TimeSpanTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanTextBox), new FrameworkPropertyMetadata(typeof(TimeSpanTextBox)));
        }

        /// <inheritdoc/>
        protected override string ToString(object value)
        {
            // Time spans are formatted without unit symbols, so Symbols has no effect on this box.
            return (this.Formatter ?? TimeSpanFormatter.Default).ToString(value);
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object value)
        {
            return (this.Formatter ?? TimeSpanFormatter.Default).TryParse(text, out value);
        }
    }

    /// <summary>
    /// Base-class of controls that implements specialized text-based user
    /// interfaces for numeric values.
    /// </summary>
    public abstract class FormattedTextBox : TextBox
    {
        /// <summary>
        /// Identifies the <see cref="Value" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(FormattedTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRepresentationChanged, CoerceValue));

        /// <summary>
        /// Identifies the <see cref="Maximum" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(object),
            typeof(FormattedTextBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Minimum" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(object),
            typeof(FormattedTextBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Formatter" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FormatterProperty = DependencyProperty.Register(
            "Formatter",
            typeof(IFormatter),
            typeof(FormattedTextBox),
            new PropertyMetadata(null, OnRepresentationChanged));

        /// <summary>
        /// Unit symbols for the length, volume and mass boxes; a change rewrites Text in the same
        /// way as a change of Value or Formatter.
        /// </summary>
        public static readonly DependencyProperty SymbolsProperty = DependencyProperty.Register(
            "Symbols",
            typeof(UnitSymbols),
            typeof(FormattedTextBox),
            new PropertyMetadata(null, OnRepresentationChanged));

        /// <summary>
        /// Chooses what a failed parse does; by default the text is rewritten from the current
        /// Value, discarding the edit.
        /// </summary>
        public static readonly DependencyProperty OnParseFailureProperty = DependencyProperty.Register(
            "OnParseFailure",
            typeof(OnParseFailure),
            typeof(FormattedTextBox),
            new PropertyMetadata(OnParseFailure.UsePreviousValue));

        public UnitSymbols Symbols
        {
            get
            {
                return (UnitSymbols)this.GetValue(FormattedTextBox.SymbolsProperty);
            }

            set
            {
                this.SetValue(FormattedTextBox.SymbolsProperty, value);
            }
        }

        public OnParseFailure OnParseFailure
        {
            get
            {
                return (OnParseFailure)this.GetValue(FormattedTextBox.OnParseFailureProperty);
            }

            set
            {
                this.SetValue(FormattedTextBox.OnParseFailureProperty, value);
            }
        }

        /// <inheritdoc/>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // While the user is typing, Value is not touched. Only text set while the box is
            // unfocused, such as through a binding or from code, is parsed at once.
            if (!this.IsKeyboardFocusWithin)
            {
                this.RecursiveUpdate(this.ConvertTextToValue);
            }
        }

        /// <inheritdoc/>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Parse first, then always rewrite Text, because when the parsed value equals the
            // current one or coerces to it, Value does not change and no callback reformats the
            // text. Example: with Maximum 100 and Value already 100, typing 150 coerces back to
            // 100, so only the explicit call replaces "150" with the formatted 100.
            this.ConvertTextToValue();

            this.ConvertValueToText();

            base.OnLostKeyboardFocus(e);
        }

        /// <inheritdoc/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (!e.Handled)
            {
                // Return commits the edit the same way as losing focus, then selects the result so
                // the next keystroke replaces it.
                if (e.Match(Key.Return))
                {
                    this.ConvertTextToValue();
                    this.ConvertValueToText();

                    this.SelectAll();

                    e.Handled = true;
                }

                // Escape discards the edit by rewriting Text from the unchanged Value.
                if (e.Match(Key.Escape))
                {
                    this.ConvertValueToText();

                    this.SelectAll();

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="String" /> representing a value.
        /// </summary>
        /// <param name="value">
        /// The value to serialize.
        /// </param>
        /// <returns>
        /// The corresponding string representation.
        /// </returns>
        protected abstract string ToString(object value);

        /// <summary>
        /// Attempts to parse an object from its string serialization.
        /// </summary>
        /// <param name="text">
        /// The serialized object.
        /// </param>
        /// <returns>
        /// True if the serialization could be parsed, otherwise false.
        /// </returns>
        protected abstract bool TryParse(string text, out object value);

        /// <summary>
        /// The value used when OnParseFailure is UseZero; the generic subclass returns
        /// default(TValue).
        /// </summary>
        protected abstract object GetZeroValue();

        /// <summary>
        /// Clamps through IComparable.CompareTo of the incoming value, so Minimum and Maximum must
        /// be comparable to it. Example: with Minimum 0 and Maximum 10, -3 becomes 0 and 12 becomes
        /// 10. Minimum is checked first, so it wins when it exceeds Maximum. A null value is not
        /// comparable and passes through unchanged. Minimum and Maximum have no change callbacks,
        /// so Value is clamped anew only when it is next set.
        /// </summary>
        private static object CoerceValue(DependencyObject element, object baseValue)
        {
            object minimum = element.GetValue(FormattedTextBox.MinimumProperty);
            object maximum = element.GetValue(FormattedTextBox.MaximumProperty);

            IComparable value = baseValue as IComparable;

            if (value != null)
            {
                if (minimum != null && value.CompareTo(minimum) < 0)
                {
                    return minimum;
                }

                if (maximum != null && value.CompareTo(maximum) > 0)
                {
                    return maximum;
                }
            }

            return baseValue;
        }

        /// <summary>
        /// Shared by Value, Formatter and Symbols, so a change to any of them reformats Text.
        /// </summary>
        private static void OnRepresentationChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((FormattedTextBox)element).ConvertValueToText();
        }

        private void ConvertTextToValue()
        {
            // A successful parse goes through SetCurrentValue, so a binding on Value is kept and
            // receives the new value after coercion has clamped it.
            if (this.TryParse(this.Text, out object value))
            {
                this.SetCurrentValue(FormattedTextBox.ValueProperty, value);
            }
            else
            {
                switch (this.OnParseFailure)
                {
                    // UseZero replaces Value with the type's zero, which reformats Text through
                    // the change callback when Value actually changes.
                    case OnParseFailure.UseZero:
                        {
                            this.SetCurrentValue(FormattedTextBox.ValueProperty, GetZeroValue());
                            break;
                        }

                    // UsePreviousValue leaves Value as it is and restores its text.
                    case OnParseFailure.UsePreviousValue:
                        {
                            this.ConvertValueToText();
                            break;
                        }
                }
            }
        }

        private void ConvertValueToText()
        {
            // Uses SetCurrentValue so that a binding on Text survives being overwritten.
            this.SetCurrentValue(TextProperty, this.ToString(this.GetValue(FormattedTextBox.ValueProperty)));
        }
    }

    /// <summary>
    /// Base-class of controls that implements specialized text-based user
    /// interfaces for numeric values.
    /// </summary>
    /// <typeparam name="TValue">
    /// The type of the value represented by the text.
    /// </typeparam>
    /// <typeparam name="TFormatter">
    /// The type of the formatter.
    /// </typeparam>
    public abstract class FormattedTextBox<TValue, TFormatter> : FormattedTextBox
        where TValue : struct, IComparable
        where TFormatter : Formatter<TValue>
    {
        public TValue Value
        {
            get
            {
                // An unset Value is null and reads as default(TValue), which is zero for the
                // numeric types.
                object value = this.GetValue(FormattedTextBox.ValueProperty) ?? default(TValue);

                return ((TValue)value);
            }

            set
            {
                // SetCurrentValue keeps any binding on Value in place while still going through
                // coercion.
                this.SetCurrentValue(FormattedTextBox.ValueProperty, value);
            }
        }

        public TValue? Maximum
        {
            get
            {
                // A null Maximum reads as no limit, since CoerceValue skips null bounds.
                return ((TValue?)this.GetValue(FormattedTextBox.MaximumProperty));
            }

            set
            {
                this.SetCurrentValue(FormattedTextBox.MaximumProperty, value);
            }
        }

        public TValue? Minimum
        {
            get
            {
                return ((TValue?)this.GetValue(FormattedTextBox.MinimumProperty));
            }

            set
            {
                this.SetCurrentValue(FormattedTextBox.MinimumProperty, value);
            }
        }

        public TFormatter Formatter
        {
            get
            {
                // The as-cast yields null for a formatter of another type, so the subclasses fall
                // back to their default formatter instead of failing.
                return this.GetValue(FormattedTextBox.FormatterProperty) as TFormatter;
            }

            set
            {
                this.SetCurrentValue(FormattedTextBox.FormatterProperty, value);
            }
        }

        protected override object GetZeroValue()
        {
            return default(TValue);
        }
    }
}
