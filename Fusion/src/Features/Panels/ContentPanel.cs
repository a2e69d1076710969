/*
 * Wraps a hosted FrameworkElement as a dockable panel that sits either inside a LayoutPanel or
 * alone in a FloatingWindow, and moves it between the two. Where it currently lives is read from
 * two inherited attached properties, while lastLayoutPanel, IsFloating and WindowBounds remember
 * where it was so a later Show can put it back. Show, Hide, ShowInLayoutPanel and Float drive
 * every move, adding or removing the panel through the layout panel's view model or creating,
 * activating and closing floating windows. Template parts add drag-to-float, splitter-style
 * resizing against the next visible sibling, help and close. Visibility changes are reported to
 * the host through host.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Fusion.Utils;
using static Fusion.UI.Extensions;

namespace Fusion.Features.Panels {
  internal class ContentPanel : ContentControl, IContentPanel {
    /// <summary>
    /// Inherited down the visual tree, so this panel sees the LayoutPanel that contains it; the
    /// change callback records each non-null value in lastLayoutPanel.
    /// </summary>
    public static readonly DependencyProperty LayoutPanelProperty = DependencyProperty.RegisterAttached(
      "LayoutPanel", 
      typeof(LayoutPanel), 
      typeof(ContentPanel),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnLayoutPanelChanged)
    );

    /// <summary>
    /// Inherited the same way; a non-null value is how Show, Hide and Float tell that the panel is
    /// currently inside a floating window.
    /// </summary>
    public static readonly DependencyProperty FloatingWindowProperty = DependencyProperty.RegisterAttached(
      "FloatingWindow", 
      typeof(FloatingWindow), 
      typeof(ContentPanel),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
    );

    public static readonly DependencyProperty HoveringOverProperty = DependencyProperty.Register(
      "HoveringOver",
      typeof(string),
      typeof(ContentPanel),
      new PropertyMetadata()
    );

    public static readonly DependencyProperty IsLastPanelProperty = DependencyProperty.Register(
      "IsLastPanel",  
      typeof(bool), 
      typeof(ContentPanel),
      new PropertyMetadata(false)
    );

    public static readonly DependencyProperty IsContentEnabledProperty = DependencyProperty.Register(
      "IsContentEnabled", 
      typeof(bool),
      typeof(ContentPanel),
      new PropertyMetadata(true)
    );

    /// <summary>
    /// Changes are forwarded through the static callback to OnIsTabVisibleChanged, which reports
    /// them to the host.
    /// </summary>
    public static readonly DependencyProperty IsTabVisibleProperty = DependencyProperty.Register(
      "IsTabVisible",
      typeof(bool),
      typeof(ContentPanel),
      new FrameworkPropertyMetadata(true, OnIsTabVisiblePropertyChangedCallBack)
    );
            
    private readonly ISettings settings;
    private readonly IHost host;
    private readonly PublishedViewInfo publishedView;

    /// <summary>
    /// Last non-null LayoutPanel this panel was placed in; it is not cleared when the panel is
    /// detached, so Show can return it there, and only Reset or Hide under CloseAndDock forget it.
    /// </summary>
    private LayoutPanel lastLayoutPanel;
            
    /// <summary>
    /// Points the default style key at this type so the theme template supplying the PART_ elements
    /// is applied.
    /// </summary>
    static ContentPanel() {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentPanel), new FrameworkPropertyMetadata(typeof(ContentPanel)));
    }
            
    /// <summary>
    /// DataContext is copied once, not bound, so a later change to the content's DataContext is not
    /// followed by the panel.
    /// </summary>
    public ContentPanel(IHost host, PublishedViewInfo publishedView, FrameworkElement content) {
      this.host = host;
      this.settings = host.Settings;
      this.publishedView = publishedView;
      Content = content;
      DataContext = content.DataContext;
      IsVisibleChanged += (s, e) => host.Invoke<Panels_VisibilityChanged>(m => m(ViewName, (bool)e.NewValue));
      // Binds these properties of the panel to the same properties on the content, so the panel's
      // template can read them from the panel.
      BindProperty(content, this, BadgeContentProperty);
      BindProperty(content, this, DesiredWidthProperty);
      BindProperty(content, this, DesiredHeightProperty);
      BindProperty(content, this, CommandHandler.CommandHandlerProperty);
    }

    public string HoveringOver {
      get { return (string)GetValue(HoveringOverProperty); }
      set { SetValue(HoveringOverProperty, value); }
    }

    public bool IsLastPanel {
      get { return (bool)GetValue(IsLastPanelProperty); }
      set { SetValue(IsLastPanelProperty, value); }
    }

    public bool IsContentEnabled {
      get { return (bool)GetValue(IsContentEnabledProperty); }
      set { SetValue(IsContentEnabledProperty, value); }
    }

    public bool IsTabVisible {
      get { return (bool)GetValue(IsTabVisibleProperty); }
      set { SetValue(IsTabVisibleProperty, value); }
    }

    /// <summary>
    /// Set whenever the panel is floated and left true after Hide unless the close action is
    /// CloseAndDock, so Show re-floats it.
    /// </summary>
    public bool IsFloating { get; set; }

    public Rect WindowBounds { get; private set; }

    /// <summary>
    /// default(Rect) is all zeros and Rect.Empty has infinite position and negative size; both mean
    /// no saved floating bounds, and Hide stores default(Rect) when the panel was not floating.
    /// </summary>
    public bool IsWindowBoundsValid {
      get { return WindowBounds != default(Rect) && WindowBounds != Rect.Empty; }
    }

    public string Availability => publishedView.GetMetadata("Panel.Availability", string.Empty);

    public string ViewName => publishedView.ViewName;

    public string Location => publishedView.GetMetadata("Panel.Location", string.Empty);

    public string HeaderTextKey => publishedView.GetMetadata("Panel.HeaderTextKey", string.Empty);

    public Type ToolTipConverterType => publishedView.GetMetadata<Type>("Panel.ToolTipConverter", null);

    public object ToolTipConverterParameter => publishedView.GetMetadata<object>("Panel.ToolTipConverterParameter", null);

    public string HeaderGeometryKey => publishedView.GetMetadata("Panel.HeaderGeometryKey", string.Empty);

    public int Group =>publishedView.GetMetadata("Panel.Group", 0);

    public int Order => publishedView.GetMetadata("Panel.Order", 0);

    public bool HasNativeContent => publishedView.GetMetadata("Panel.HasNativeContent", false);
    
    /// <summary>
    /// Null when the metadata key is absent, so callers can tell an unspecified value from an
    /// explicit true or false.
    /// </summary>
    public bool? IsInitiallyVisible => publishedView.HasMetadata("Panel.IsVisible") ? publishedView.GetMetadata("Panel.IsVisible", true) : (bool?)null;

    public bool? IsTabInitiallyVisible => publishedView.HasMetadata("Panel.IsTabVisible") ? publishedView.GetMetadata("Panel.IsTabVisible", true) : (bool?)null;

    public static LayoutPanel GetLayoutPanel(DependencyObject element) {
      return (LayoutPanel)element.GetValue(LayoutPanelProperty);
    }

    public static void SetLayoutPanel(DependencyObject element, LayoutPanel layoutPanel) {
      element.SetValue(LayoutPanelProperty, layoutPanel);
    }

    public static FloatingWindow GetFloatingWindow(DependencyObject element) {
      return (FloatingWindow)element.GetValue(FloatingWindowProperty);
    }

    public static void SetFloatingWindow(DependencyObject element, FloatingWindow floatingWindow) {
      element.SetValue(FloatingWindowProperty, floatingWindow);
    }

    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      // Shared by the three grip handlers: set on press, cleared on release or as soon as a float
      // begins.
      Point? startPoint = null;

      Extensions.TemplatedPart<IInputElement>(this, "PART_Grip", grip => {
        grip.MouseLeftButtonDown += (s, e) => {
          startPoint = e.GetPosition(this); 
        };

        grip.MouseLeftButtonUp += (s, e) => startPoint = null;

        grip.MouseMove += (s, e) => {
          if (startPoint != null) {
            // Moving more than one unit from the press point while it is held floats the panel;
            // e.g. press at (10,10), move to (11,11) gives about 1.41 and floats. startPoint is
            // cleared first so later move events do not float again.
            if ((startPoint.Value - e.GetPosition(this)).Length > 1) {
              startPoint = null;
              Float();
            }   
          }
        };
      });

      // The four locals are captured once at DragStarted and cleared at DragCompleted, so
      // DragDelta does nothing outside a drag or when no visible panel follows this one.
      Extensions.TemplatedPart<Thumb>(this, "PART_Size", grip => {
        Panel containerPanel = null;
        LayoutPanel layoutPanel = null;
        ContentPanel nextContentPanel = null;
        ContentPanel lastContentPanel = null;

        grip.DragStarted += (s, e) => {
          layoutPanel = GetLayoutPanel(this);
          containerPanel = this.FindParent<Panel>();
          if (layoutPanel != null) {
            ContentPanel lastVisibleContentPanel = null;
            // Walks the panels in list order; the most recent visible panel is pinned to its
            // actual size whenever another entry follows it, nextContentPanel becomes the first
            // visible panel after this one, and lastVisibleContentPanel ends as the last visible
            // panel.
            foreach (ContentPanel cp in layoutPanel.ViewModel.ContentPanels) {
              if (lastVisibleContentPanel != null) {
                if (layoutPanel.Orientation == Orientation.Horizontal) {
                  lastVisibleContentPanel.Width = lastVisibleContentPanel.ActualWidth;
                }
                else {
                  lastVisibleContentPanel.Height = lastVisibleContentPanel.ActualHeight;
                }
              }

              if (cp.Visibility == Visibility.Visible) {
                if (lastVisibleContentPanel == this) {
                  nextContentPanel = cp;
                }
                lastVisibleContentPanel = cp;
              }
            }

            lastContentPanel = lastVisibleContentPanel;
          }
        };

        grip.DragCompleted += (s, e) => {
          layoutPanel = null;
          containerPanel = null;
          nextContentPanel = null;
          lastContentPanel = null;
        };

        // The pair's combined size stays constant; e.g. widths 200 and 300, both minimums 50,
        // change +400: min(600, 450) = 450, so this panel gets 450 and the next gets 50, or NaN if
        // it is the last visible panel so it fills the remaining space.
        grip.DragDelta += (s,e) => {
          if (layoutPanel != null && nextContentPanel != null) {
            if (layoutPanel.Orientation == Orientation.Horizontal) {
              double bothWidths = ActualWidth + nextContentPanel.ActualWidth;
                                
              Width = Math.Max(MinWidth, Math.Min(ActualWidth + e.HorizontalChange, bothWidths - nextContentPanel.MinWidth));
              if (nextContentPanel == lastContentPanel) {
                nextContentPanel.Width = double.NaN;
              }
              else {
                nextContentPanel.Width = bothWidths - Width;
              }
            }
            else {
              double bothHeights = ActualHeight + nextContentPanel.ActualHeight;
                                
              Height = Math.Max(MinHeight, Math.Min(ActualHeight + e.VerticalChange, bothHeights - nextContentPanel.MinHeight));
              if (nextContentPanel == lastContentPanel) {
                nextContentPanel.Height = double.NaN;
              }
              else {
                nextContentPanel.Height = bothHeights - Height;
              }
            }
            if (containerPanel != null) {
              containerPanel.InvalidateMeasure();  //This should not be necessary
            }
          }
        };
      });

      Extensions.TemplatedPart<Button>(this, "PART_Help", button => button.Click += (s, e) => RequestHelp());
      Extensions.TemplatedPart<Button>(this, "PART_Close", button => button.Click += (s, e) => Hide());
    }

    /// <summary>
    /// Hides the panel and forgets both floating state and last layout panel, so the next Show
    /// docks it in the default layout panel.
    /// </summary>
    public void Reset() {
      Hide();
      IsFloating = false;
      lastLayoutPanel = null;
    }

    /// <summary>
    /// Tried in order: the current layout panel, the current floating window, re-floating if
    /// IsFloating, then the last or default layout panel. Unless showWithOthers is set, the other
    /// panels in the target are hidden first.
    /// </summary>
    public void Show(LayoutPanelViewModel defaultLayoutPanel, bool showWithOthers = false) {
      LayoutPanel layoutPanel = GetLayoutPanel(this); 
      FloatingWindow floatingWindow = GetFloatingWindow(this);
      if (layoutPanel != null) {
        layoutPanel.Visibility = Visibility.Visible;
        if (!showWithOthers) {
          layoutPanel.ViewModel.HideAll();
        }
        layoutPanel.ViewModel.Add(this);
      }
      else if (floatingWindow != null) {
        floatingWindow.Activate();
      }
      else if (IsFloating) {
        Float(false);
      }
      else {
        // lastLayoutPanel wins over the default, and whichever was chosen is made visible: the
        // LayoutPanel through Visibility, the default view model through IsVisible.
        LayoutPanelViewModel preferedLayoutPanel = lastLayoutPanel != null ? lastLayoutPanel.ViewModel : defaultLayoutPanel;
        if (!showWithOthers) {
          preferedLayoutPanel.HideAll();
        }
        preferedLayoutPanel.Add(this);
        if (lastLayoutPanel != null) {
          lastLayoutPanel.Visibility = Visibility.Visible;
        }
        else {
          defaultLayoutPanel.IsVisible = true;
        }
      }
    }

    /// <summary>
    /// Hide closes any floating window and hides the panel in its current layout panel before it is
    /// added to the requested one; it is removed from a different current view model so it is not
    /// listed in two.
    /// </summary>
    public void ShowInLayoutPanel(LayoutPanelViewModel layoutPanel, bool showWithOthers = false) {
      Hide();
      if (!showWithOthers) {
        layoutPanel.HideAll();
      }

      LayoutPanelViewModel target = (GetLayoutPanel(this) != null) ? GetLayoutPanel(this).ViewModel : layoutPanel;

      if (target != layoutPanel) {
        target.Remove(this);
      }

      layoutPanel.Add(this);
    }

    /// <summary>
    /// Bounds are captured before HideDetached closes the window; a docked panel stores
    /// default(Rect), which makes IsWindowBoundsValid false.
    /// </summary>
    public void Hide() {
      FloatingWindow currentFloatingWindow = GetFloatingWindow(this); 
      WindowBounds = currentFloatingWindow?.RestoreBounds ?? default(Rect); // If the panel is currently floating, save its bounds

      HideAttached();
      HideDetached();

      // With CloseAndDock, closing forgets both floating state and last layout panel, so the next
      // Show docks in the default layout panel.
      if (PanelsFeature.PanelCloseAction == PanelCloseAction.CloseAndDock) {
        IsFloating = false;
        lastLayoutPanel = null;
      }
    }

    public void HideAttached() {
      LayoutPanel layoutPanel = GetLayoutPanel(this); 
      if (layoutPanel != null) {
        layoutPanel.ViewModel.Hide(this);
      }
    }

    public void HideDetached() {
      FloatingWindow currentFloatingWindow = GetFloatingWindow(this); 
      if (currentFloatingWindow != null) {
        currentFloatingWindow.Close();
      }
    }

    /// <summary>
    /// Three cases: docked (move out of the layout panel into a new window), not in any window (new
    /// window owned by App.Current.WindowOwner), or already floating (activate the existing
    /// window).
    /// </summary>
    public void Float(bool dragging = true) {
      bool allowsTransparency = !HasNativeContent && Win32.GetSystemMetrics(Win32.SM_REMOTESESSION) == 0; // transparent windows kill remote desktop performance (and performance in general)
      LayoutPanel currentLayoutPanel = GetLayoutPanel(this);
      if (currentLayoutPanel != null) {
        // create new window
        FloatingWindow window = new FloatingWindow();
        window.AllowsTransparency = allowsTransparency;
        window.Owner = Window.GetWindow(this);
        WindowHelper.EnableOffScreenProtection(window);

        // if the user started dragging, align window to mouse, otherwise load previous size and location
        if (dragging || !window.LoadSizeAndLocation(settings, ViewName)) {
          if (IsVisible) {
            // set sensible size
            Point origin = PointToScreen(default(Point));
            // PointToScreen returns device pixels, so the distance between (0,0) and (96,96) is
            // the pixel count per 96 device-independent units; e.g. at 144 pixels per 96 units an
            // origin at x = 300 becomes Left = 300 * 96 / 144 = 200.
            Point dpi96 = PointToScreen(new Point(96, 96));
            window.Left = origin.X * 96 / (dpi96.X - origin.X);
            window.Top = origin.Y * 96 / (dpi96.Y - origin.Y);
            window.Width = ActualWidth;
            window.Height = ActualHeight;
          }
          else {
            // use initial size
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SizeToContent = SizeToContent.WidthAndHeight;
          }
        }

        // bind tablet mode
        BindProperty(currentLayoutPanel, window, TabletModeProperty);
        if (Content is FrameworkElement) {
          BindProperty(Content as FrameworkElement, window, HelpTopicProperty);
        }

        // logically remove content from panel and add to window
        currentLayoutPanel.ViewModel.Remove(this);
        window.Content = this;
        // Clears the Width or Height pinned by the resize thumb so the panel fills the window.
        ResetSize();

        // force panel to be visible
        Visibility = Visibility.Visible;

        // save state
        IsFloating = true;

        // save window size and location
        if (window.Owner != null) {
          Window owner = window.Owner;
          // Saves on owner Closing as well as window Closing; the Content check skips saving once
          // the panel has been taken out of the window, and the handler is detached when the
          // window closes so the owner stops calling into it.
          System.ComponentModel.CancelEventHandler saveOnOwnerClosing = (a, b) => {
            if (window.Content != null) {
              window.SaveSizeAndLocation(settings, ViewName);
            }
          };
          owner.Closing += saveOnOwnerClosing;
          window.Closed += (a, b) => owner.Closing -= saveOnOwnerClosing;
        }
        window.Closing += (a, b) => {
          if (window.Content != null) {
            window.SaveSizeAndLocation(settings, ViewName);
          }
        };

        // show new window
        window.Show();

        // if the user initiated float by dragging a handle, start dragging window
        if (dragging) {
          window.StartDragging();
        }
      }
      else if (GetFloatingWindow(this) == null) {
        // create new floating window
        FloatingWindow window = new FloatingWindow();
        window.AllowsTransparency = allowsTransparency;
        window.Owner = App.Current.WindowOwner;
        WindowHelper.EnableOffScreenProtection(window);

        // set desired size and location
        if (IsFloating && IsWindowBoundsValid) {
          window.WindowStartupLocation = WindowStartupLocation.Manual;
          window.Left = WindowBounds.Left;
          window.Top = WindowBounds.Top;
          window.Width = WindowBounds.Width;
          window.Height = WindowBounds.Height;
        }
        else {
          if (dragging || !window.LoadSizeAndLocation(settings, ViewName)) {
            // use initial size
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SizeToContent = SizeToContent.WidthAndHeight;
          }
        }

        // add panel to window
        window.Content = this;
        
        // bind tablet mode
        LayoutPanel panel = LayoutPanel.LayoutPanels.FirstOrDefault();
        if (panel != null) {
          BindProperty(panel, window, TabletModeProperty);
        }
        if (Content is FrameworkElement) {
          BindProperty(Content as FrameworkElement, window, HelpTopicProperty);
        }

        ResetSize();

        // force panel to be visible
        Visibility = Visibility.Visible;

        // save state
        IsFloating = true;

        // save window size and location
        if (window.Owner != null) {
          Window owner = window.Owner;
          System.ComponentModel.CancelEventHandler saveOnOwnerClosing = (a, b) => {
            if (window.Content != null) {
              window.SaveSizeAndLocation(settings, ViewName);
            }
          };
          owner.Closing += saveOnOwnerClosing;
          window.Closed += (a, b) => owner.Closing -= saveOnOwnerClosing;
        }
        window.Closing += (a, b) => {
          if (window.Content != null) {
            window.SaveSizeAndLocation(settings, ViewName);
          }
        };

        // show new window
        window.Show();

        window.InvalidateMeasure();

        // save bounds for next turn
        WindowBounds = window.RestoreBounds;

        // if the user initiated float by dragging a handle, start dragging window
        if (dragging) {
          window.StartDragging();
        }
        // unless size is already determined, make it about half of the main window (if it can be found)
        else if (window.SizeToContent != SizeToContent.Manual) {
          window.SizeToContent = SizeToContent.Manual;

          Window mainWindow = App.Current.MainWindow;
          if (mainWindow != null) {
            double newWidth = mainWindow.Width/2;
            double newHeight = mainWindow.Height;
            if (window.Width > newWidth) {
              window.Left += (window.Width - newWidth)/2;
              window.Width = newWidth;
            }
            if (window.Height > newHeight) {
              window.Top += (window.Height - newHeight)/2;
              window.Height = newHeight;
            }
          }
        }
      }
      else {
        // find floating window and move it in front
        FloatingWindow window = GetFloatingWindow(this);
        window.Activate();
        WindowBounds = window.RestoreBounds;

        // if the user initiated float by dragging a handle, start dragging window
        if (dragging) {
          window.StartDragging();
        }
      }
    }

    /// <summary>
    /// ClearValue drops the local values so style or default sizing applies again.
    /// </summary>
    public void ResetSize() {
      ClearValue(WidthProperty);
      ClearValue(HeightProperty);
    }

    /// <summary>
    /// Does nothing when the content is not a DependencyObject or has no help topic.
    /// </summary>
    public void RequestHelp() {
      if (Content is DependencyObject) {
        string helpTopic = GetHelpTopic(Content as DependencyObject);
        if (helpTopic != null) {
          host.UI.Help.RequestHelp(helpTopic);
        }
      }
    }

    protected virtual void OnIsTabVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
      host.Invoke<Panels_TabVisibilityChanged>(m => m(ViewName, (bool)e.NewValue));
    }

    /// <summary>
    /// Static because property metadata needs a static callback; it dispatches to the overridable
    /// instance method.
    /// </summary>
    private static void OnIsTabVisiblePropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
      var contentPanel = sender as ContentPanel;
      if (contentPanel != null) {
        contentPanel.OnIsTabVisibleChanged(sender, e);
      }
    }

    /// <summary>
    /// A null new value is ignored, so detaching from a layout panel keeps lastLayoutPanel for the
    /// next Show.
    /// </summary>
    private static void OnLayoutPanelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
      ContentPanel contentPanel = element as ContentPanel;
      LayoutPanel layoutPanel = e.NewValue as LayoutPanel;
            
      if (contentPanel != null && layoutPanel != null) {
        contentPanel.lastLayoutPanel = layoutPanel;
      }
    }

    /// <summary>
    /// The path is the property itself, so the target's property follows the same property on the
    /// source; the binding mode is the property's default.
    /// </summary>
    private static void BindProperty(FrameworkElement source, FrameworkElement target, DependencyProperty property) {
      target.SetBinding(
        property, 
        new Binding() {
          Path = new PropertyPath(property), 
          Source = source
        }
      );
    }

    /// <summary>
    /// Callback shapes handed to host.Invoke, each taking the view name and the new flag.
    /// </summary>
    private delegate void Panels_TabVisibilityChanged(string viewName, bool isTabVisible);
    private delegate void Panels_VisibilityChanged(string viewName, bool isVisible);

    /// <summary>
    /// GetSystemMetrics with SM_REMOTESESSION returns nonzero when running in a Remote Desktop
    /// session, which Float uses to turn off window transparency.
    /// </summary>
    private static class Win32 {
      public const int SM_REMOTESESSION = 0x1000;

      [DllImport("user32.dll")]
      public static extern int GetSystemMetrics(int nIndex);
    }
  }
}
