/*
 * UI services of the App: full-screen and tablet flags, dialog and window placement, keyboard
 * shortcuts, file, folder and credential pickers, help, command observers and resource lookup.
 * Feature-facing methods first check through TrackHostUsage that they run on the UI thread, then
 * show any dialog inside a NotBusy scope so a busy cursor does not cover it. DialogOwner and
 * WindowOwner decide which window owns what gets shown.
 */
namespace Fusion {
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Text.RegularExpressions;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Markup;
  using Microsoft.Win32;
  using Utils;

  public abstract partial class App {
    #region Private and Protected Fields
    /// <summary>
    /// Bound to the main window's full-screen property during startup.
    /// </summary>
    private bool fullScreenMode;
    /// <summary>
    /// Bound into every root view by ConfigureRootView.
    /// </summary>
    private bool tabletMode;
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets a value that determines whether the UI is shown in full-screen mode.
    /// </summary>
    public bool FullScreenMode {
      get {
        return this.fullScreenMode;
      }
      set {
        // SetValue raises PropertyChanged only for a real change, which is what updates the
        // bindings made in OnStartup and ConfigureRootView.
        this.SetValue(ref this.fullScreenMode, value);
      }
    }

    /// <summary>
    /// Gets or sets a value that determines whether the UI is shown in tablet mode.
    /// </summary>
    public bool TabletMode {
      get {
        return this.tabletMode;
      }
      set {
        this.SetValue(ref this.tabletMode, value);
      }
    }

    /// <summary>
    /// Gets the dialog owner.
    /// </summary>
    public Window DialogOwner {
      get {
        // Prefers whichever window is active, so a dialog opened from another dialog is owned by
        // it; with no active window the loaded main window is used, and null when there is
        // neither.
        return App.Current.Windows.OfType<Window>().FirstOrDefault(i => i.IsActive) ?? this.WindowOwner;
      }
    }

    /// <summary>
    /// Gets the window owner, i.e. the main window, if it has been loaded.
    /// </summary>
    public Window WindowOwner {
      get {
        // The placeholder or an unloaded main window is never returned, because WPF only accepts
        // an owner that has already been shown.
        if (this.MainWindow == null || !this.MainWindow.IsLoaded)
          return null;

        return this.MainWindow;
      }
    }
    #endregion

    #region Protected Properties
    /// <summary>
    /// Gets or sets the help provider.
    /// </summary>
    /// <remarks>
    /// The property must return an <see cref="IHelpProvider" /> instance that provides contextual help.
    /// </remarks>
    protected virtual IHelpProvider Help {
      // Null makes GetHelp return a provider that ignores requests.
      get;
      set;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Gets published view information.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The published view information.</returns>
    protected virtual IEnumerable<PublishedViewInfo> GetPublishedViews(Feature feature) {
      this.TrackHostUsage(feature, "Host.UI.PublishedViews", InvokeIn.UI);
      // Returns the live collection of published view information.
      return this.PublishedViews;
    }

    /// <summary>
    /// Gets a value that determines whether the UI should be shown in full-screen mode.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>true, if the UI should be shown in full-screen mode; false, otherwise.</returns>
    protected virtual bool GetFullScreenMode(Feature feature) {
      this.TrackHostUsage(feature, "Host.UI.FullScreenMode", InvokeIn.UI);
      return this.FullScreenMode;
    }

    /// <summary>
    /// Sets a value that determines whether the UI should be shown in full-screen mode.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="fullScreenMode">true, if the UI should be shown in full-screen mode; false, otherwise.</param>
    protected virtual void SetFullScreenMode(Feature feature, bool fullScreenMode) {
      this.TrackHostUsage(feature, "Host.UI.FullScreenMode", InvokeIn.UI);
      this.FullScreenMode = fullScreenMode;
    }

    /// <summary>
    /// Gets a value that determines whether the UI should be shown in tablet mode.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>true, if the UI should be shown in tablet mode; false, otherwise.</returns>
    protected virtual bool GetTabletMode(Feature feature) {
      this.TrackHostUsage(feature, "Host.UI.TabletMode", InvokeIn.UI);
      return this.TabletMode;
    }

    /// <summary>
    /// Sets a value that determines whether the UI should be shown in tablet mode.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="tabletMode">true, if the UI should be shown in tablet mode; false, otherwise.</param>
    protected virtual void SetTabletMode(Feature feature, bool tabletMode) {
      this.TrackHostUsage(feature, "Host.UI.TabletMode", InvokeIn.UI);
      this.TabletMode = tabletMode;
    }

    /// <summary>
    /// Registers a keyboard shortcut to invoke an action.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="gesture">The keyboard gesture to intercept.</param>
    /// <param name="action">The action to invoke after the keyboard gesture has been intercepted.</param>
    /// <exception cref="ArgumentNullException"><paramref name="gesture" /> or <paramref name="action" /> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">An error occurred when parsing <paramref name="gesture" />.</exception>
    protected virtual void RegisterKeyboardShortcut(Feature feature, string gesture, Action action) {
      this.TrackHostUsage(feature, "Host.UI.RegisterKeyboardShortcut(string gesture, Action action)", InvokeIn.UI);

      if (gesture == null)
        throw new ArgumentNullException("gesture");

      if (action == null)
        throw new ArgumentNullException("action");

      var nextKey = Key.None;
      var modifierKeys = ModifierKeys.None;
      // Parses "Modifier+...+Key": every name before the last must be Alt, Control or Shift and
      // the last must be a NamedKeys entry, all case-sensitive; e.g. "Control+Shift+S" gives
      // Control|Shift with S, while "Ctrl+S" throws. Empty parts are dropped, so "Control++S"
      // equals "Control+S", and "Control+" leaves only "Control", which is not a key and throws.
      var keyNames = gesture.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);

      for (var i = 0; i < keyNames.Length; i++) {
        var keyName = keyNames[i];

        // All but the last key name must be modifier keys
        if (i < keyNames.Length - 1) {
          switch (keyName) {
            case "Alt":
              modifierKeys = modifierKeys | ModifierKeys.Alt;
              continue;
            case "Control":
              modifierKeys = modifierKeys | ModifierKeys.Control;
              continue;
            case "Shift":
              modifierKeys = modifierKeys | ModifierKeys.Shift;
              continue;
            default:
              throw new ArgumentException("Unknown modifier key '{0}'.".FormatInvariant(keyName), "gesture");
          }
        }

        if (!NamedKeys.TryGetValue(keyName, out nextKey))
          throw new ArgumentException("Unknown key '{0}'.".FormatInvariant(keyName), "gesture");
      }

      // The handler hangs on the App's KeyDown event, which OnKeyDown raises only for keys the
      // view and its view model left unhandled; a matched key is marked handled, and the handler
      // stays attached for the rest of the run.
      this.KeyDown += (s, e) => {
        if (e.Match(nextKey, modifierKeys)) {
          e.Handled = true;
          action();
        }
      };
    }

    /// <summary>
    /// Creates and shows a window.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="viewName">The view name.</param>
    /// <param name="parameter">The creation parameter.</param>
    /// <exception cref="ArgumentNullException"><paramref name="viewName" /> is <c>null</c>.</exception>
    /// <returns>A window controller or <c>null</c>, if the window could not be created.</returns>
    protected virtual IWindowController ShowWindow(Feature feature, string viewName, object parameter) {
      this.TrackHostUsage(feature, "Host.UI.ShowWindow(string viewName, object parameter)", InvokeIn.UI);

      if (viewName == null)
        throw new ArgumentNullException("viewName");


      // An unknown view name yields null after a logged warning, so no window and no controller.
      var window = this.CreateViewInWindow(viewName, parameter);

      if (window != null) {
        this.ShowWindow(window);
        return new WindowController(window);
      }

      return null;
    }

    /// <summary>
    /// Creates and shows a dialog.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="viewName">The view name.</param>
    /// <param name="parameter">The creation parameter.</param>
    /// <returns>The dialog result or <c>null</c>, if the dialog could not be created.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="viewName" /> is <c>null</c>.</exception>
    protected virtual object ShowDialog(Feature feature, string viewName, object parameter) {
      this.TrackHostUsage(feature, "Host.UI.ShowDialog(string viewName, object parameter)", InvokeIn.UI);

      if (viewName == null)
        throw new ArgumentNullException("viewName");

      var dialog = this.CreateViewInWindow(viewName, parameter);

      if (dialog != null) {
        using (NotBusy()) {
          // ShowDialog blocks until the dialog closes; the result is whatever the view stored
          // through SetDialogResult, e.g. through the Close command.
          this.ShowDialog(dialog);
          return UI.Extensions.GetDialogResult(dialog);
        }
      }

      return null;
    }

    /// <summary>
    /// Shows a file picker dialog for opening a file or a a folder.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="initialFileName">The initial file name to show on the dialog box, or null.</param>
    /// <param name="initialFolder">The initial folder to show on the dialog box, or null.</param>
    /// <param name="customPlaces">Additional file dialog places (navigation shortcuts), or null.</param>
    /// <param name="allowMultiple">true to allow multiple files to be selected; otherwise, false.</param>
    /// <param name="fileTypes">The file extensions filters. Null or an empty array indicates an any file filter.</param>
    /// <returns>A string array containing the file name or names selected by the user. If nothing was selected, an empty array.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="caption" /> or <paramref name="fileTypes" /> is <c>null</c>.</exception>
    protected virtual string[] ShowOpenFilePickerDialog(Feature feature, string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, FileType[] fileTypes) {
      this.TrackHostUsage(feature, "Host.UI.ShowOpenFilePickerDialog(string caption, bool allowMultiple, FileType[] fileTypes)", InvokeIn.UI);

      if (caption == null)
        throw new ArgumentNullException("caption");

      if (fileTypes == null)
        throw new ArgumentNullException("fileTypes");

      var dialog = new OpenFileDialog {
        Title = caption,
        FileName = initialFileName,
        InitialDirectory = initialFolder,
        Multiselect = allowMultiple,
      };

      dialog.SetFilter(fileTypes);

      // Each entry is passed as a path for a navigation shortcut in the dialog.
      if (customPlaces != null)
        foreach (var place in customPlaces)
          dialog.CustomPlaces.Add(new FileDialogCustomPlace(place));

      using (NotBusy()) {
        // A cancelled dialog returns an empty array, never null.
        return dialog.ShowDialog(this.DialogOwner) == true ? dialog.FileNames : new string[0];
      }
    }

    /// <summary>
    /// Shows a file picker dialog for opening a file or a a folder.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="initialFileName">The initial file name to show on the dialog box, or null.</param>
    /// <param name="initialFolder">The initial folder to show on the dialog box, or null.</param>
    /// <param name="customPlaces">Additional file dialog places (navigation shortcuts), or null.</param>
    /// <param name="fileTypes">The file extensions filters. Null or an empty array indicates an any file filter.</param>
    /// <returns>A string containing the file name selected by the user. Null, if the dialog was exited without selecting a file.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="caption" /> or <paramref name="fileTypes" /> is <c>null</c>.</exception>
    protected virtual string ShowSaveFilePickerDialog(Feature feature, string caption, string initialFileName, string initialFolder, string[] customPlaces, FileType[] fileTypes) {
      this.TrackHostUsage(feature, "Host.UI.ShowSaveFilePickerDialog(Feature feature, string caption, string initialFileName, string initialFolder, string[] customPlaces, FileType[] fileTypes)", InvokeIn.UI);

      if (caption == null)
        throw new ArgumentNullException("caption");

      if (fileTypes == null)
        throw new ArgumentNullException("fileExtensions");

      var dialog = new SaveFileDialog {
        Title = caption,
        FileName = initialFileName,
        InitialDirectory = initialFolder
      };

      dialog.SetFilter(fileTypes);

      if (customPlaces != null)
        foreach (var place in customPlaces)
          dialog.CustomPlaces.Add(new FileDialogCustomPlace(place));

      using (NotBusy()) {
        // A cancelled dialog returns null.
        return dialog.ShowDialog(this.DialogOwner) == true ? dialog.FileName : null;
      }
    }

    /// <summary>
    /// Shows an open folder dialog for selecting a folder.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="initialFolder">The initial folder to show on the dialog box, or null.</param>
    /// <returns>A string export the folder selected by the user, or null.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="caption" /> is <c>null</c>.</exception>
    protected virtual string ShowFolderPickerDialog(Feature feature, string caption, string initialFolder) {
      this.TrackHostUsage(feature, "Host.UI.ShowFolderPickerDialog(string caption, string initialFolder)", InvokeIn.UI);

      if (caption == null)
        throw new ArgumentNullException("caption");

      var dialog = new UI.OpenFolderDialog {
        Title = caption,
        SelectedFolder = initialFolder
      };

      using (NotBusy()) {
        // A cancelled dialog returns null rather than the initial folder.
        return dialog.ShowDialog(this.DialogOwner) == true ? dialog.SelectedFolder : null;
      }
    }

    /// <summary>
    /// Shows a credential dialog.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="text">The dialog text.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <exception cref="ArgumentNullException"><paramref name="text" /> or <paramref name="caption" /> is <c>null</c>.</exception>
    protected virtual SessionCredential ShowCredentialDialog(Feature feature, string text, string caption) {
      this.TrackHostUsage(feature, "Host.UI.ShowCredentialDialog(string text, string caption)", InvokeIn.UI);

      if (text == null)
        throw new ArgumentNullException("text");

      if (caption == null)
        throw new ArgumentNullException("caption");

      var dialog = new Fusion.UI.CredentialDialog {
        Text = text,
        Title = caption
      };

      using (NotBusy()) {
        return dialog.ShowDialog(this.DialogOwner);
      }
    }

    /// <summary>
    /// Gets contextual help.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The help provider.</returns>
    protected virtual IHelpProvider GetHelp(Feature feature) {
      this.TrackHostUsage(feature, "Host.UI.Help", InvokeIn.UI);
      return this.Help ?? DefaultHelpProvider.Instance;
    }

    /// <summary>
    /// Sets contextual help.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="helpProvider">The help provider.</param>
    protected virtual void SetHelp(Feature feature, IHelpProvider helpProvider) {
      this.TrackHostUsage(feature, "Host.UI.Help", InvokeIn.UI);
      // Assigning null brings back the no-op provider on the next GetHelp.
      this.Help = helpProvider;
    }

    /// <summary>
    /// Registers a command observer to observe command handler invocations.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="commandObserver">The command observer.</param>
    /// <exception cref="ArgumentNullException"><paramref name="commandObserver" /> is <c>null</c>.</exception>
    protected virtual void RegisterCommandObserver(Feature feature, ICommandObserver commandObserver) {
      this.TrackHostUsage(feature, "Host.UI.RegisterCommandObserver(ICommandObserver commandObserver)", InvokeIn.UI);

      if (commandObserver == null)
        throw new ArgumentNullException("commandObserver");

      // Duplicates are not filtered, so registering the same observer twice notifies it twice.
      this.commandObservers.Add(commandObserver);
    }

    /// <summary>
    /// Gets the app resources.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The app resources.</returns>
    protected virtual IDictionary GetResources(Feature feature) {
      this.TrackHostUsage(feature, "Host.UI.Resources", InvokeIn.UI);
      // The live application dictionary; writes through it change resources for every view.
      return this.Resources;
    }

    /// <summary>
    /// Gets a resource.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="resourceKey">The resource key.</param>
    /// <returns>The resource value.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="resourceKey" /> is <c>null</c>.</exception>
    protected virtual object GetResource(Feature feature, object resourceKey) {
      this.TrackHostUsage(feature, "Host.UI.GetResource(string resourceKey)");

      if (resourceKey == null)
        throw new ArgumentNullException("resourceKey");

      // Searches the application resources, then system resources, and returns null when nothing
      // is found.
      return this.TryFindResource(resourceKey);
    }

    /// <summary>
    /// Gets localized text.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="resourceKey">The resource key.</param>
    /// <returns>The localized text or the resource key, if the resource could not be located.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="resourceKey" /> is <c>null</c>.</exception>
    protected virtual string GetLocalizedText(Feature feature, string resourceKey) {
      this.TrackHostUsage(feature, "Host.UI.GetLocalizedText(string resourceKey)");

      if (resourceKey == null)
        throw new ArgumentNullException("resourceKey");

      // Missing or non-string resources fall back to the key itself, e.g. "App.Unknown" returns
      // "App.Unknown".
      return this.TryFindResource(resourceKey) as string ?? resourceKey;
    }

    /// <summary>
    /// Shows a dialog window.
    /// </summary>
    /// <param name="dialog">The dialog window.</param>
    protected virtual void ShowDialog(Window dialog) {
      if (dialog == null)
        throw new ArgumentNullException("dialog");

      // The owner is the active window or the loaded main window, so the dialog stays in front of
      // it and is centered on it.
      dialog.Owner = this.DialogOwner;
      // The dialog is activated only when this app already has an active window or the dialog is
      // maximized, so a dialog raised while the user works elsewhere does not take focus.
      dialog.ShowActivated = this.Windows.Cast<Window>().Any(i => i.IsActive) || dialog.WindowState == WindowState.Maximized;
      dialog.WindowStartupLocation = dialog.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
      dialog.SizeToContentWorkaround();
      dialog.ShowDialog();
    }

    /// <summary>
    /// Shows a window.
    /// </summary>
    /// <param name="window">The window.</param>
    protected virtual void ShowWindow(Window window) {
      if (window == null)
        throw new ArgumentNullException("window");

      // Windows are owned by the main window rather than the active dialog, so they stay above it
      // and close together with it.
      window.Owner = this.WindowOwner;
      window.ShowActivated = this.Windows.Cast<Window>().Any(i => i.IsActive) || window.WindowState == WindowState.Maximized;
      window.SizeToContentWorkaround();
      window.Show();
    }
    #endregion
  }
}
