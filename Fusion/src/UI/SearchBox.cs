/*
 * A text box that runs a search command as the user types, after a configurable pause, and shows a
 * suggestion list from the template's PART_DropDownItems list box. Typing restarts a dispatcher
 * timer whose tick executes Command, and Return searches at once. Picking a suggestion through
 * ApplicationCommands.Replace puts it in the text and searches. The keyboard handler moves focus
 * between the text and the list. The open state is kept in IsDropDownOpen, and each change is
 * announced through DropDownOpened or DropDownClosed.
 */
namespace Fusion.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    [TemplatePart(Name = DropDownItems, Type = typeof(ListBox))]
    public class SearchBox : TextBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(SearchBox),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter",
            typeof(object),
            typeof(SearchBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Pause after the last keystroke before searching. Null means typing never searches by
        /// itself, and zero or less searches on every change.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register(
            "Delay",
            typeof(TimeSpan?),
            typeof(SearchBox),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen",
            typeof(bool),
            typeof(SearchBox),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(SearchBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Restarted on every text change; Search stops it, so each quiet period gives at most one
        /// search.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer delayTimer = new System.Windows.Threading.DispatcherTimer();

        private const string DropDownItems = "PART_DropDownItems";

        private ListBox dropDownItems;

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBox" /> class.
        /// </summary>
        public SearchBox()
        {
            this.delayTimer.Tick += (s, e) => this.Search();

            // A Replace command routed to this box, for example from a suggestion, sets the text
            // to its parameter and searches.
            this.OnCommand(ApplicationCommands.Replace, this.OnPick, null);
        }

        public ICommand Command
        {
            get
            {
                return ((ICommand)this.GetValue(SearchBox.CommandProperty));
            }

            set
            {
                this.SetValue(SearchBox.CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return (this.GetValue(SearchBox.CommandParameterProperty));
            }

            set
            {
                this.SetValue(SearchBox.CommandParameterProperty, value);
            }
        }

        public TimeSpan? Delay
        {
            get
            {
                return ((TimeSpan?)this.GetValue(SearchBox.DelayProperty));
            }

            set
            {
                this.SetValue(SearchBox.DelayProperty, value);
            }
        }

        public bool IsDropDownOpen
        {
            get
            {
                return ((bool)this.GetValue(SearchBox.IsDropDownOpenProperty));
            }

            set
            {
                this.SetValue(SearchBox.IsDropDownOpenProperty, value);
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return ((IEnumerable)this.GetValue(SearchBox.ItemsSourceProperty));
            }

            set
            {
                this.SetValue(SearchBox.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Without the template part, the index reads as -1 (no selection) and writes are ignored.
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                if (this.dropDownItems == null)
                {
                    return -1;
                }

                return this.dropDownItems.SelectedIndex;
            }

            set
            {
                if (this.dropDownItems != null)
                {
                    this.dropDownItems.SelectedIndex = value;
                }
            }
        }

        /// <summary>
        /// Before the template is applied, any non-null ItemsSource counts as having items.
        /// </summary>
        private bool HasItems
        {
            get
            {
                if (this.dropDownItems == null)
                {
                    return (this.ItemsSource != null);
                }

                return this.dropDownItems.HasItems;
            }
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.TemplatedPart(DropDownItems, (ListBox part) => this.dropDownItems = part);
        }

        /// <inheritdoc/>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Keys are handled in the preview phase, so the text box itself never sees the handled
            // ones. The first group applies while the text has focus; the second applies while
            // focus is on another element inside the control, such as the list.
            if (this.IsKeyboardFocused)
            {
                if (e.Match(Key.Return))
                {
                    e.Handled = true;
                    this.Search();
                    this.CloseDropDown();
                }

                if (e.Match(Key.Escape))
                {
                    e.Handled = true;
                    // Clear raises a text change that reopens the list while focused, which the
                    // next call closes again.
                    this.Clear();
                    this.CloseDropDown();
                }

                if (e.Match(Key.Space, ModifierKeys.Control))
                {
                    e.Handled = true;
                    this.OpenDropDown();
                }

                if (e.Match(Key.Down))
                {
                    e.Handled = true;
                    this.OpenDropDown();
                    // Down opens the list and moves focus into it; Up on the first item clears the
                    // selection and returns focus to the text.
                    this.FocusDropDown();
                }
            }
            else
            {
                if (e.Match(Key.Escape))
                {
                    e.Handled = true;
                    this.CloseDropDown();
                    this.Focus();
                }

                if (e.Match(Key.Up) && this.SelectedIndex == 0)
                {
                    e.Handled = true;
                    this.SelectedIndex = -1;
                    this.Focus();
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <inheritdoc/>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Stopping before the optional restart makes each change push the pending search back
            // by a full Delay.
            this.delayTimer.Stop();

            if (this.Delay != null)
            {
                if (this.Delay.Value > TimeSpan.Zero)
                {
                    this.delayTimer.Interval = this.Delay.Value;
                    this.delayTimer.Start();
                }
                else
                {
                    this.Search();
                }
            }

            // Only edits made with focus open the list; text set while focus is elsewhere leaves
            // it as it is.
            if (this.IsKeyboardFocusWithin)
            {
                this.OpenDropDown();
            }
        }

        /// <inheritdoc/>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // The list stays open while focus remains within the control.
            if (!this.IsKeyboardFocusWithin)
            {
                this.CloseDropDown();
            }
        }

        private void OnPick(object value)
        {
            // The new text triggers OnTextChanged, which restarts the timer and may reopen the
            // list, so closing and searching come after it. Search also stops that timer, avoiding
            // a second search.
            this.SetCurrentValue(TextProperty, value);

            this.CloseDropDown();
            this.SelectAll();
            this.Search();
        }

        private void Search()
        {
            this.delayTimer.Stop();

            // Command is given CommandParameter rather than the text, and it is skipped when
            // CanExecute returns false.
            if (this.Command != null && this.Command.CanExecute(this.CommandParameter))
            {
                this.Command.Execute(this.CommandParameter);
            }
        }

        private void OpenDropDown()
        {
            // The list opens only when there are items, but DropDownOpened is raised either way.
            // The selection is reset so no earlier suggestion stays highlighted.
            this.SetCurrentValue(IsDropDownOpenProperty, this.HasItems);

            this.SelectedIndex = -1;

            if (this.DropDownOpened != null)
            {
                this.DropDownOpened(this, new EventArgs());
            }
        }

        private void CloseDropDown()
        {
            this.SetCurrentValue(IsDropDownOpenProperty, false);

            this.SelectedIndex = -1;

            if (this.DropDownClosed != null)
            {
                this.DropDownClosed(this, new EventArgs());
            }
        }

        private void FocusDropDown()
        {
            if (this.dropDownItems != null)
            {
                this.dropDownItems.Focus();
                // After the list takes focus, moving to the next element puts keyboard focus on
                // its first item.
                this.dropDownItems.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
