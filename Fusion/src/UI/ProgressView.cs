/*
 * Shows the state of a ProgressBase. Assigning Progress subscribes to its ProgressChanged event
 * and copies its text, percentage and Cancelable flag into the view's own properties, undoing this
 * for the previous object. The nullable ProgressPercentage drives two read-only properties: Value,
 * clamped to 0 to 100, and IsIndeterminate, which is set when the percentage is null. Two static
 * converters split a percentage into angles for two half-circle arcs. The Stop command cancels the
 * progress and then runs Command.
 */
namespace Fusion.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Implements a control for displaying the progress of a <see cref="ProgressBase" />.
    /// </summary>
    public sealed class ProgressView : Control
    {
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress",
            typeof(ProgressBase),
            typeof(ProgressView),
            new PropertyMetadata(null, OnProgressPropertyChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(ProgressView),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Null means the amount done is unknown. The default of 0.0 matches the defaults of Value
        /// and IsIndeterminate, which are set only when this changes.
        /// </summary>
        public static readonly DependencyProperty ProgressPercentageProperty = DependencyProperty.Register(
            "ProgressPercentage",
            typeof(double?),
            typeof(ProgressView),
            new PropertyMetadata(0.0, ProgressPercentagePropertyChanged));

        public static readonly DependencyProperty CancelableProperty = DependencyProperty.Register(
            "Cancelable",
            typeof(bool),
            typeof(ProgressView),
            new PropertyMetadata(false));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(ProgressView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter",
            typeof(object),
            typeof(ProgressView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ValueProperty;

        public static readonly DependencyProperty IsIndeterminateProperty;

        public static readonly IValueConverter ProgressPercentageToAngle1Converter;

        public static readonly IValueConverter ProgressPercentageToAngle2Converter;

        /// <summary>
        /// Registered read-only so only the view can set it, through the private setter; coercion
        /// clamps every value.
        /// </summary>
        private static readonly DependencyPropertyKey ValuePropertyKey = DependencyProperty.RegisterReadOnly(
            "Value",
            typeof(double),
            typeof(ProgressView),
            new PropertyMetadata(0.0, null, CoerceValueProperty));

        private static readonly DependencyPropertyKey IsIndeterminatePropertyKey = DependencyProperty.RegisterReadOnly(
            "IsIndeterminate",
            typeof(bool),
            typeof(ProgressView),
            new PropertyMetadata(false));

        /// <summary>
        /// Initializes the <see cref="ProgressView" /> class.
        /// </summary>
        static ProgressView()
        {
            // Angle1 covers the second half of the circle and Angle2 the first, at 3.6 degrees per
            // percent, each clamped to 0 to 180. Example: 30% gives Angle2 108 and Angle1 0; 75%
            // gives Angle2 180 and Angle1 270 - 180 = 90.
            ProgressView.ProgressPercentageToAngle1Converter = ValueConverter.Create((double value) => Math.Max(0.0, Math.Min((value * 3.6) - 180.0, 180.0)));
            ProgressView.ProgressPercentageToAngle2Converter = ValueConverter.Create((double value) => Math.Max(0.0, Math.Min(value * 3.6, 180.0)));

            // Static field initializers run before this body, so the keys already exist when the
            // public read-only identifiers are taken from them.
            ProgressView.ValueProperty = ProgressView.ValuePropertyKey.DependencyProperty;
            ProgressView.IsIndeterminateProperty = ProgressView.IsIndeterminatePropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressView), new FrameworkPropertyMetadata(typeof(ProgressView)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressView" /> class.
        /// </summary>
        public ProgressView()
        {
            // Stop cancels the attached progress before running Command, and Command is skipped
            // when CanExecute returns false; either may be absent.
            this.OnCommand(
                ApplicationCommands.Stop,
                (object p) =>
                {
                    if (this.Progress != null)
                    {
                        this.Progress.Cancel();
                    }

                    if (this.Command != null && this.Command.CanExecute(this.CommandParameter))
                    {
                        this.Command.Execute(this.CommandParameter);
                    }
                },
                null);
        }

        /// <summary>
        /// Gets or sets the <see cref="ProgressBase" /> instance the view presents.
        /// </summary>
        public ProgressBase Progress
        {
            get
            {
                return (ProgressBase)this.GetValue(ProgressProperty);
            }

            set
            {
                this.SetValue(ProgressProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text that describes the progress.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }

            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Can be set directly, but an attached Progress overwrites it on every update.
        /// </summary>
        public double? ProgressPercentage
        {
            get
            {
                return (double?)this.GetValue(ProgressPercentageProperty);
            }

            set
            {
                this.SetValue(ProgressPercentageProperty, value);
            }
        }

        public bool Cancelable
        {
            get
            {
                return (bool)this.GetValue(CancelableProperty);
            }

            set
            {
                this.SetValue(CancelableProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)this.GetValue(CommandProperty);
            }

            set
            {
                this.SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return this.GetValue(CommandParameterProperty);
            }

            set
            {
                this.SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Percentage for display, always between 0 and 100 after coercion; it reads 0 while
        /// indeterminate.
        /// </summary>
        public double Value
        {
            get
            {
                return (double)this.GetValue(ValueProperty);
            }

            private set
            {
                this.SetValue(ValuePropertyKey, value);
            }
        }

        /// <summary>
        /// True only while ProgressPercentage is null.
        /// </summary>
        public bool IsIndeterminate
        {
            get
            {
                return (bool)this.GetValue(IsIndeterminateProperty);
            }

            private set
            {
                this.SetValue(IsIndeterminatePropertyKey, value);
            }
        }

        private static void OnProgressPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ProgressView view = element as ProgressView;

            if (view != null)
            {
                ProgressBase oldProgress = e.OldValue as ProgressBase;

                if (oldProgress != null)
                {
                    // Detaching first stops the old object from updating this view. The reset
                    // keeps its text, percentage and flag from lingering when the new object lacks
                    // them.
                    oldProgress.ProgressChanged -= view.OnProgressChanged;

                    view.SetCurrentValue(TextProperty, TextProperty.DefaultMetadata.DefaultValue);
                    view.SetCurrentValue(ProgressPercentageProperty, ProgressPercentageProperty.DefaultMetadata.DefaultValue);
                    view.SetCurrentValue(CancelableProperty, CancelableProperty.DefaultMetadata.DefaultValue);
                }

                ProgressBase newProgress = e.NewValue as ProgressBase;

                if (newProgress != null)
                {
                    // A null Text leaves the current text in place, which is the default after a
                    // reset.
                    if (newProgress.Text != null)
                    {
                        view.SetCurrentValue(TextProperty, newProgress.Text);
                    }

                    view.SetCurrentValue(ProgressPercentageProperty, newProgress.ProgressPercentage);
                    view.SetCurrentValue(CancelableProperty, newProgress.Cancelable);

                    // The subscription lasts until Progress is replaced or cleared, and until then
                    // the object holds a reference to this view through the handler.
                    newProgress.ProgressChanged += view.OnProgressChanged;
                }
            }
        }

        private static object CoerceValueProperty(DependencyObject element, object baseValue)
        {
            // Clamps to the 0 to 100 range: 120 becomes 100 and -5 becomes 0.
            return (Math.Max(0.0, Math.Min((double)baseValue, 100.0)));
        }

        private static void ProgressPercentagePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ProgressView view = element as ProgressView;

            if (element != null)
            {
                // A null percentage switches to indeterminate display with Value reset to 0; a
                // number turns indeterminate display off.
                if (e.NewValue != null)
                {
                    view.Value = (double)e.NewValue;
                    view.IsIndeterminate = false;
                }
                else
                {
                    view.Value = 0.0;
                    view.IsIndeterminate = true;
                }
            }
        }

        private void OnProgressChanged(object sender, ProgressBase.Update update)
        {
            // An update without text keeps the text already shown. Percentage and Cancelable are
            // always replaced, so a null percentage in an update makes the view indeterminate.
            if (update.Text != null)
            {
                this.SetCurrentValue(TextProperty, update.Text);
            }

            this.SetCurrentValue(ProgressPercentageProperty, update.ProgressPercentage);
            this.SetCurrentValue(CancelableProperty, update.Cancelable);
        }
    }
}
