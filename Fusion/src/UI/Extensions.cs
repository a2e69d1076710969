/*
 * Adds behaviour and bindable state to WPF controls and windows through attached dependency
 * properties, all declared on one static class. Most behaviours pair a public value property with
 * a change callback that removes the static handlers from the element and then adds them back only
 * when the new value asks for them, so setting a value again does not stack subscriptions.
 * Handlers read the property back from the sender when the event fires, so one static handler
 * serves every element. Per-element working state is kept in further attached properties (text
 * mirror, scroll helper, saved tooltip, saved full-screen value) rather than in fields. The
 * window-level features hook Win32 messages through the window's HwndSource, and several handlers
 * read theme values from Application.Current.Resources.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Fusion.UI
{
	/// <summary>
	/// Keeps no per-element fields: each element's state lives in dependency properties set on that
	/// element, and the only shared objects are the property descriptors, the PropertyPath and the
	/// four CommandBinding instances.
	/// </summary>
	public static class Extensions
	{
		#region Attached Dependency Properties

		#region CharacterCasing Attached Dependency Property

		/// <summary>
		/// Registered with Inherits, so setting it on a container also raises
		/// OnCharacterCasingChanged for every descendant TextBlock that takes the inherited value.
		/// NotDataBindable means the property cannot be the target of a binding. The declared type
		/// is nullable, but the default and the setter always supply a concrete casing.
		/// </summary>
		public static readonly DependencyProperty CharacterCasingProperty = DependencyProperty.RegisterAttached(
			"CharacterCasing",
			typeof(CharacterCasing?),
			typeof(Extensions),
			new FrameworkPropertyMetadata(CharacterCasing.Normal, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.NotDataBindable, OnCharacterCasingChanged));

		public static void SetCharacterCasing(DependencyObject element, CharacterCasing value)
		{
			element.SetValue(CharacterCasingProperty, value);
		}

		/// <summary>
		/// Unboxes to the non-nullable enum. This relies on the stored value never being null,
		/// which holds for the Normal default and for values written through SetCharacterCasing.
		/// </summary>
		public static CharacterCasing GetCharacterCasing(DependencyObject element)
		{
			return (CharacterCasing)element.GetValue(CharacterCasingProperty);
		}

		/// <summary>
		/// Private mirror of a TextBlock's Text. It is fed by a one-way self binding, so its change
		/// callback sees every new Text value and can rewrite it in the requested casing.
		/// </summary>
		private static readonly DependencyProperty TextProxyProperty = DependencyProperty.RegisterAttached(
			"TextProxy",
			typeof(string),
			typeof(TextBlock),
			new PropertyMetadata(null, OnTextProxyChanged));

		/// <summary>
		/// A single PropertyPath instance is reused by every TextBlock's proxy binding.
		/// </summary>
		private static readonly PropertyPath TextPropertyPath = new PropertyPath("Text");

		/// <summary>
		/// Elements other than TextBlock are ignored here. Through inheritance, though, they can
		/// still pass the casing down to TextBlocks inside them.
		/// </summary>
		private static void OnCharacterCasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBlock textblock = d as TextBlock;
			// The proxy binding is installed at most once per TextBlock. Creating it pushes the
			// current Text into TextProxy straight away, which runs OnTextProxyChanged and formats
			// any text that is already present.
			if (textblock != null && BindingOperations.GetBinding(textblock, TextProxyProperty) == null)
				BindingOperations.SetBinding(textblock, TextProxyProperty, new Binding { Path = TextPropertyPath, RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
		}

		/// <summary>
		/// Writes the formatted text back with SetCurrentValue, so a binding or local value already
		/// on Text is not replaced. The new Text flows back into TextProxy and is formatted a
		/// second time. Format gives the same string again, so the equal value raises no further
		/// change: "Save" with Upper becomes "SAVE", and the second pass yields "SAVE" and stops.
		/// </summary>
		private static void OnTextProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.SetCurrentValue(TextBlock.TextProperty, Format((string)e.NewValue, GetCharacterCasing(d)));
		}

		/// <summary>
		/// Maps text to the requested casing and returns either the input itself or a cased copy.
		/// </summary>
		private static string Format(string text, CharacterCasing casing)
		{
			// Null and empty text are returned unchanged before the switch runs, so the casing
			// value is never checked for them.
			if (String.IsNullOrEmpty(text))
				return text;

			switch (casing)
			{
				case CharacterCasing.Normal:
					return text;

				case CharacterCasing.Lower:
					// ToLower and ToUpper without arguments use the current culture's casing
					// rules.
					return text.ToLower();

				case CharacterCasing.Upper:
					return text.ToUpper();

				default:
					// Any enum value outside Normal, Lower and Upper throws rather than silently
					// passing the text through.
					throw new ArgumentOutOfRangeException("casing", casing, null);
			}
		}

		#endregion CharacterCasing Attached Dependency Property

		#region EnableDropDownDirectionStyling Attached Dependency Property

		/// <summary>
		/// Turns on the border swap made when a ComboBox or SearchBox opens or closes its
		/// drop-down. Other element types ignore it.
		/// </summary>
		public static readonly DependencyProperty EnableDropDownDirectionStylingProperty = DependencyProperty.RegisterAttached(
			"EnableDropDownDirectionStyling",
			typeof(bool),
			typeof(Extensions),
			new UIPropertyMetadata(false, OnEnableDropDownDirectionStylingChanged));

		public static bool GetEnableDropDownDirectionStyling(DependencyObject depObj)
		{
			return (bool)depObj.GetValue(EnableDropDownDirectionStylingProperty);
		}

		public static void SetEnableDropDownDirectionStyling(DependencyObject depObj, bool value)
		{
			depObj.SetValue(EnableDropDownDirectionStylingProperty, value);
		}

		/// <summary>
		/// Subscribes the matching open and closed handlers when the value becomes true and
		/// unsubscribes them when it becomes false. Each branch returns, so at most one element
		/// type is handled. The callback runs only on an actual value change, so the subscribe and
		/// unsubscribe calls alternate.
		/// </summary>
		private static void OnEnableDropDownDirectionStylingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
		{
			var combo = depObj as ComboBox;
			if (combo != null)
			{
				if ((bool)e.NewValue)
				{
					combo.DropDownOpened += OnComboboxDropDownOpened;
					combo.DropDownClosed += OnComboboxDropDownClosed;
					return;
				}
				combo.DropDownOpened -= OnComboboxDropDownOpened;
				combo.DropDownClosed -= OnComboboxDropDownClosed;
				return;
			}

			var searchBox = depObj as SearchBox;
			if (searchBox != null)
			{
				if ((bool)e.NewValue)
				{
					searchBox.DropDownOpened += OnSearchBoxDropDownOpened;
					searchBox.DropDownClosed += OnSearchBoxDropDownClosed;
					return;
				}
				searchBox.DropDownOpened -= OnSearchBoxDropDownOpened;
				searchBox.DropDownClosed -= OnSearchBoxDropDownClosed;
				return;
			}
		}

		/// <summary>
		/// Restores the toggle part's WrappingBorder to the normal theme thickness. It looks up the
		/// template parts "ToggleButton" and then "WrappingBorder", and silently does nothing if
		/// either is missing. The Theme.ComboBox.BorderThickness resource must exist as a
		/// Thickness, otherwise the unboxing cast throws.
		/// </summary>
		private static void OnComboboxDropDownClosed(object sender, EventArgs e)
		{
			var combo = sender as ComboBox;
			if (combo == null) return;

			var toggleButton = combo.Template.FindName("ToggleButton", combo) as ToggleButton;
			if (toggleButton != null)
			{
				var wrappingBorder = toggleButton.Template.FindName("WrappingBorder", toggleButton) as Border;
				if (wrappingBorder != null)
				{
					var originalBorderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness"];
					wrappingBorder.BorderThickness = originalBorderThickness;
				}
			}
		}

		/// <summary>
		/// Decides whether the open list fits below the combo on the current monitor and assigns
		/// the Active and ActiveUp thicknesses to the list border and the toggle's wrapping border
		/// accordingly. The bottom edge is estimated as the combo height plus the drop-down height,
		/// then converted to screen coordinates and compared with the monitor's bottom edge.
		/// </summary>
		private static void OnComboboxDropDownOpened(object sender, EventArgs e)
		{
			var combo = sender as ComboBox;
			if (combo == null) return;

			var comboActualHeight = combo.ActualHeight;
			var border = combo.Template.FindName("DropDownBorder", combo) as Border;
			// Stays 0 when the template has no "Popup" part. The check then uses only the combo's
			// own height.
			var dropDownHeight = 0.0;
			var popup = combo.Template.FindName("Popup", combo) as Popup;
			if (popup != null)
			{
				dropDownHeight = popup.ActualHeight;
				// When the popup reports no height yet, the list height is estimated from the item
				// count. That estimate needs the "DropDownBorder" part, so without it the height
				// stays 0.
				if (dropDownHeight <= 0)
				{
					if (border != null)
					{
						// Reads this class's SizeMode from the combo to pick the item padding
						// resource. A null size mode falls back to a fixed 1-pixel padding on each
						// side.
						var comboSizeMode = (SizeMode?)combo.GetValue(SizeModeProperty);
						Thickness itemPaddingThickness;
						if (comboSizeMode == SizeMode.Large)
							itemPaddingThickness = (Thickness)Application.Current.Resources["Theme.ComboBoxItem.Padding.Large"];
						else if (comboSizeMode == SizeMode.Medium)
							itemPaddingThickness = (Thickness)Application.Current.Resources["Theme.ComboBoxItem.Padding.Medium"];
						else if (comboSizeMode == SizeMode.Small)
							itemPaddingThickness = (Thickness)Application.Current.Resources["Theme.ComboBoxItem.Padding.Small"];
						else
							itemPaddingThickness = new Thickness(1);
						// Every item is assumed to be as tall as the closed combo. For example, 5
						// items at a combo height of 24, border 1 top and 1 bottom, and padding 2
						// top and 2 bottom give 5*24+1+1+2+2 = 126.
						dropDownHeight = combo.Items.Count * combo.ActualHeight + border.BorderThickness.Bottom + border.BorderThickness.Top + itemPaddingThickness.Top + itemPaddingThickness.Bottom;
					}
				}

				// Clamps to MaxDropDownHeight, so the 126 from the example becomes 100 when the
				// maximum is 100.
				if (combo.MaxDropDownHeight < dropDownHeight)
					dropDownHeight = combo.MaxDropDownHeight;
			}

			var totalHeight = comboActualHeight + dropDownHeight;
			// FromVisual returns null when the combo is not connected to a presentation source,
			// and the whole screen check is then skipped.
			var source = (HwndSource)PresentationSource.FromVisual(combo);
			if (source != null && border != null)
			{
				// Screen.FromHandle picks the monitor that holds the window. Its Bounds cover the
				// full monitor in device pixels, the same units PointToScreen returns.
				var screen = System.Windows.Forms.Screen.FromHandle(source.Handle);
				var toggleButton = combo.Template.FindName("ToggleButton", combo) as ToggleButton;
				if (toggleButton != null)
				{
					var wrappingBorder = toggleButton.Template.FindName("WrappingBorder", toggleButton) as Border;
					// The bottom-left corner of combo plus list, in screen pixels. For example, a
					// combo whose top is at y=1000 with height 24 and a 126-high list gives
					// y=1150.
					var currentRelativePoint = combo.PointToScreen(new Point(0, totalHeight));
					var activeborderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness.Active"];
					var activeUpborderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness.ActiveUp"];

					// Taking the example's 1150 against a monitor bottom of 1080, the list does
					// not fit below, so the list border takes the Active thickness and the
					// wrapping border takes ActiveUp. When the list fits, the two resources swap
					// roles.
					if (currentRelativePoint.Y > screen.Bounds.Bottom)
					{
						border.BorderThickness = activeborderThickness;
						if (wrappingBorder != null)
						{
							wrappingBorder.BorderThickness = activeUpborderThickness;
						}
					}
					else
					{
						border.BorderThickness = activeUpborderThickness;
						if (wrappingBorder != null)
						{
							wrappingBorder.BorderThickness = activeborderThickness;
						}
					}
				}
			}
		}

		/// <summary>
		/// The SearchBox counterpart of the combo's closed handler. It resets the SearchBox's own
		/// BorderThickness, and it reuses the ComboBox theme resource for that.
		/// </summary>
		private static void OnSearchBoxDropDownClosed(object sender, EventArgs e)
		{
			var searchBox = sender as SearchBox;
			if (searchBox != null)
			{
				var originalBorderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness"];
				searchBox.BorderThickness = originalBorderThickness;
			}
		}

		/// <summary>
		/// Runs the same fit-below check as the combo handler, with three differences. The template
		/// parts are "popupBorder", "dropDownPopup" and "PART_DropDownItems". The fallback height
		/// is the item list's actual height. The thickness swap is applied to the SearchBox itself
		/// instead of a wrapping border.
		/// </summary>
		private static void OnSearchBoxDropDownOpened(object sender, EventArgs e)
		{
			var searchBox = sender as SearchBox;
			if (searchBox == null) return;

			var popupBorder = searchBox.Template.FindName("popupBorder", searchBox) as Border;
			var dropDownHeight = 0.0;
			var popup = searchBox.Template.FindName("dropDownPopup", searchBox) as Popup;
			// The height is measured only when both the popup and its border part exist. Otherwise
			// it stays 0 and the check uses only the SearchBox height.
			if (popup != null && popupBorder != null)
			{
				dropDownHeight = popup.ActualHeight;
				if (dropDownHeight <= 0)
				{
					var searchItemsList = searchBox.Template.FindName("PART_DropDownItems", searchBox) as ListBox;
					if (searchItemsList != null)
						dropDownHeight = searchItemsList.ActualHeight;
				}
				// Popup.MaxHeight defaults to positive infinity, so this clamp only takes effect
				// when a maximum has been set.
				if (popup.MaxHeight < dropDownHeight)
					dropDownHeight = popup.MaxHeight;
			}

			var totalHeight = searchBox.ActualHeight + dropDownHeight;
			var source = (HwndSource)PresentationSource.FromVisual(searchBox);
			if (source != null && popupBorder != null)
			{
				var screen = System.Windows.Forms.Screen.FromHandle(source.Handle);
				var currentRelativePoint = searchBox.PointToScreen(new Point(0, totalHeight));
				var activeborderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness.Active"];
				var activeUpborderThickness = (Thickness)Application.Current.Resources["Theme.ComboBox.BorderThickness.ActiveUp"];

				// Same rule as the combo: past the monitor's bottom edge, the popup border gets
				// Active and the box gets ActiveUp, and otherwise the reverse.
				if (currentRelativePoint.Y > screen.Bounds.Bottom)
				{
					popupBorder.BorderThickness = activeborderThickness;
					searchBox.BorderThickness = activeUpborderThickness;
				}
				else
				{
					popupBorder.BorderThickness = activeUpborderThickness;
					searchBox.BorderThickness = activeborderThickness;
				}
			}
		}

		#endregion EnableDropDownDirectionStyling Attached Dependency Property

		#region ShowWindowSizeButtons Attached Dependency Property

		/// <summary>
		/// Defaults to true and has no change callback, so setting it runs no code in this class.
		/// The value is only stored on the Window.
		/// </summary>
		public static readonly DependencyProperty ShowWindowSizeButtonsProperty = DependencyProperty.RegisterAttached(
			"ShowWindowSizeButtons",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(true));

		public static bool GetShowWindowSizeButtons(Window element)
		{
			return (bool)element.GetValue(ShowWindowSizeButtonsProperty);
		}

		public static void SetShowWindowSizeButtons(Window element, bool value)
		{
			element.SetValue(ShowWindowSizeButtonsProperty, value);
		}

		#endregion ShowWindowSizeButtons Attached Dependency Property

		#region ShowWindowCloseButton Attached Dependency Property

		/// <summary>
		/// Like ShowWindowSizeButtons, it defaults to true and is only stored; nothing in this
		/// class reacts to changes.
		/// </summary>
		public static readonly DependencyProperty ShowWindowCloseButtonProperty = DependencyProperty.RegisterAttached(
			"ShowWindowCloseButton",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(true));

		public static bool GetShowWindowCloseButton(Window element)
		{
			return (bool)element.GetValue(ShowWindowCloseButtonProperty);
		}

		public static void SetShowWindowCloseButton(Window element, bool value)
		{
			element.SetValue(ShowWindowCloseButtonProperty, value);
		}

		#endregion ShowWindowCloseButton Attached Dependency Property

		#region BadgeContent Attached Dependency Property

		/// <summary>
		/// Holds any object and has no callback, so nothing in this class reacts to it.
		/// </summary>
		public static readonly DependencyProperty BadgeContentProperty = DependencyProperty.RegisterAttached(
			"BadgeContent",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static object GetBadgeContent(DependencyObject element)
		{
			return element.GetValue(BadgeContentProperty);
		}

		public static void SetBadgeContent(DependencyObject element, object value)
		{
			element.SetValue(BadgeContentProperty, value);
		}

		#endregion BadgeContent Attached Dependency Property

		#region SizeMode Attached Dependency Property

		/// <summary>
		/// The three sizes read back by OnComboboxDropDownOpened to choose the item padding
		/// resource.
		/// </summary>
		public enum SizeMode { Small, Medium, Large }

		/// <summary>
		/// Nullable with a null default. Null means no size was chosen, and the drop-down estimate
		/// then uses a 1-pixel padding.
		/// </summary>
		public static readonly DependencyProperty SizeModeProperty = DependencyProperty.RegisterAttached(
			"SizeMode",
			typeof(SizeMode?),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static SizeMode? GetSizeMode(DependencyObject element)
		{
			return (SizeMode?)element.GetValue(SizeModeProperty);
		}

		public static void SetSizeMode(DependencyObject element, SizeMode? value)
		{
			element.SetValue(SizeModeProperty, value);
		}

		#endregion SizeMode Attached Dependency Property

		#region TitleGlyph Attached Dependency Property

		/// <summary>
		/// Stores a Geometry on a Control and has no callback.
		/// </summary>
		public static readonly DependencyProperty TitleGlyphProperty = DependencyProperty.RegisterAttached(
			"TitleGlyph",
			typeof(Geometry),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static Geometry GetTitleGlyph(Control element)
		{
			return (Geometry)element.GetValue(TitleGlyphProperty);
		}

		public static void SetTitleGlyph(Control element, Geometry value)
		{
			element.SetValue(TitleGlyphProperty, value);
		}

		#endregion TitleGlyph Attached Dependency Property

		#region VisualMode Attached Dependency Property

		public enum VisualModes { Default, Accent }
		/// <summary>
		/// Nullable with a null default. Only a change to Default runs code, in
		/// OnVisualModeChanged.
		/// </summary>
		public static readonly DependencyProperty VisualModeProperty = DependencyProperty.RegisterAttached(
			"VisualMode",
			typeof(VisualModes?),
			typeof(Extensions),
			new PropertyMetadata(null, OnVisualModeChanged));

		public static void SetVisualMode(DependencyObject element, VisualModes? value)
		{
			element.SetValue(VisualModeProperty, value);
		}

		public static VisualModes? GetVisualMode(DependencyObject element)
		{
			return (VisualModes?)element.GetValue(VisualModeProperty);
		}

		/// <summary>
		/// On a change to Default, replaces the editing style of every bound column that has no
		/// style or one of the built-in text, check box or hyperlink defaults, and keeps doing so
		/// for columns added later. Changes to Accent or null do nothing, and styles already
		/// replaced stay in place. The element must be a DataGrid, otherwise the cast throws.
		/// </summary>
		private static void OnVisualModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((VisualModes?)e.NewValue == VisualModes.Default)
			{
				// The style is looked up once, at the moment of the change, and captured by the
				// CollectionChanged delegate. Columns added later get this same instance.
				var cellstyle = (Style)Application.Current.Resources["Theme.DataGrid.Column.EditingElement.Style"];
				// Columns whose editing style was set to anything else keep it, so a column's
				// explicit style always wins over the theme style.
				foreach (var dataGridBoundColumn in ((DataGrid)d).Columns.OfType<DataGridBoundColumn>()
					.Where(c => c.EditingElementStyle == null ||
								c.EditingElementStyle == DataGridTextColumn.DefaultEditingElementStyle ||
								c.EditingElementStyle == DataGridCheckBoxColumn.DefaultEditingElementStyle ||
								c.EditingElementStyle == DataGridHyperlinkColumn.DefaultEditingElementStyle))
				{
					dataGridBoundColumn.EditingElementStyle = cellstyle;
				}
				((DataGrid)d).Columns.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
				{
					// NewItems is null for removals and resets, so those notifications change
					// nothing. Added columns go through the same filter as the existing ones.
					if (args.NewItems != null)
					{
						foreach (var dataGridBoundColumn in args.NewItems.OfType<DataGridBoundColumn>()
															.Where(c => c.EditingElementStyle == null ||
																c.EditingElementStyle == DataGridTextColumn.DefaultEditingElementStyle ||
																c.EditingElementStyle == DataGridCheckBoxColumn.DefaultEditingElementStyle ||
																c.EditingElementStyle == DataGridHyperlinkColumn.DefaultEditingElementStyle))
						{
							dataGridBoundColumn.EditingElementStyle = cellstyle;
						}
					}
				};
			}
		}

		#endregion VisualMode Attached Dependency Property

		#region FitDropDownToItems Attached Dependency Property

		/// <summary>
		/// Stores a flag on a ComboBox and has no callback.
		/// </summary>
		public static readonly DependencyProperty FitDropDownToItemsProperty = DependencyProperty.RegisterAttached(
			"FitDropDownToItems",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false));

		public static bool GetFitDropDownToItems(ComboBox comboBox)
		{
			return (bool)comboBox.GetValue(FitDropDownToItemsProperty);
		}

		public static void SetFitDropDownToItems(ComboBox comboBox, bool fitDropDownToItems)
		{
			comboBox.SetValue(FitDropDownToItemsProperty, fitDropDownToItems);
		}

		#endregion FitDropDownToItems Attached Dependency Property

		#region TitleContent Attached Dependency Property

		/// <summary>
		/// Holds any object and has no callback.
		/// </summary>
		public static readonly DependencyProperty TitleContentProperty = DependencyProperty.RegisterAttached(
			"TitleContent",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static object GetTitleContent(DependencyObject element)
		{
			return element.GetValue(TitleContentProperty);
		}

		public static void SetTitleContent(DependencyObject element, object value)
		{
			element.SetValue(TitleContentProperty, value);
		}

		#endregion TitleContent Attached Dependency Property

		#region TopmostPinVisibility Attached Dependency Property

		/// <summary>
		/// Defaults to Collapsed and is only stored on the Window.
		/// </summary>
		public static readonly DependencyProperty TopmostPinVisibilityProperty = DependencyProperty.RegisterAttached(
			"TopmostPinVisibility",
			typeof(Visibility),
			typeof(Extensions),
			new PropertyMetadata(Visibility.Collapsed));

		public static Visibility GetTopmostPinVisibility(Window window)
		{
			return (Visibility)window.GetValue(TopmostPinVisibilityProperty);
		}

		public static void SetTopmostPinVisibility(Window window, Visibility visibility)
		{
			window.SetValue(TopmostPinVisibilityProperty, visibility);
		}

		#endregion TopmostPinVisibility Attached Dependency Property

		#region Watermark Attached Dependency Property

		/// <summary>
		/// Stores a string on a Control and has no callback.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
			"Watermark",
			typeof(string),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static string GetWatermark(Control element)
		{
			return (string)element.GetValue(WatermarkProperty);
		}

		public static void SetWatermark(Control element, string value)
		{
			element.SetValue(WatermarkProperty, value);
		}

		#endregion Watermark Attached Dependency Property

		#region KeepWatermarkOnFocus Attached Dependency Property

		/// <summary>
		/// Defaults to false and is only stored.
		/// </summary>
		public static readonly DependencyProperty KeepWatermarkOnFocusProperty = DependencyProperty.RegisterAttached(
			"KeepWatermarkOnFocus",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false));

		public static bool GetKeepWatermarkOnFocus(Control element)
		{
			return (bool)element.GetValue(KeepWatermarkOnFocusProperty);
		}

		public static void SetKeepWatermarkOnFocus(Control element, bool value)
		{
			element.SetValue(KeepWatermarkOnFocusProperty, value);
		}

		#endregion KeepWatermarkOnFocus Attached Dependency Property

		#region TitleText Attached Dependency Property

		/// <summary>
		/// Stores a string on a Control and has no callback.
		/// </summary>
		public static readonly DependencyProperty TitleTextProperty = DependencyProperty.RegisterAttached(
			"TitleText",
			typeof(string),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static string GetTitleText(Control element)
		{
			return (string)element.GetValue(TitleTextProperty);
		}

		public static void SetTitleText(Control element, string value)
		{
			element.SetValue(TitleTextProperty, value);
		}

		#endregion TitleText Attached Dependency Property

		#region DropDownPlacementTarget Attached Dependency Property

		/// <summary>
		/// Read only by the DropDown callback, at the moment DropDown is assigned. It therefore has
		/// to be set before DropDown; setting it later does not move an existing popup.
		/// </summary>
		public static readonly DependencyProperty DropDownPlacementTargetProperty = DependencyProperty.RegisterAttached(
			"DropDownPlacementTarget",
			typeof(UIElement),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static UIElement GetDropDownPlacementTarget(UIElement element)
		{
			return (UIElement)element.GetValue(DropDownPlacementTargetProperty);
		}

		public static void SetDropDownPlacementTarget(UIElement element, UIElement value)
		{
			element.SetValue(DropDownPlacementTargetProperty, value);
		}

		#endregion DropDownPlacementTarget Attached Dependency Property

		#region SuppressErrors Attached Dependency Property

		/// <summary>
		/// Passes each new flag to the WebBrowser's SuppressScriptErrors extension. Other element
		/// types are ignored.
		/// </summary>
		public static readonly DependencyProperty SuppressErrorsProperty = DependencyProperty.RegisterAttached(
			"SuppressErrors",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) => { var element = s as WebBrowser; if (element != null) element.SuppressScriptErrors((bool)e.NewValue); }));

		public static bool GetSuppressErrors(WebBrowser element)
		{
			return (bool)element.GetValue(SuppressErrorsProperty);
		}

		public static void SetSuppressErrors(WebBrowser element, bool value)
		{
			element.SetValue(SuppressErrorsProperty, value);
		}

		#endregion SuppressErrors Attached Dependency Property

		#region AutoScrolling Attached Dependency Property

		/// <summary>
		/// On a ListView, scrolls to the bottom whenever the item collection changes. One
		/// AutoScrollingHandler per ListView is created on first use and kept in a private attached
		/// property, so toggling reuses it. Other element types are ignored.
		/// </summary>
		public static readonly DependencyProperty AutoScrollingProperty = DependencyProperty.RegisterAttached(
			"AutoScrolling",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
				var element = s as ListView;
				if (element != null)
				{
					// Reuses the handler from an earlier toggle, so each ListView gets only one
					// Loaded subscription.
					var helper = GetAutoScrollingHandler(s);
					if (helper == null)
					{
						helper = new AutoScrollingHandler(element);
						SetAutoScrollingHandler(element, helper);
					}

					// The callback runs only on real value changes, so Enable and Disable
					// alternate and the collection handler is added at most once.
					if ((bool)e.NewValue)
						helper.Enable();
					else
						helper.Disable();
				}
				}));

		/// <summary>
		/// Private per-ListView storage for the AutoScrollingHandler.
		/// </summary>
		private static readonly DependencyProperty AutoScrollingHandlerProperty = DependencyProperty.RegisterAttached(
			"AutoScrollingHandler",
			typeof(AutoScrollingHandler),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static bool GetAutoScrolling(DependencyObject element)
		{
			return (bool)element.GetValue(AutoScrollingProperty);
		}

		public static void SetAutoScrolling(DependencyObject element, bool value)
		{
			element.SetValue(AutoScrollingProperty, value);
		}

		private static AutoScrollingHandler GetAutoScrollingHandler(DependencyObject element)
		{
			return (AutoScrollingHandler)element.GetValue(AutoScrollingHandlerProperty);
		}

		private static void SetAutoScrollingHandler(DependencyObject element, AutoScrollingHandler value)
		{
			element.SetValue(AutoScrollingHandlerProperty, value);
		}

		/// <summary>
		/// Links one ListView's item collection changes to its ScrollViewer. It holds the ListView
		/// it was built for and the ScrollViewer found inside it.
		/// </summary>
		private class AutoScrollingHandler
		{
			private ListView listView;
			private ScrollViewer scrollViewer;

			public AutoScrollingHandler(ListView listView)
			{
				this.listView = listView;
				// The ScrollViewer is looked up again on every Loaded. Until the first Loaded it
				// is null, and collection changes are then ignored.
				this.listView.Loaded += (s, e) => scrollViewer = this.listView.FindChild<ScrollViewer>();
			}

			public void Enable()
			{
				((INotifyCollectionChanged)listView.Items).CollectionChanged += AutoScrollerCollectionChanged;
			}

			public void Disable()
			{
				((INotifyCollectionChanged)listView.Items).CollectionChanged -= AutoScrollerCollectionChanged;
			}

			/// <summary>
			/// Any kind of change, including removals and resets, scrolls to the bottom.
			/// </summary>
			private void AutoScrollerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (scrollViewer != null)
					scrollViewer.ScrollToBottom();
			}
		}

		#endregion AutoScrolling Attached Dependency Property

		#region BindableIsActive Attached Dependency Property

		/// <summary>
		/// Defaults to true. Its value is written from the window's message hook once
		/// BindableIsActiveEnabled is set.
		/// </summary>
		public static readonly DependencyProperty BindableIsActiveProperty = DependencyProperty.RegisterAttached(
			"BindableIsActive",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(true));

		/// <summary>
		/// Enabling subscribes OnSourceInitialized. The message hook can only be added once the
		/// window has a native handle, so this must be set before SourceInitialized fires; enabling
		/// it later has no effect on the current window handle.
		/// </summary>
		public static readonly DependencyProperty BindableIsActiveEnabledProperty = DependencyProperty.RegisterAttached(
			"BindableIsActiveEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var window = s as Window;
					if (window != null)
					{
						// Unsubscribes before subscribing, so switching the flag on twice never
						// adds two handlers.
						window.SourceInitialized -= OnSourceInitialized;

						if ((bool)e.NewValue)
							window.SourceInitialized += OnSourceInitialized;
					}
				}));

		public static bool GetBindableIsActive(Window element)
		{
			return (bool)element.GetValue(BindableIsActiveProperty);
		}

		public static void SetBindableIsActive(Window element, bool value)
		{
			element.SetValue(BindableIsActiveProperty, value);
		}

		public static bool GetBindableIsActiveEnabled(DependencyObject element)
		{
			return (bool)element.GetValue(BindableIsActiveEnabledProperty);
		}

		public static void SetBindableIsActiveEnabled(DependencyObject element, bool value)
		{
			element.SetValue(BindableIsActiveEnabledProperty, value);
		}

		/// <summary>
		/// Adds a message hook to the window's HwndSource. The hook rewrites BindableIsActive each
		/// time the caption's active state changes.
		/// </summary>
		private static void OnSourceInitialized(object sender, EventArgs e)
		{
			var window = sender as Window;
			var source = (HwndSource)PresentationSource.FromVisual(window);
			if (source != null)
			{
				// The lambda captures the window, so each window gets its own hook, bound to that
				// window's property.
				source.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
				{
					const int WM_NCACTIVATE = 134;
					if (msg == WM_NCACTIVATE)
					{
						// A nonzero wParam means the non-client area is being drawn as active, and
						// zero means inactive.
						bool active = wParam != IntPtr.Zero;
						window.SetCurrentValue(BindableIsActiveProperty, active);
					}
					// Returns zero without setting handled, so the message still reaches normal
					// window processing.
					return IntPtr.Zero;
				});
			}
		}

		#endregion BindableIsActive Attached Dependency Property

		#region BindableIsCapsLockToggled Attached Dependency Property

		/// <summary>
		/// Binds two-way by default, so bindings push the Caps Lock state back to their source
		/// without an explicit Mode.
		/// </summary>
		public static readonly DependencyProperty BindableIsCapsLockToggledProperty = DependencyProperty.RegisterAttached(
			"BindableIsCapsLockToggled",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Enabling subscribes the focus-within and preview key handlers. They refresh
		/// BindableIsCapsLockToggled, and both are removed first to avoid duplicates.
		/// </summary>
		public static readonly DependencyProperty BindableIsCapsLockToggledEnabledProperty = DependencyProperty.RegisterAttached(
			"BindableIsCapsLockToggledEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as UIElement;
					if (element != null)
					{
						element.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
						element.PreviewKeyDown -= OnPreviewKeyDown;

						if ((bool)e.NewValue)
						{
							element.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
							element.PreviewKeyDown += OnPreviewKeyDown;
						}
					}
				}));

		public static bool GetBindableIsCapsLockToggled(UIElement element)
		{
			return (bool)element.GetValue(BindableIsCapsLockToggledProperty);
		}

		public static void SetBindableIsCapsLockToggled(UIElement element, bool value)
		{
			element.SetValue(BindableIsCapsLockToggledProperty, value);
		}

		public static bool GetBindableIsCapsLockToggledEnabled(UIElement element)
		{
			return (bool)element.GetValue(BindableIsCapsLockToggledEnabledProperty);
		}

		public static void SetBindableIsCapsLockToggledEnabled(UIElement element, bool value)
		{
			element.SetValue(BindableIsCapsLockToggledEnabledProperty, value);
		}

		/// <summary>
		/// Console.CapsLock reads the current keyboard toggle state. SetCurrentValue updates the
		/// value without removing a binding on the property.
		/// </summary>
		private static void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as UIElement).SetCurrentValue(BindableIsCapsLockToggledProperty, Console.CapsLock);
		}

		/// <summary>
		/// Refreshes on every key press that previews through the element, including keys pressed
		/// in child controls.
		/// </summary>
		private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			(sender as UIElement).SetCurrentValue(BindableIsCapsLockToggledProperty, Console.CapsLock);
		}

		#endregion BindableIsCapsLockToggled Attached Dependency Property

		#region BindableIsFocused Attached Dependency Property

		/// <summary>
		/// Binds two-way by default, so a bound source receives focus changes without an explicit
		/// Mode.
		/// </summary>
		public static readonly DependencyProperty BindableIsFocusedProperty = DependencyProperty.RegisterAttached(
			"BindableIsFocused",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Watches both logical and keyboard focus events, gained and lost, all routed to the same
		/// handler. Each is removed before being added again, so toggling never doubles a
		/// subscription.
		/// </summary>
		public static readonly DependencyProperty BindableIsFocusedEnabledProperty = DependencyProperty.RegisterAttached(
			"BindableIsFocusedEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as UIElement;
					if (element != null)
					{
						element.GotFocus -= OnIsFocusedChanged;
						element.GotKeyboardFocus -= OnIsFocusedChanged;
						element.LostFocus -= OnIsFocusedChanged;
						element.LostKeyboardFocus -= OnIsFocusedChanged;

						if ((bool)e.NewValue)
						{
							element.GotFocus += OnIsFocusedChanged;
							element.GotKeyboardFocus += OnIsFocusedChanged;
							element.LostFocus += OnIsFocusedChanged;
							element.LostKeyboardFocus += OnIsFocusedChanged;
						}
					}
				}));

		public static bool GetBindableIsFocused(UIElement element)
		{
			return (bool)element.GetValue(BindableIsFocusedProperty);
		}

		public static void SetBindableIsFocused(UIElement element, bool value)
		{
			element.SetValue(BindableIsFocusedProperty, value);
		}

		public static bool GetBindableIsFocusedEnabled(UIElement element)
		{
			return (bool)element.GetValue(BindableIsFocusedEnabledProperty);
		}

		public static void SetBindableIsFocusedEnabled(UIElement element, bool value)
		{
			element.SetValue(BindableIsFocusedEnabledProperty, value);
		}

		/// <summary>
		/// Recomputes the value from the element's live focus flags instead of the event type. A
		/// focus event that bubbles up from a child therefore still yields true through
		/// IsKeyboardFocusWithin.
		/// </summary>
		private static void OnIsFocusedChanged(object sender, RoutedEventArgs e)
		{
			var element = sender as UIElement;
			element.SetCurrentValue(BindableIsFocusedProperty, element.IsFocused || element.IsKeyboardFocused || element.IsKeyboardFocusWithin);
		}

		#endregion BindableIsFocused Attached Dependency Property

		#region BindableIsMouseOver Attached Dependency Property

		/// <summary>
		/// Binds two-way by default, so the mouse-over state reaches a bound source without an
		/// explicit Mode.
		/// </summary>
		public static readonly DependencyProperty BindableIsMouseOverProperty = DependencyProperty.RegisterAttached(
			"BindableIsMouseOver",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Subscribes MouseEnter and MouseLeave to one handler, removing both first so toggling
		/// cannot stack them.
		/// </summary>
		public static readonly DependencyProperty BindableIsMouseOverEnabledProperty = DependencyProperty.RegisterAttached(
			"BindableIsMouseOverEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as UIElement;
					if (element != null)
					{
						element.MouseEnter -= OnIsMouseOverChanged;
						element.MouseLeave -= OnIsMouseOverChanged;

						if ((bool)e.NewValue)
						{
							element.MouseEnter += OnIsMouseOverChanged;
							element.MouseLeave += OnIsMouseOverChanged;
						}
					}
				}));

		public static bool GetBindableIsMouseOver(UIElement element)
		{
			return (bool)element.GetValue(BindableIsMouseOverProperty);
		}

		public static void SetBindableIsMouseOver(UIElement element, bool value)
		{
			element.SetValue(BindableIsMouseOverProperty, value);
		}

		public static bool GetBindableIsMouseOverEnabled(UIElement element)
		{
			return (bool)element.GetValue(BindableIsMouseOverEnabledProperty);
		}

		public static void SetBindableIsMouseOverEnabled(UIElement element, bool value)
		{
			element.SetValue(BindableIsMouseOverEnabledProperty, value);
		}

		/// <summary>
		/// Copies IsMouseOver as it is when the event fires rather than inferring it from which
		/// event fired.
		/// </summary>
		private static void OnIsMouseOverChanged(object sender, MouseEventArgs e)
		{
			var element = sender as UIElement;
			element.SetCurrentValue(BindableIsMouseOverProperty, element.IsMouseOver);
		}

		#endregion BindableIsMouseOver Attached Dependency Property

		#region BindablePassword Attached Dependency Property

		/// <summary>
		/// A two-way string mirror of a PasswordBox's Password, defaulting to an empty string.
		/// Changes reach the box only while BindablePasswordEnabled is true.
		/// </summary>
		public static readonly DependencyProperty BindablePasswordProperty = DependencyProperty.RegisterAttached(
			"BindablePassword",
			typeof(string),
			typeof(Extensions),
			new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) =>
				{
					var element = s as PasswordBox;
					if (element != null && GetBindablePasswordEnabled(element))
					{
						// Writing Password raises PasswordChanged, which writes BindablePassword
						// back again. Both directions of this round trip are therefore wrapped in
						// RecursiveUpdate on the same PasswordBox.
						element.RecursiveUpdate(() => element.Password = (string)e.NewValue);
					}
				}));


		/// <summary>
		/// Enabling subscribes OnPasswordChanged so that typing flows into BindablePassword. It is
		/// removed first so toggling cannot stack it.
		/// </summary>
		public static readonly DependencyProperty BindablePasswordEnabledProperty = DependencyProperty.RegisterAttached(
			"BindablePasswordEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
			{
				var element = s as PasswordBox;
				element.PasswordChanged -= OnPasswordChanged;
				if ((bool)e.NewValue)
					element.PasswordChanged += OnPasswordChanged;
			}));

		public static bool GetBindablePasswordEnabled(PasswordBox element)
		{
			return (bool)element.GetValue(BindablePasswordEnabledProperty);
		}

		public static void SetBindablePasswordEnabled(PasswordBox element, bool value)
		{
			element.SetValue(BindablePasswordEnabledProperty, value);
		}

		public static string GetBindablePassword(PasswordBox element)
		{
			return (string)element.GetValue(BindablePasswordProperty);
		}

		public static void SetBindablePassword(PasswordBox element, string value)
		{
			element.SetValue(BindablePasswordProperty, value);
		}

		/// <summary>
		/// Copies the typed password into BindablePassword. This is the user-to-source half of the
		/// round trip, and OnPasswordChanged is only subscribed while the feature is enabled.
		/// </summary>
		private static void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;
			passwordBox.RecursiveUpdate(() => SetBindablePassword(passwordBox, passwordBox.Password));
		}

		#endregion BindablePassword Attached Dependency Property

		#region BindableSelectedItems Attached Dependency Property

		/// <summary>
		/// Holds an IList, defaults to null, and is not two-way by default. OnMultiSelectionChanged
		/// fills it from the control.
		/// </summary>
		public static readonly DependencyProperty BindableSelectedItemsProperty = DependencyProperty.RegisterAttached(
			"BindableSelectedItems",
			typeof(IList),
			typeof(Extensions),
			new PropertyMetadata(null));

		/// <summary>
		/// Applies only to MultiSelector controls, subscribing the selection handler and removing
		/// it first.
		/// </summary>
		public static readonly DependencyProperty BindableSelectedItemsEnabledProperty = DependencyProperty.RegisterAttached(
			"BindableSelectedItemsEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as MultiSelector;
					if (element != null)
					{
						element.SelectionChanged -= OnMultiSelectionChanged;
						if ((bool)e.NewValue)
							element.SelectionChanged += OnMultiSelectionChanged;
					}
				}));

		public static IList GetBindableSelectedItems(MultiSelector element)
		{
			return (IList)element.GetValue(BindableSelectedItemsProperty);
		}

		public static void SetBindableSelectedItems(MultiSelector element, IList value)
		{
			element.SetValue(BindableSelectedItemsProperty, value);
		}

		public static bool GetBindableSelectedItemsEnabled(MultiSelector element)
		{
			return (bool)element.GetValue(BindableSelectedItemsEnabledProperty);
		}

		public static void SetBindableSelectedItemsEnabled(MultiSelector element, bool value)
		{
			element.SetValue(BindableSelectedItemsEnabledProperty, value);
		}

		/// <summary>
		/// Stores the object returned by the control's SelectedItems itself, not a new list built
		/// from it.
		/// </summary>
		private static void OnMultiSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var element = sender as MultiSelector;
			element.SetCurrentValue(BindableSelectedItemsProperty, element.SelectedItems);
		}

		#endregion BindableSelectedItems Attached Dependency Property

		#region ClosePopupOnClick Attached Dependency Property

		/// <summary>
		/// On a ButtonBase, closes the enclosing popup when the button is clicked. The Click
		/// handler is removed before any re-add.
		/// </summary>
		public static readonly DependencyProperty ClosePopupOnClickProperty = DependencyProperty.RegisterAttached(
			"ClosePopupOnClick",
			typeof(bool),
			typeof(Extensions),
			new UIPropertyMetadata(false, (s, e) =>
				{
					var element = s as ButtonBase;
					if (element != null)
					{
						element.Click -= ClosePopupOnClick;
						if ((bool)e.NewValue)
							element.Click += ClosePopupOnClick;
					}
				}));

		public static bool GetClosePopupOnClick(ButtonBase element)
		{
			return (bool)element.GetValue(ClosePopupOnClickProperty);
		}

		public static void SetClosePopupOnClick(ButtonBase element, bool value)
		{
			element.SetValue(ClosePopupOnClickProperty, value);
		}

		/// <summary>
		/// Uses FindParentPopup to reach the popup around the button. If none is found, the click
		/// changes nothing.
		/// </summary>
		private static void ClosePopupOnClick(object sender, RoutedEventArgs e)
		{
			var popup = (sender as ButtonBase).FindParentPopup();
			if (popup != null)
				popup.IsOpen = false;
		}

		#endregion ClosePopupOnClick Attached Dependency Property

		#region ComboBoxClosed Attached Dependency Property

		/// <summary>
		/// Registered with only a callback, so the default value is null. A non-null command
		/// subscribes DropDownClosed, and null unsubscribes it.
		/// </summary>
		public static readonly DependencyProperty ComboBoxClosedProperty = DependencyProperty.RegisterAttached(
			"ComboBoxClosed",
			typeof(ICommand),
			typeof(Extensions),
			new UIPropertyMetadata((s, e) =>
				{
					var combobox = s as ComboBox;
					if (combobox == null)
						return;

					combobox.DropDownClosed -= OnComboBoxClosed;
					if (e.NewValue != null)
						combobox.DropDownClosed += OnComboBoxClosed;
				}));

		public static ICommand GetComboBoxClosed(ComboBox combobox)
		{
			return (ICommand)combobox.GetValue(ComboBoxClosedProperty);
		}

		public static void SetComboBoxClosed(ComboBox combobox, ICommand value)
		{
			combobox.SetValue(ComboBoxClosedProperty, value);
		}

		/// <summary>
		/// Reads the command from the ComboBox when the drop-down closes, so a replaced command is
		/// picked up without resubscribing. The current SelectedItem, possibly null, is used both
		/// for CanExecute and as the Execute parameter.
		/// </summary>
		private static void OnComboBoxClosed(object sender, EventArgs e)
		{
			var combobox = sender as ComboBox;
			if (combobox == null)
				return;

			var command = combobox.GetValue(ComboBoxClosedProperty) as ICommand;
			if (command != null && command.CanExecute(combobox.SelectedItem))
				command.Execute(combobox.SelectedItem);
		}

		#endregion ComboBoxClosed Attached Dependency Property

		#region ComboBoxOpened Attached Dependency Property

		/// <summary>
		/// Mirrors ComboBoxClosed for DropDownOpened: a non-null command subscribes the handler,
		/// and null removes it.
		/// </summary>
		public static readonly DependencyProperty ComboBoxOpenedProperty = DependencyProperty.RegisterAttached(
			"ComboBoxOpened",
			typeof(ICommand),
			typeof(Extensions),
			new UIPropertyMetadata((s, e) =>
				{
					var combobox = s as ComboBox;
					if (combobox == null)
						return;

					combobox.DropDownOpened -= OnComboBoxOpened;
					if (e.NewValue != null)
						combobox.DropDownOpened += OnComboBoxOpened;
				}));

		public static ICommand GetComboBoxOpened(ComboBox combobox)
		{
			return (ICommand)combobox.GetValue(ComboBoxOpenedProperty);
		}

		public static void SetComboBoxOpened(ComboBox combobox, ICommand value)
		{
			combobox.SetValue(ComboBoxOpenedProperty, value);
		}

		/// <summary>
		/// Runs the opened command with the current SelectedItem, but only after CanExecute accepts
		/// that same item.
		/// </summary>
		private static void OnComboBoxOpened(object sender, EventArgs e)
		{
			var combobox = sender as ComboBox;
			if (combobox == null)
				return;

			var command = combobox.GetValue(ComboBoxOpenedProperty) as ICommand;
			if (command != null && command.CanExecute(combobox.SelectedItem))
				command.Execute(combobox.SelectedItem);
		}

		#endregion ComboBoxOpened Attached Dependency Property

		#region [Disabled/Checked/Indeterminate]ToolTip Attached Dependency Properties

		/// <summary>
		/// The three conditional tooltips share one callback. Setting any of them hooks the enabled
		/// and toggle state events and then applies the right tooltip at once.
		/// </summary>
		public static readonly DependencyProperty DisabledToolTipProperty = DependencyProperty.RegisterAttached(
			"DisabledToolTip",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null, OnConditionalToolTipChanged));

		public static object GetDisabledToolTip(FrameworkElement element)
		{
			return element.GetValue(DisabledToolTipProperty);
		}

		public static void SetDisabledToolTip(FrameworkElement element, object value)
		{
			element.SetValue(DisabledToolTipProperty, value);
		}

		public static readonly DependencyProperty CheckedToolTipProperty = DependencyProperty.RegisterAttached(
			"CheckedToolTip",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null, OnConditionalToolTipChanged));

		public static object GetCheckedToolTip(ToggleButton element)
		{
			return element.GetValue(CheckedToolTipProperty);
		}

		public static void SetCheckedToolTip(ToggleButton element, object value)
		{
			element.SetValue(CheckedToolTipProperty, value);
		}

		public static readonly DependencyProperty IndeterminateToolTipProperty = DependencyProperty.RegisterAttached(
			"IndeterminateToolTip",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null, OnConditionalToolTipChanged));

		public static object GetIndeterminateToolTip(ToggleButton element)
		{
			return element.GetValue(IndeterminateToolTipProperty);
		}

		public static void SetIndeterminateToolTip(ToggleButton element, object value)
		{
			element.SetValue(IndeterminateToolTipProperty, value);
		}

		/// <summary>
		/// Private slot for the ToolTip that was in place before a conditional tooltip replaced it.
		/// Whether the slot holds a local value, not what that value is, tells SetToolTip that an
		/// original has been saved.
		/// </summary>
		private static readonly DependencyProperty OriginalToolTipProperty = DependencyProperty.RegisterAttached(
			"OriginalToolTip",
			typeof(object),
			typeof(Extensions));

		/// <summary>
		/// Works in two layers: enabled-state handling for any FrameworkElement, plus checked-state
		/// handling when the element is a ToggleButton.
		/// </summary>
		static void OnConditionalToolTipChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var element = source as FrameworkElement;
			if (element != null)
			{
				element.IsEnabledChanged -= OnIsEnabledPropertyChanged;
				// Removing and then adding keeps exactly one IsEnabledChanged subscription,
				// however many of the three properties are set.
				element.IsEnabledChanged += OnIsEnabledPropertyChanged;

				// Applies the current state immediately. A default event-args value is enough
				// because the handler never reads it.
				OnIsEnabledPropertyChanged(source, default(DependencyPropertyChangedEventArgs));
			}

			var toggleButton = source as ToggleButton;
			if (toggleButton != null)
			{
				toggleButton.Checked -= OnToggleButtonPropertyChanged;
				toggleButton.Checked += OnToggleButtonPropertyChanged;
				toggleButton.Unchecked -= OnToggleButtonPropertyChanged;
				toggleButton.Unchecked += OnToggleButtonPropertyChanged;
				toggleButton.Indeterminate -= OnToggleButtonPropertyChanged;
				toggleButton.Indeterminate += OnToggleButtonPropertyChanged;

				// Re-evaluates the checked state straight away. The argument is null because the
				// handler does not use the event args.
				OnToggleButtonPropertyChanged(source, null);
			}
		}

		/// <summary>
		/// While the element is disabled, DisabledToolTip takes over. Once it is enabled again the
		/// saved original is restored, and the toggle rules then run, which may apply a checked or
		/// indeterminate tooltip on top.
		/// </summary>
		static void OnIsEnabledPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var element = sender as FrameworkElement;
			if (element.IsEnabled)
				SetToolTip(element, null);
			else
			{
				var toolTip = GetDisabledToolTip(element);
				// Without ShowOnDisabled, a disabled element would not display its tooltip, so it
				// is switched on whenever a disabled tooltip exists.
				if (toolTip != null)
					element.SetValue(ToolTipService.ShowOnDisabledProperty, true);

				SetToolTip(element, toolTip);
			}

			OnToggleButtonPropertyChanged(sender, null);
		}

		/// <summary>
		/// Acts only on an enabled ToggleButton, so a disabled element keeps its disabled tooltip.
		/// </summary>
		static void OnToggleButtonPropertyChanged(object sender, RoutedEventArgs e)
		{
			var toggleButton = sender as ToggleButton;
			if (toggleButton != null && toggleButton.IsEnabled)
			{
				// IsChecked true picks CheckedToolTip, null picks IndeterminateToolTip, and false
				// passes null, which restores the original tooltip.
				SetToolTip(toggleButton, toggleButton.IsChecked == true ? GetCheckedToolTip(toggleButton) : toggleButton.IsChecked == null ? GetIndeterminateToolTip(toggleButton) : null);
			}
		}

		/// <summary>
		/// Passing a tooltip shows it and saves the original the first time. Passing null restores
		/// the original and empties the slot. For example, an element with ToolTip "Save" that gets
		/// disabled with DisabledToolTip "Locked" saves "Save" and shows "Locked"; enabling it
		/// again puts "Save" back.
		/// </summary>
		static void SetToolTip(FrameworkElement element, object toolTip)
		{
			object originalValue = element.ReadLocalValue(OriginalToolTipProperty);
			if (toolTip != null)
			{
				// The original is saved only when the slot is unset, so a chain of overrides
				// (disabled, then checked) still restores the very first tooltip.
				if (originalValue == DependencyProperty.UnsetValue)
					element.SetValue(OriginalToolTipProperty, element.ToolTip);

				element.SetCurrentValue(FrameworkElement.ToolTipProperty, toolTip);
			}
			else if (originalValue != DependencyProperty.UnsetValue)
			{
				// Clearing the slot before writing marks that nothing is saved. A saved null
				// counts as a real original too, because ReadLocalValue returns null rather than
				// UnsetValue for it.
				element.ClearValue(OriginalToolTipProperty);
				element.SetCurrentValue(FrameworkElement.ToolTipProperty, originalValue);
			}
		}

		#endregion [Disabled/Checked/Indeterminate]ToolTip Attached Dependency Properties

		#region Desired[Min|Max]Witdh,Height Attached Dependency Properties

		/// <summary>
		/// The defaults mirror FrameworkElement's own sizing defaults: NaN for width and height, 0
		/// for minimums and positive infinity for maximums. No size property has a callback.
		/// </summary>
		public static readonly DependencyProperty DesiredWidthProperty = DependencyProperty.RegisterAttached(
			"DesiredWidth",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(Double.NaN));

		/// <summary>
		/// Also declared as an extension method, so it can be called as element.GetDesiredWidth().
		/// </summary>
		public static double GetDesiredWidth(this DependencyObject element)
		{
			return (double)element.GetValue(DesiredWidthProperty);
		}

		public static void SetDesiredWidth(DependencyObject element, double desiredWidth)
		{
			element.SetValue(DesiredWidthProperty, desiredWidth);
		}

		public static readonly DependencyProperty DesiredHeightProperty = DependencyProperty.RegisterAttached(
			"DesiredHeight",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(Double.NaN));

		public static double GetDesiredHeight(this DependencyObject element)
		{
			return (double)element.GetValue(DesiredHeightProperty);
		}

		public static void SetDesiredHeight(DependencyObject element, double desiredHeight)
		{
			element.SetValue(DesiredHeightProperty, desiredHeight);
		}

		public static readonly DependencyProperty DesiredMinWidthProperty = DependencyProperty.RegisterAttached(
			"DesiredMinWidth",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(0.0));

		public static double GetDesiredMinWidth(DependencyObject element)
		{
			return (double)element.GetValue(DesiredMinWidthProperty);
		}

		public static void SetDesiredMinWidth(DependencyObject element, double desiredMinWidth)
		{
			element.SetValue(DesiredMinWidthProperty, desiredMinWidth);
		}

		public static readonly DependencyProperty DesiredMaxWidthProperty = DependencyProperty.RegisterAttached(
			"DesiredMaxWidth",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(Double.PositiveInfinity));

		public static double GetDesiredMaxWidth(DependencyObject element)
		{
			return (double)element.GetValue(DesiredMaxWidthProperty);
		}

		public static void SetDesiredMaxWidth(DependencyObject element, double desiredMaxWidth)
		{
			element.SetValue(DesiredMaxWidthProperty, desiredMaxWidth);
		}

		public static readonly DependencyProperty DesiredMinHeightProperty = DependencyProperty.RegisterAttached(
			"DesiredMinHeight",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(0.0));

		public static double GetDesiredMinHeight(DependencyObject element)
		{
			return (double)element.GetValue(DesiredMinHeightProperty);
		}

		public static void SetDesiredMinHeight(DependencyObject element, double desiredMinHeight)
		{
			element.SetValue(DesiredMinHeightProperty, desiredMinHeight);
		}

		public static readonly DependencyProperty DesiredMaxHeightProperty = DependencyProperty.RegisterAttached(
			"DesiredMaxHeight",
			typeof(double),
			typeof(Extensions),
			new PropertyMetadata(Double.PositiveInfinity));

		public static double GetDesiredMaxHeight(DependencyObject element)
		{
			return (double)element.GetValue(DesiredMaxHeightProperty);
		}

		public static void SetDesiredMaxHeight(DependencyObject element, double desiredMaxHeight)
		{
			element.SetValue(DesiredMaxHeightProperty, desiredMaxHeight);
		}

		#endregion Desired[Min|Max]Witdh,Height Attached Dependency Properties

		#region DialogResult Attached Dependency Property

		/// <summary>
		/// Holds any object on a Window and has no callback.
		/// </summary>
		public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached(
			"DialogResult",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null));

		public static object GetDialogResult(Window element)
		{
			return element.GetValue(DialogResultProperty);
		}

		public static void SetDialogResult(Window element, object value)
		{
			element.SetValue(DialogResultProperty, value);
		}

		#endregion DialogResult Attached Dependency Property

		#region DragOnMouseLeftButtonDown Attached Dependency Property

		/// <summary>
		/// On a Window, starts a drag of the window whenever the left mouse button goes down on it.
		/// The handler is removed before any re-add.
		/// </summary>
		public static readonly DependencyProperty DragOnMouseLeftButtonDownProperty = DependencyProperty.RegisterAttached(
			"DragOnMouseLeftButtonDown",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as Window;
					if (element != null)
					{
						element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
						if ((bool)e.NewValue)
							element.MouseLeftButtonDown += OnMouseLeftButtonDown;
					}
				}));

		public static bool GetDragOnMouseLeftButtonDown(Window element)
		{
			return (bool)element.GetValue(DragOnMouseLeftButtonDownProperty);
		}

		public static void SetDragOnMouseLeftButtonDown(Window element, bool value)
		{
			element.SetValue(DragOnMouseLeftButtonDownProperty, value);
		}

		/// <summary>
		/// DragMove is called while the left button is pressed, which is the state it requires.
		/// </summary>
		private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			(sender as Window).DragMove();
		}

		#endregion DragOnMouseLeftButtonDown Attached Dependency Property

		#region DropDown Attached Dependency Property

		/// <summary>
		/// Links a Popup to a ToggleButton so the button's IsChecked drives the popup. Replacing
		/// the popup undoes everything that was wired on the old one before wiring the new one.
		/// </summary>
		public static readonly DependencyProperty DropDownProperty = DependencyProperty.RegisterAttached(
			"DropDown",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(null, (s, e) =>
				{
					var element = s as ToggleButton;
					// The placement target is read at this moment only. This is why
					// DropDownPlacementTarget has to be set first.
					var target = GetDropDownPlacementTarget(element);
					if (element != null)
					{
						// Clears the values and bindings this callback set on the previous popup
						// and removes every handler it added, including the two on the
						// ToggleButton.
						var oldPopup = e.OldValue as Popup;
						if (oldPopup != null)
						{
							oldPopup.ClearValue(Popup.StaysOpenProperty);
							oldPopup.ClearValue(Popup.PlacementTargetProperty);
							BindingOperations.ClearBinding(oldPopup, FrameworkElement.DataContextProperty);
							BindingOperations.ClearBinding(oldPopup, Popup.IsOpenProperty);
							oldPopup.Opened -= OnDropDownOpened;
							oldPopup.Closed -= OnDropDownClosed;
							oldPopup.KeyDown -= OnDropDownKeyDown;
							element.PreviewKeyDown -= OnDropDownPreviewKeyDown;
							element.IsVisibleChanged -= OnDropDownIsVisibleChanged;
						}

						var popup = e.NewValue as Popup;
						if (popup != null)
						{
							// With StaysOpen false, the popup closes when focus or a mouse click
							// goes elsewhere.
							popup.SetValue(Popup.StaysOpenProperty, false);
							// Back-link from the popup to its button, which the opened and closed
							// handlers use to reach the button.
							SetParentToggleButton(popup, element);
                            if (target != null)
                                popup.SetValue(Popup.PlacementTargetProperty, target);
                            else
                                popup.SetValue(Popup.PlacementTargetProperty, element);

    	                    // The popup inherits the button's DataContext through a binding, so
    	                    // its content binds against the same data.
    	                    popup.SetBinding(FrameworkElement.DataContextProperty, new Binding(FrameworkElement.DataContextProperty.Name) { Source = element });
							// Popup.IsOpen binds two-way by default, so the popup closing also
							// unchecks the button.
							popup.SetBinding(Popup.IsOpenProperty, new Binding(ToggleButton.IsCheckedProperty.Name) { Source = element });
							popup.Opened += OnDropDownOpened;
							popup.Closed += OnDropDownClosed;
							popup.KeyDown += OnDropDownKeyDown;
							element.PreviewKeyDown += OnDropDownPreviewKeyDown;
							element.IsVisibleChanged += OnDropDownIsVisibleChanged;
						}
					}
				}));

		/// <summary>
		/// Public link from a popup to the ToggleButton that owns it. The DropDown callback sets
		/// it.
		/// </summary>
		public static readonly DependencyProperty ParentToggleButtonProperty = DependencyProperty.RegisterAttached(
			"ParentToggleButton",
			typeof(ToggleButton),
			typeof(Extensions),
			new PropertyMetadata());

		public static Popup GetDropDown(ToggleButton element)
		{
			return (Popup)element.GetValue(DropDownProperty);
		}

		public static void SetDropDown(ToggleButton element, Popup value)
		{
			element.SetValue(DropDownProperty, value);
		}

		public static ToggleButton GetParentToggleButton(Popup popup)
		{
			return (ToggleButton)popup.GetValue(ParentToggleButtonProperty);
		}

		public static void SetParentToggleButton(Popup popup, ToggleButton value)
		{
			popup.SetValue(ParentToggleButtonProperty, value);
		}

		/// <summary>
		/// While the popup is open the button ignores hit testing. A click on it then only
		/// dismisses the popup through StaysOpen instead of also toggling the button.
		/// </summary>
		private static void OnDropDownOpened(object sender, EventArgs e)
		{
			var parentToggleButton = GetParentToggleButton(sender as Popup);
			parentToggleButton.IsHitTestVisible = false;
		}
		private static void OnDropDownClosed(object sender, EventArgs e)
		{
			var parentToggleButton = GetParentToggleButton(sender as Popup);
			parentToggleButton.IsHitTestVisible = true;
		}

		/// <summary>
		/// Escape with no modifiers inside the popup closes it and marks the key handled.
		/// </summary>
		private static void OnDropDownKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Match(Key.Escape, ModifierKeys.None))
			{
				(sender as Popup).IsOpen = false;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handles keys on the button before the button itself sees them. Escape closes the popup,
		/// and Space flips it. Marking them handled keeps the button's own key handling from also
		/// acting on them.
		/// </summary>
		private static void OnDropDownPreviewKeyDown(object sender, KeyEventArgs e)
		{
			var popup = GetDropDown(sender as ToggleButton);
			if (e.Match(Key.Escape, ModifierKeys.None))
			{
				popup.IsOpen = false;
				e.Handled = true;
			}
			if (e.Match(Key.Space, ModifierKeys.None))
			{
				popup.IsOpen = !popup.IsOpen;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Closes the popup when the button becomes invisible, so the popup does not stay open
		/// without its button.
		/// </summary>
		private static void OnDropDownIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var popup = GetDropDown(sender as ToggleButton);
			if (Equals(e.NewValue, false))
				popup.IsOpen = false;
		}

		#endregion DropDown Attached Dependency Property

		#region FocusNextOnEnter Attached Dependency Property

		/// <summary>
		/// Applies to both UIElement and ContentElement, which have separate KeyUp events. Both
		/// checks run, but an object can only be one of the two.
		/// </summary>
		public static readonly DependencyProperty FocusNextOnEnterProperty = DependencyProperty.RegisterAttached(
			"FocusNextOnEnter",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					if (s is UIElement)
					{
						var element = (UIElement)s;
						element.KeyUp -= FocusNextOnEnter;
						if ((bool)e.NewValue)
							element.KeyUp += FocusNextOnEnter;
					}
					if (s is ContentElement)
					{
						var element = (ContentElement)s;
						element.KeyUp -= FocusNextOnEnter;
						if ((bool)e.NewValue)
							element.KeyUp += FocusNextOnEnter;
					}
				}));

		public static bool GetFocusNextOnEnter(DependencyObject element)
		{
			return (bool)element.GetValue(FocusNextOnEnterProperty);
		}

		public static void SetFocusNextOnEnter(DependencyObject element, bool value)
		{
			element.SetValue(FocusNextOnEnterProperty, value);
		}

		/// <summary>
		/// Moves from whichever element currently has keyboard focus, which may be a child of the
		/// element the handler is on, since KeyUp bubbles.
		/// </summary>
		private static void FocusNextOnEnter(object sender, KeyEventArgs e)
		{
			if (e.Match(Key.Return, ModifierKeys.None))
			{
				var element = Keyboard.FocusedElement;
				if (element is UIElement)
					(element as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				else if (element is ContentElement)
					(element as ContentElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		#endregion FocusNextOnEnter Attached Dependency Property

		#region FocusOnLoad Attached Dependency Property

		/// <summary>
		/// Handles FrameworkElement and FrameworkContentElement separately because their Loaded
		/// events are declared on separate types.
		/// </summary>
		public static readonly DependencyProperty FocusOnLoadProperty = DependencyProperty.RegisterAttached(
			"FocusOnLoad",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
			{
				if (s is FrameworkElement)
				{
					var element = (FrameworkElement)s;
					element.Loaded -= FocusOnLoad;
					if ((bool)e.NewValue)
						element.Loaded += FocusOnLoad;
				}
				if (s is FrameworkContentElement)
				{
					var element = (FrameworkContentElement)s;
					element.Loaded -= FocusOnLoad;
					if ((bool)e.NewValue)
						element.Loaded += FocusOnLoad;
				}
			}));

		public static bool GetFocusOnLoad(DependencyObject element)
		{
			return (bool)element.GetValue(FocusOnLoadProperty);
		}

		public static void SetFocusOnLoad(DependencyObject element, bool value)
		{
			element.SetValue(FocusOnLoadProperty, value);
		}

		/// <summary>
		/// Runs on every Loaded, so an element that is unloaded and loaded again takes focus again.
		/// </summary>
		private static void FocusOnLoad(object sender, System.Windows.RoutedEventArgs e)
		{
			(sender as IInputElement).Focus();
		}

		#endregion FocusOnLoad Attached Dependency Property

		#region FullScreenMode Attached Dependency Property

		/// <summary>
		/// Inherits and binds two-way by default. On a Window it maximises the window; on
		/// descendants marked CollapseInFullScreenMode it hides them. Leaving full screen restores
		/// the values that were replaced.
		/// </summary>
		public static readonly DependencyProperty FullScreenModeProperty = DependencyProperty.RegisterAttached(
			"FullScreenMode",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) =>
				{
					var value = (bool)e.NewValue;
					if (s is Window)
					{
						var element = (Window)s;
						// Only resizable windows are maximised. Full screen on other windows still
						// subscribes the restore watcher.
						if (element.ResizeMode == ResizeMode.CanResize || element.ResizeMode == ResizeMode.CanResizeWithGrip)
							SetValueInFullScreenMode(value, element, Window.WindowStateProperty, WindowState.Maximized);

						// While in full screen, a state change away from Maximized turns the mode
						// off again.
						element.StateChanged -= OnWindowRestored;
						if (value)
							element.StateChanged += OnWindowRestored;
					}
					else if (GetCollapseInFullScreenMode(s))
					{
						// A UIElement is collapsed, and a row or column definition is shrunk to
						// zero length. Other types marked CollapseInFullScreenMode are left alone.
						if (s is UIElement)
							SetValueInFullScreenMode(value, s, UIElement.VisibilityProperty, Visibility.Collapsed);
						else if (s is RowDefinition)
							SetValueInFullScreenMode(value, s, RowDefinition.HeightProperty, new GridLength(0));
						else if (s is ColumnDefinition)
							SetValueInFullScreenMode(value, s, ColumnDefinition.WidthProperty, new GridLength(0));
					}
				}));

		public static bool GetFullScreenMode(DependencyObject element)
		{
			return (bool)element.GetValue(FullScreenModeProperty);
		}

		public static void SetFullScreenMode(DependencyObject element, bool value)
		{
			element.SetValue(FullScreenModeProperty, value);
		}

		#endregion FullScreenMode Attached Dependency Property

		#region CollapseInFullScreenMode Attached Dependency Property

		public static readonly DependencyProperty CollapseInFullScreenModeProperty = DependencyProperty.RegisterAttached(
			"CollapseInFullScreenMode",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false));

		public static bool GetCollapseInFullScreenMode(DependencyObject element)
		{
			return (bool)element.GetValue(CollapseInFullScreenModeProperty);
		}

		public static void SetCollapseInFullScreenMode(DependencyObject element, bool value)
		{
			element.SetValue(CollapseInFullScreenModeProperty, value);
		}

		#endregion CollapseInFullScreenMode Attached Dependency Property

		/// <summary>
		/// The default is a fresh private object. Any value saved here, including null, compares
		/// different from it, which tells SetValueInFullScreenMode whether a value was saved.
		/// </summary>
		private static readonly DependencyProperty FullScreenModePreviousValueProperty = DependencyProperty.RegisterAttached(
			"FullScreenModePreviousValue",
			typeof(object),
			typeof(Extensions),
			new PropertyMetadata(new object()));

		/// <summary>
		/// Entering full screen saves the current value and writes the full-screen value, but only
		/// if they differ. Leaving writes the saved value back. For example, Visible is saved and
		/// Collapsed applied, then Visible returns. An element that was already Collapsed saves
		/// nothing and stays Collapsed afterwards.
		/// </summary>
		private static void SetValueInFullScreenMode(bool fullScreen, DependencyObject element, DependencyProperty property, object value)
		{
			if (fullScreen)
			{
				var oldvalue = element.GetValue(property);
				if (!Equals(value, oldvalue))
				{
					element.SetValue(FullScreenModePreviousValueProperty, oldvalue);
					// SetCurrentValue leaves any binding or local value source on the target
					// property in place.
					element.SetCurrentValue(property, value);
				}
			}
			else
			{
				var oldvalue = element.GetValue(FullScreenModePreviousValueProperty);
				// A reference comparison with the sentinel: if nothing was saved, leaving full
				// screen changes nothing.
				if (oldvalue != FullScreenModePreviousValueProperty.DefaultMetadata.DefaultValue)
				{
					element.ClearValue(FullScreenModePreviousValueProperty);
					element.SetCurrentValue(property, oldvalue);
				}
			}
		}

		/// <summary>
		/// Clears FullScreenMode when the window is no longer maximised. That rerun of the callback
		/// restores the saved WindowState and removes this handler.
		/// </summary>
		private static void OnWindowRestored(object sender, EventArgs e)
		{
			var element = (Window)sender;
			if (element.WindowState != WindowState.Maximized)
				element.SetCurrentValue(FullScreenModeProperty, false);
		}

		#region HelpTopic Attached Dependency Property

		/// <summary>
		/// Inherits down the element tree with a null default and has no callback.
		/// </summary>
		public static readonly DependencyProperty HelpTopicProperty = DependencyProperty.RegisterAttached(
			"HelpTopic",
			typeof(string),
			typeof(Extensions),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		public static string GetHelpTopic(DependencyObject element)
		{
			return (string)element.GetValue(HelpTopicProperty);
		}

		public static void SetHelpTopic(DependencyObject element, string value)
		{
			element.SetValue(HelpTopicProperty, value);
		}

		#endregion HelpTopic Attached Dependency Property

		#region HorizontalScrollingEnabled Attached Dependency Property

		/// <summary>
		/// Defers setup to Loaded, because the ScrollViewer inside a template is only available
		/// once the element is loaded.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollingEnabledProperty = DependencyProperty.RegisterAttached(
			"HorizontalScrollingEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as FrameworkElement;
					if (element != null)
					{
						element.Loaded -= SetupHorizontalScrolling;
						if ((bool)e.NewValue)
							element.Loaded += SetupHorizontalScrolling;
					}
				}));

		public static bool GetHorizontalScrollingEnabled(DependencyObject element)
		{
			return (bool)element.GetValue(HorizontalScrollingEnabledProperty);
		}

		public static void SetHorizontalScrollingEnabled(DependencyObject element, bool value)
		{
			element.SetValue(HorizontalScrollingEnabledProperty, value);
		}

		/// <summary>
		/// Uses the element itself if it is a ScrollViewer, and otherwise the ScrollViewer that
		/// FindChild returns. The wheel handler is removed before being added, so repeated Loaded
		/// events do not stack it.
		/// </summary>
		private static void SetupHorizontalScrolling(object sender, RoutedEventArgs e)
		{
			var elm = (sender as ScrollViewer ?? (sender as FrameworkElement).FindChild<ScrollViewer>());
			if (elm != null)
			{
				elm.PreviewMouseWheel -= ScrollOnMouseWheel;
				elm.PreviewMouseWheel += ScrollOnMouseWheel;
			}
		}

		/// <summary>
		/// Turns the wheel into horizontal scrolling when a horizontal bar is visible and either no
		/// vertical bar is visible or Shift is held. In every other case the wheel keeps its normal
		/// vertical behaviour.
		/// </summary>
		private static void ScrollOnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var scrollViewer = sender as ScrollViewer;
			var shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
			var verticalBar = scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
			if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible && (!verticalBar || shiftDown))
			{
				// Mouse.MouseWheelDeltaForOneLine is 120, so Delta 240 with WheelScrollLines 3
				// gives 2*3 = 6 lines. Integer division sends deltas smaller than 120 to 0 lines.
				int numLines = Math.Abs(e.Delta / Mouse.MouseWheelDeltaForOneLine) * System.Windows.SystemParameters.WheelScrollLines;
				// In right-to-left layout the direction is flipped, so the wheel keeps moving
				// content the same visual way.
				int wheelDelta = (scrollViewer.FlowDirection == System.Windows.FlowDirection.RightToLeft) ? -e.Delta : e.Delta;
				for (int i = 0; i < numLines; ++i)
				{
					// A negative wheel delta (wheel down) scrolls right, and a positive one
					// scrolls left, one line call per computed line.
					if (wheelDelta < 0)
					{
						scrollViewer.LineRight();
					}
					else
					{
						scrollViewer.LineLeft();
					}
				}
				// Marked handled even when the line count is 0, so the vertical scrolling of this
				// wheel event is always suppressed here.
				e.Handled = true;
			}
		}

		#endregion HorizontalScrollingEnabled Attached Dependency Property

		#region InputFilter Attached Dependency Property

		/// <summary>
		/// The string lists the characters allowed for input. A non-null value subscribes the key
		/// and text filters, and null removes them.
		/// </summary>
		public static readonly DependencyProperty InputFilterProperty = DependencyProperty.RegisterAttached(
			"InputFilter",
			typeof(string),
			typeof(Extensions),
			new PropertyMetadata(null, (s, e) =>
				{
					if (s is UIElement)
					{
						var element = (UIElement)s;
						element.PreviewKeyDown -= KeyInputFilter;
						element.PreviewTextInput -= TextInputFilter;
						if (e.NewValue != null)
						{
							element.PreviewKeyDown += KeyInputFilter;
							element.PreviewTextInput += TextInputFilter;
						}
					}
					if (s is ContentElement)
					{
						var element = (ContentElement)s;
						element.PreviewKeyDown -= KeyInputFilter;
						element.PreviewTextInput -= TextInputFilter;
						if (e.NewValue != null)
						{
							element.PreviewKeyDown += KeyInputFilter;
							element.PreviewTextInput += TextInputFilter;
						}
					}
				}));

		public static string GetInputFilter(DependencyObject element)
		{
			return (string)element.GetValue(InputFilterProperty);
		}

		public static void SetInputFilter(DependencyObject element, string value)
		{
			element.SetValue(InputFilterProperty, value);
		}

		/// <summary>
		/// Blocks Space at key level unless the allowed set contains a space. Space is checked
		/// here, separately from text input.
		/// </summary>
		private static void KeyInputFilter(object sender, KeyEventArgs e)
		{
			var value = GetInputFilter(sender as DependencyObject);
			if (e.Match(Key.Space, ModifierKeys.None) && value.IndexOf(' ') < 0)
				e.Handled = true;
		}

		/// <summary>
		/// Blocks any text whose whole string does not occur in the allowed set. With
		/// "0123456789.", typing "5" passes and "a" (IndexOf -1) is blocked.
		/// </summary>
		private static void TextInputFilter(object sender, TextCompositionEventArgs e)
		{
			var value = GetInputFilter(sender as DependencyObject);
			if (value.IndexOf(e.Text) < 0)
				e.Handled = true;
		}

		#endregion InputFilter Attached Dependency Property

		#region RecalculateWindowBounds Attached Dependency Property

		/// <summary>
		/// On a Window, adds a message hook when the native window is created. The hook reshapes
		/// the client area of the maximised window.
		/// </summary>
		public static readonly DependencyProperty RecalculateWindowBoundsProperty = DependencyProperty.RegisterAttached(
			"RecalculateWindowBounds", typeof(bool), typeof(Extensions),
			new FrameworkPropertyMetadata(false, (s, e) =>
			{
				if (s is Window)
				{
					var element = (Window)s;
					element.SourceInitialized -= RecalculateWindowBounds;
					if ((bool)e.NewValue)
						element.SourceInitialized += RecalculateWindowBounds;
				}
			}));

		public static bool GetRecalculateWindowBounds(Window element)
		{
			return (bool)element.GetValue(RecalculateWindowBoundsProperty);
		}

		public static void SetRecalculateWindowBounds(Window element, bool value)
		{
			element.SetValue(RecalculateWindowBoundsProperty, value);
		}

		/// <summary>
		/// The hook is added once per SourceInitialized, so the flag must be set before the
		/// window's handle is created.
		/// </summary>
		private static void RecalculateWindowBounds(object sender, EventArgs e)
		{
			if (PresentationSource.FromVisual(sender as Window) is HwndSource source)
			{
				source.AddHook(RecalculateWindowBoundsHook);
			}
		}

		/// <summary>
		/// Handles WM_NCCALCSIZE only while the window is maximised. It takes the default client
		/// rectangle, raises its top by one caption height, trims it when an auto-hide taskbar
		/// shares the monitor, and writes it back.
		/// </summary>
		private static IntPtr RecalculateWindowBoundsHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == Win32.WM_NCCALCSIZE && Win32.IsZoomed(hwnd))
			{
				// Marked handled so WPF does not run its own default processing after this hook's
				// adjusted result.
				handled = true;

				// Lets Windows compute the normal client rectangle first. The first RECT at lParam
				// then holds that result.
				IntPtr result = Win32.DefWindowProc(hwnd, (uint)msg, wParam, lParam);
				var rect = (Win32.RECT)Marshal.PtrToStructure(lParam, typeof(Win32.RECT));
				// Moves the top edge up by the caption height, so the client area also covers the
				// caption band.
				rect.top -= Win32.GetSystemMetrics(Win32.SM_CYCAPTION);

				// Looks up the taskbar by its window class. The trim applies only when the taskbar
				// sits on the same monitor as this window.
				var taskBarHandle = Win32.FindWindow("Shell_TrayWnd", null);
				if (taskBarHandle != IntPtr.Zero && Win32.MonitorFromWindow(hwnd, Win32.MONITOR_DEFAULTTONEAREST) == Win32.MonitorFromWindow(taskBarHandle, Win32.MONITOR_DEFAULTTONEAREST))
				{
					// cbSize must hold the structure size before SHAppBarMessage is called.
					var taskBarState = new Win32.APPBARDATA { cbSize = Marshal.SizeOf<Win32.APPBARDATA>() };
					taskBarState.hWnd = taskBarHandle;
					// Only an auto-hide taskbar triggers the trim. A visible taskbar leaves the
					// rectangle as computed.
					if ((Win32.SHAppBarMessage(Win32.ABM_GETSTATE, ref taskBarState) & Win32.ABS_AUTOHIDE) == Win32.ABS_AUTOHIDE)
					{
						Win32.SHAppBarMessage(Win32.ABM_GETTASKBARPOS, ref taskBarState);
						// Pulls the edge that faces the taskbar inward by 2 pixels, leaving that
						// strip of the monitor uncovered by the window.
						switch (taskBarState.uEdge)
						{
							case Win32.ABE_LEFT:
								rect.left += 2;
								break;
							case Win32.ABE_TOP:
								rect.top += 2;
								break;
							case Win32.ABE_RIGHT:
								rect.right -= 2;
								break;
							case Win32.ABE_BOTTOM:
								rect.bottom -= 2;
								break;
						}
					}
				}

				// Writes the adjusted rectangle back in place, so Windows uses it as the new
				// client area.
				Marshal.StructureToPtr(rect, lParam, false);

				return result;
			}
			// Other messages, and the non-maximised case, return zero with handled still false, so
			// normal processing continues.
			return IntPtr.Zero;
		}

		/// <summary>
		/// P/Invoke declarations plus the Win32 message, metric, monitor and app-bar constants used
		/// by RecalculateWindowBoundsHook.
		/// </summary>
		private static class Win32
		{
			public const int WM_NCCALCSIZE = 0x0083;
			public const int SM_CYCAPTION = 4;
			public const int MONITOR_DEFAULTTONEAREST = 2;
			public const int ABM_GETSTATE = 4;
			public const int ABM_GETTASKBARPOS = 5;
			public const int ABS_AUTOHIDE = 1;
			public const int ABE_LEFT = 0;
			public const int ABE_TOP = 1;
			public const int ABE_RIGHT = 2;
			public const int ABE_BOTTOM = 3;

			[DllImport("user32.dll")]
			public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
			[DllImport("user32.dll")]
			public static extern int GetSystemMetrics(int nIndex);
			[DllImport("user32.dll")]
			public static extern bool IsZoomed(IntPtr hWnd);
			[DllImport("user32.dll")]
			public static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
			[DllImport("user32.dll")]
			public static extern IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
			[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall)]
			public static extern int SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

			/// <summary>
			/// Laid out in the field order of the Win32 APPBARDATA structure so SHAppBarMessage can
			/// fill uEdge and rc.
			/// </summary>
			public struct APPBARDATA
			{
				public int cbSize;
				public IntPtr hWnd;
				public int uCallbackMessage;
				public int uEdge;
				public RECT rc;
				public bool lParam;
			}

			/// <summary>
			/// Field order matches the Win32 RECT (left, top, right, bottom), as required by
			/// PtrToStructure and StructureToPtr.
			/// </summary>
			public struct RECT
			{
				public int left;
				public int top;
				public int right;
				public int bottom;
			}
		}

		#endregion RecalculateWindowBounds Attached Dependency Property

		#region RunOnEnterCommand Attached Dependency Property

		/// <summary>
		/// A non-null command subscribes KeyUp on a UIElement or ContentElement, and null removes
		/// it. It pairs with RunOnEnterCommandParameter.
		/// </summary>
		public static readonly DependencyProperty RunOnEnterCommandProperty = DependencyProperty.RegisterAttached(
			"RunOnEnterCommand",
			typeof(ICommand),
			typeof(Extensions),
			new UIPropertyMetadata(null, (s, e) =>
				{
					if (s is UIElement)
					{
						var element = s as UIElement;
						element.KeyUp -= RunOnEnter;
						if (e.NewValue != null)
							element.KeyUp += RunOnEnter;
					}
					if (s is ContentElement)
					{
						var element = s as ContentElement;
						element.KeyUp -= RunOnEnter;
						if (e.NewValue != null)
							element.KeyUp += RunOnEnter;
					}
				}));

		public static ICommand GetRunOnEnterCommand(DependencyObject element)
		{
			return (ICommand)element.GetValue(RunOnEnterCommandProperty);
		}

		public static void SetRunOnEnterCommand(DependencyObject element, ICommand value)
		{
			element.SetValue(RunOnEnterCommandProperty, value);
		}

		public static readonly DependencyProperty RunOnEnterCommandParameterProperty = DependencyProperty.RegisterAttached(
			"RunOnEnterCommandParameter",
			typeof(object),
			typeof(Extensions),
			new UIPropertyMetadata(null));

		public static object GetRunOnEnterCommandParameter(DependencyObject element)
		{
			return element.GetValue(RunOnEnterCommandParameterProperty);
		}

		public static void SetRunOnEnterCommandParameter(DependencyObject element, object value)
		{
			element.SetValue(RunOnEnterCommandParameterProperty, value);
		}

		/// <summary>
		/// Runs on key release, only for Return without modifiers. Command and parameter are read
		/// at that moment, and the command runs only when CanExecute accepts the parameter.
		/// </summary>
		private static void RunOnEnter(object sender, KeyEventArgs e)
		{
			var element = sender as DependencyObject;
			if (e.Match(Key.Return, ModifierKeys.None))
			{
				var command = GetRunOnEnterCommand(element);
				var commandParameter = GetRunOnEnterCommandParameter(element);
				if (command != null && command.CanExecute(commandParameter))
					command.Execute(commandParameter);
			}
		}

		#endregion RunOnEnterCommand Attached Dependency Property

		#region RunOnLostFocusCommand Attached Dependency Property

		/// <summary>
		/// A non-null command subscribes LostFocus, and null removes it. LostFocus is a bubbling
		/// routed event, so a child losing focus also triggers the command.
		/// </summary>
		public static readonly DependencyProperty RunOnLostFocusCommandProperty = DependencyProperty.RegisterAttached(
			"RunOnLostFocusCommand",
			typeof(ICommand),
			typeof(Extensions),
			new UIPropertyMetadata(null, (s, e) =>
				{
					if (s is UIElement)
					{
						var element = s as UIElement;
						element.LostFocus -= RunOnLostFocus;
						if (e.NewValue != null)
							element.LostFocus += RunOnLostFocus;
					}
					if (s is ContentElement)
					{
						var element = s as ContentElement;
						element.LostFocus -= RunOnLostFocus;
						if (e.NewValue != null)
							element.LostFocus += RunOnLostFocus;
					}
				}));

		public static ICommand GetRunOnLostFocusCommand(DependencyObject element)
		{
			return (ICommand)element.GetValue(RunOnLostFocusCommandProperty);
		}

		public static void SetRunOnLostFocusCommand(DependencyObject element, ICommand value)
		{
			element.SetValue(RunOnLostFocusCommandProperty, value);
		}

		public static readonly DependencyProperty RunOnLostFocusCommandParameterProperty = DependencyProperty.RegisterAttached(
			"RunOnLostFocusCommandParameter",
			typeof(object),
			typeof(Extensions),
			new UIPropertyMetadata(null));

		public static object GetRunOnLostFocusCommandParameter(DependencyObject element)
		{
			return element.GetValue(RunOnLostFocusCommandParameterProperty);
		}

		public static void SetRunOnLostFocusCommandParameter(DependencyObject element, object value)
		{
			element.SetValue(RunOnLostFocusCommandParameterProperty, value);
		}

		/// <summary>
		/// The command and parameter are read when focus is lost, and the command is skipped when
		/// CanExecute rejects the parameter.
		/// </summary>
		private static void RunOnLostFocus(object sender, RoutedEventArgs e)
		{
			var element = sender as DependencyObject;
			var command = GetRunOnLostFocusCommand(element);
			var commandParameter = GetRunOnLostFocusCommandParameter(element);
			if (command != null && command.CanExecute(commandParameter))
				command.Execute(commandParameter);
		}

		#endregion RunOnLostFocusCommand Attached Dependency Property

		#region SelectionChangedCommand Attached Dependency Property

		/// <summary>
		/// Applies to any Selector, subscribing SelectionChanged when a command is set and removing
		/// it when the value becomes null.
		/// </summary>
		public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.RegisterAttached(
			"SelectionChangedCommand",
			typeof(ICommand),
			typeof(Extensions),
			new UIPropertyMetadata((s, e) =>
				{
					var element = s as Selector;
					if (element != null)
					{
						element.SelectionChanged -= OnSingleSelectionChanged;
						if (e.NewValue != null)
							element.SelectionChanged += OnSingleSelectionChanged;
					}
				}));

		public static ICommand GetSelectionChangedCommand(UIElement element)
		{
			return (ICommand)element.GetValue(SelectionChangedCommandProperty);
		}

		public static void SetSelectionChangedCommand(UIElement element, ICommand value)
		{
			element.SetValue(SelectionChangedCommandProperty, value);
		}

		/// <summary>
		/// Uses the selector's SelectedItem, not the event's added items, as the command parameter.
		/// </summary>
		private static void OnSingleSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var element = sender as Selector;
			var command = element.GetValue(SelectionChangedCommandProperty) as ICommand;
			if (command != null && command.CanExecute(element.SelectedItem))
			{
				command.Execute(element.SelectedItem);
				// Marked handled only when the command ran, which stops the bubbling
				// SelectionChanged from reaching handlers on enclosing elements.
				e.Handled = true;
			}
		}

		#endregion SelectionChangedCommand Attached Dependency Property

		#region SystemCommandsEnabled Attached Dependency Property

		/// <summary>
		/// Adds or removes the four shared window command bindings. Removing them first keeps one
		/// copy of each per window.
		/// </summary>
		public static readonly DependencyProperty SystemCommandsEnabledProperty = DependencyProperty.RegisterAttached(
			"SystemCommandsEnabled",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					var element = s as Window;
					if (element != null)
					{
						element.CommandBindings.Remove(MinimizeCommandBinding);
						element.CommandBindings.Remove(MaximizeCommandBinding);
						element.CommandBindings.Remove(RestoreCommandBinding);
						element.CommandBindings.Remove(CloseCommandBinding);

						if ((bool)e.NewValue)
						{
							element.CommandBindings.Add(MinimizeCommandBinding);
							element.CommandBindings.Add(MaximizeCommandBinding);
							element.CommandBindings.Add(RestoreCommandBinding);
							element.CommandBindings.Add(CloseCommandBinding);
						}
					}
				}));

		public static bool GetSystemCommandsEnabled(Window element)
		{
			return (bool)element.GetValue(SystemCommandsEnabledProperty);
		}

		public static void SetSystemCommandsEnabled(Window element, bool value)
		{
			element.SetValue(SystemCommandsEnabledProperty, value);
		}

		/// <summary>
		/// One binding instance is shared by all windows. The sender is the window on whose
		/// CommandBindings the binding fired, so each window acts on itself.
		/// </summary>
		private static readonly CommandBinding MinimizeCommandBinding = new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(s as Window));
		private static readonly CommandBinding MaximizeCommandBinding = new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(s as Window));
		private static readonly CommandBinding RestoreCommandBinding = new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(s as Window));
		private static readonly CommandBinding CloseCommandBinding = new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(s as Window));

		#endregion SystemCommandsEnabled Attached Dependency Property

		#region TabletMode Attached Dependency Property

		/// <summary>
		/// Inherits down the element tree with a false default and has no callback.
		/// </summary>
		public static readonly DependencyProperty TabletModeProperty = DependencyProperty.RegisterAttached(
			"TabletMode",
			typeof(bool),
			typeof(Extensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public static bool GetTabletMode(DependencyObject element)
		{
			return (bool)element.GetValue(TabletModeProperty);
		}

		public static void SetTabletMode(DependencyObject element, bool tabletMode)
		{
			element.SetValue(TabletModeProperty, tabletMode);
		}

		#endregion TabletMode Attached Dependency Property

		#region UnfocusOnEnter Attached Dependency Property

		/// <summary>
		/// Subscribes KeyUp for UIElement or ContentElement, removing it first so toggling never
		/// adds it twice.
		/// </summary>
		public static readonly DependencyProperty UnfocusOnEnterProperty = DependencyProperty.RegisterAttached(
			"UnfocusOnEnter",
			typeof(bool),
			typeof(Extensions),
			new PropertyMetadata(false, (s, e) =>
				{
					if (s is UIElement)
					{
						var element = (UIElement)s;
						element.KeyUp -= UnfocusOnEnter;
						if ((bool)e.NewValue)
							element.KeyUp += UnfocusOnEnter;
					}
					if (s is ContentElement)
					{
						var element = (ContentElement)s;
						element.KeyUp -= UnfocusOnEnter;
						if ((bool)e.NewValue)
							element.KeyUp += UnfocusOnEnter;
					}
				}));

		public static bool GetUnfocusOnEnter(DependencyObject element)
		{
			return (bool)element.GetValue(UnfocusOnEnterProperty);
		}

		public static void SetUnfocusOnEnter(DependencyObject element, bool value)
		{
			element.SetValue(UnfocusOnEnterProperty, value);
		}

		/// <summary>
		/// On Return without modifiers, gives focus to the element's window, taking keyboard focus
		/// away from the element. If the element is in no window, nothing happens.
		/// </summary>
		private static void UnfocusOnEnter(object sender, KeyEventArgs e)
		{
			if (e.Match(Key.Return, ModifierKeys.None))
			{
				var window = Window.GetWindow(sender as DependencyObject);
				if (window != null)
					window.Focus();
			}
		}

		#endregion UnfocusOnEnter Attached Dependency Property

		#endregion Attached Dependency Properties
	}
}
