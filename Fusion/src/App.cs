/*
 * Hosts a WPF application built from Feature objects and drives its whole lifetime. The static
 * constructor reads assembly attributes into RuntimeSettings, derives names and paths through
 * ExpandSymbols, and opens the settings, recovery and session stores. Start applies overrides,
 * enforces single-instance mode if asked, registers crash recovery, runs the dispatcher beside a
 * domain logic thread, and relaunches the process after Restart. OnStartup loads features,
 * published views and resources, resolves dependencies and calls the lifecycle hooks in a fixed
 * order, timing each step into performanceMetrics. Dialogs, busy cursors and resource localization
 * all work through the single App.Current.
 */
namespace Fusion {
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Security.Principal;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Markup;
  using System.Windows.Shell;
  using System.Windows.Threading;
  using Microsoft.Win32;
  using Utils;

  /// <summary>
  /// Defines a Fusion application.
  /// </summary>
  public abstract partial class App : Application, INotifyPropertyChanged {
    #region Private Fields
    /// <summary>
    /// Features in call order: constructor arguments first, then the two features added by
    /// LoadDefaultFeatures, then those found in the feature folders. ForEachFeature, resource
    /// loading, dependency resolution and published-method dispatch all walk this list in that
    /// order, so an earlier feature wins wherever only one candidate is taken.
    /// </summary>
    private readonly List<Feature> features = new List<Feature>();
    /// <summary>
    /// Each entry records time, source, target, method signature and invocation context of one
    /// published-method call. WritePublishedMethod appends through the dispatcher, so the
    /// observable collection only changes on the UI thread, and nothing in this class removes
    /// entries.
    /// </summary>
    private readonly ObservableCollection<Tuple<DateTime, string, string, string, string>> publishedMethodLog = new ObservableCollection<Tuple<DateTime, string, string, string, string>>();
    /// <summary>
    /// Observers receive command notifications in registration order; RegisterCommandObserver adds
    /// to this list and nothing here removes from it.
    /// </summary>
    private readonly List<ICommandObserver> commandObservers = new List<ICommandObserver>();
    /// <summary>
    /// Keyed by view name. OnStartup fills it with TryAdd, so when the App and a feature publish
    /// the same name, the one enumerated first by LoadPublishedViews keeps it.
    /// </summary>
    private readonly Dictionary<string, PublishedViewInfo> publishedViews = new Dictionary<string, PublishedViewInfo>();
    /// <summary>
    /// Weak references let a view model be collected once its view is gone. GetViewModels drops
    /// dead entries while enumerating, and every access is made under a lock on this list.
    /// </summary>
    private readonly List<WeakReference<ViewModel>> viewModels = new List<WeakReference<ViewModel>>();
    /// <summary>
    /// Keyed by the "operation (target)" text built in Measure; e.g. operation "CreateView" on
    /// target "App.MainWindow" gives the key "CreateView (App.MainWindow)".
    /// </summary>
    private readonly Dictionary<string, PerformanceMetric> performanceMetrics = new Dictionary<string, PerformanceMetric>();
    /// <summary>
    /// Holds the one open diagnostic window; ShowDiagnosticWindow reactivates it instead of opening
    /// another, and its Closed handler resets the field to null.
    /// </summary>
    private Window diagnosticWindow;
    #endregion

    #region Static Fields
    /// <summary>
    /// Busy cursors keyed by the ticket number Busy hands out. Because the list is sorted by key,
    /// its last value is the cursor of the most recent Busy scope still in effect.
    /// </summary>
    private static readonly SortedList<int, Cursor> BusyCursors = new SortedList<int, Cursor>();
    /// <summary>
    /// Next ticket for Busy; it is only ever incremented, so tickets stay unique for the process.
    /// </summary>
    private static int nextBusyCursor;
    /// <summary>
    /// Depth of nested NotBusy scopes; any value above zero clears the override cursor.
    /// </summary>
    private static int notBusyCount;
    /// <summary>
    /// Matches a resource reference such as "{App.Title}" and captures "App.Title". Only letters,
    /// digits, '.', '_', '+' and '-' may appear inside the braces, so "{a b}" is left alone, while
    /// "{0}" matches but stays unchanged unless a resource is keyed "0".
    /// </summary>
    private static readonly Regex ResourceReferencePattern = new Regex(@"\{([a-zA-Z0-9\._+-]+)\}", RegexOptions.Compiled);
    /// <summary>
    /// Snapshot of every string resource taken the first time TransformResources runs. Later
    /// transforms start from these values, so switching back to Normal restores the original text
    /// instead of transforming already transformed strings.
    /// </summary>
    private Dictionary<object, string> originalResources;
    /// <summary>
    /// Read once in the static constructor and then changed in place by stored settings, the
    /// command line and SettingsOverrides; every part of the App reads its flags and paths from
    /// this one object.
    /// </summary>
    private static readonly SettingsAttribute RuntimeSettings;
    /// <summary>
    /// Key/value pairs from DefaultSettingAttribute on loaded assemblies; the settings store
    /// consults them last, after overrides and registry values.
    /// </summary>
    private static readonly Dictionary<string, string> DefaultSettings;
    /// <summary>
    /// Command-line marker of a relaunched process: it is registered with the operating system
    /// restart service, passed when Restart relaunches, and checked by SetRecoveryPath to set
    /// RecoveryStore.Recover.
    /// </summary>
    private const string RestartArgument = "/app:restart";
    /// <summary>
    /// Set by Restart; Start reads it only after the run loop and all disposal have finished, then
    /// starts a new process.
    /// </summary>
    private static bool restartRequested;
    /// <summary>
    /// Remote object server created by StartInstance for the length of the run. Besides publishing
    /// services, being non-null makes a second Start call throw.
    /// </summary>
    private static RemoteObject.Server server;

    /// <summary>
    /// Maps the key names accepted by RegisterKeyboardShortcut to WPF keys. Lookups are
    /// case-sensitive, "Enter" and "Return" are aliases for the same key, and only the last name of
    /// a gesture is looked up here.
    /// </summary>
    private static readonly Dictionary<string, Key> NamedKeys = new Dictionary<string, Key> {
      { "Backspace", Key.Back },
      { "Tab", Key.Tab },
      { "Return", Key.Return },
      { "Enter", Key.Return },
      { "Escape", Key.Escape },
      { "Space", Key.Space },
      { "PageUp", Key.Prior },
      { "PageDown", Key.Next },
      { "End", Key.End },
      { "Home", Key.Home },
      { "Insert", Key.Insert },
      { "Delete", Key.Delete },
      { "Left", Key.Left },
      { "Up", Key.Up },
      { "Right", Key.Right },
      { "Down", Key.Down },
      { "F1", Key.F1 },
      { "F2", Key.F2 },
      { "F3", Key.F3 },
      { "F4", Key.F4 },
      { "F5", Key.F5 },
      { "F6", Key.F6 },
      { "F7", Key.F7 },
      { "F8", Key.F8 },
      { "F9", Key.F9 },
      { "F10", Key.F10 },
      { "F11", Key.F11 },
      { "F12", Key.F12 },
      { "CapsLock", Key.Capital },
      { "NumLock", Key.NumLock },
      { "ScrollLock", Key.Scroll },
      { "LeftAlt", Key.LeftAlt },
      { "RightAlt", Key.RightAlt },
      { "LeftControl", Key.LeftCtrl },
      { "RightControl", Key.RightCtrl },
      { "LeftShift", Key.LeftShift },
      { "RightShift", Key.RightShift },
      { "0", Key.D0 },
      { "1", Key.D1 },
      { "2", Key.D2 },
      { "3", Key.D3 },
      { "4", Key.D4 },
      { "5", Key.D5 },
      { "6", Key.D6 },
      { "7", Key.D7 },
      { "8", Key.D8 },
      { "9", Key.D9 },
      { "NumPad0", Key.NumPad0 },
      { "NumPad1", Key.NumPad1 },
      { "NumPad2", Key.NumPad2 },
      { "NumPad3", Key.NumPad3 },
      { "NumPad4", Key.NumPad4 },
      { "NumPad5", Key.NumPad5 },
      { "NumPad6", Key.NumPad6 },
      { "NumPad7", Key.NumPad7 },
      { "NumPad8", Key.NumPad8 },
      { "NumPad9", Key.NumPad9 },
      { "NumPadMultiply", Key.Multiply },
      { "NumPadAdd", Key.Add },
      { "NumPadSeparator", Key.Separator },
      { "NumPadSubtract", Key.Subtract },
      { "NumPadDecimal", Key.Decimal },
      { "NumPadDivide", Key.Divide },
      { "A", Key.A },
      { "B", Key.B },
      { "C", Key.C },
      { "D", Key.D },
      { "E", Key.E },
      { "F", Key.F },
      { "G", Key.G },
      { "H", Key.H },
      { "I", Key.I },
      { "J", Key.J },
      { "K", Key.K },
      { "L", Key.L },
      { "M", Key.M },
      { "N", Key.N },
      { "O", Key.O },
      { "P", Key.P },
      { "Q", Key.Q },
      { "R", Key.R },
      { "S", Key.S },
      { "T", Key.T },
      { "U", Key.U },
      { "V", Key.V },
      { "W", Key.W },
      { "X", Key.X },
      { "Y", Key.Y },
      { "Z", Key.Z },
      { "Plus", Key.OemPlus },
      { "Minus", Key.OemMinus },
      { "Comma", Key.OemComma },
      { "Period", Key.OemPeriod },
    };
    #endregion

    #region Construction and Destruction
    /// <summary>
    /// Creates a new App instance.
    /// </summary>
    /// <param name="features">The application features.</param>
    /// <exception cref="ArgumentNullException"><paramref name="features" /> is <c>null</c>.</exception>
    public App(params Feature[] features)
      : this() {
      // The parameterless constructor has already run through this(), so Current is set and the
      // one-App check has passed before the argument is validated.
      if (features == null)
        throw new ArgumentNullException("features");

      // Null entries in the array are dropped silently rather than rejected.
      this.features.AddRange(features.Where(i => i != null));
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the current App instance.
    /// </summary>
    public static App Current {
      // Assigned by the parameterless constructor and never reset, so at most one App is ever
      // created in an application domain.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application settings.
    /// </summary>
    public static ISettings Settings {
      // Replaced by SetSettingsPath whenever the expanded settings path changes; the previous
      // store is disposed first.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application data folder.
    /// </summary>
    /// <value>
    /// The application data folder.
    /// </value>
    public static string DataFolder {
      // Result of expanding RuntimeSettings.DataFolder with ExpandSymbols; stays null while no
      // data folder setting is given.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application temp folder.
    /// </summary>
    /// <value>
    /// The application temp folder.
    /// </value>
    public static string TempFolder {
      // The system temp path joined with Identifier, so each version of the application gets its
      // own temp folder; the static constructor creates it.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application features.
    /// </summary>
    /// <value>
    /// The application features.
    /// </value>
    public IEnumerable<Feature> Features {
      get {
        // Returns the live list, so enumeration follows the registration order described on the
        // features field.
        return this.features;
      }
    }

    /// <summary>
    /// Raises <see cref="PropertyChanged" /> for each property that has changed.
    /// </summary>
    /// <param name="propertyName1">The first changed property name.</param>
    /// <param name="propertyName2">The second changed property name.</param>
    /// <param name="propertyNames">The additional changed property names.</param>
    /// <exception cref="ArgumentNullException"><paramref name="propertyNames" /> is <c>null</c>.</exception>
    public void RaisePropertyChanged(string propertyName1, string propertyName2, params string[] propertyNames) {
      // Only the params array is checked; the two named property names are raised as given.
      if (propertyNames == null)
        throw new ArgumentNullException("propertyNames");

      this.RaisePropertyChanged(propertyName1);

      this.RaisePropertyChanged(propertyName2);

      foreach(var propertyName in propertyNames)
        this.RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// Sets a property backing field and raises <see cref="PropertyChanged" />, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="field">The backing field.</param>
    /// <param name="value">The new value.</param>
    /// <param name="propertyName">The property name.</param>
    /// <returns>true, if the value has changed; otherwise, false.</returns>
    protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
      // Object.Equals also handles null on either side. When the values are equal nothing is
      // assigned and no event is raised; e.g. setting FullScreenMode to true twice raises
      // PropertyChanged once.
      if (!Object.Equals(field, value)) {
        field = value;
        this.RaisePropertyChanged(propertyName);
        return true;
      }

      return false;
    }
    #endregion

    #region Private and Protected Methods
    /// <summary>
    /// Takes the SettingsAttribute of the first assembly in load order that declares one. With
    /// none, or when reflection throws, a new attribute carrying the built-in defaults is used, so
    /// RuntimeSettings is never null.
    /// </summary>
    private static SettingsAttribute LoadRuntimeSettings() {
      try {
        return
          AppDomain
          .CurrentDomain
          .GetAssemblies()
          .Select(assembly => new { assembly, attribute = assembly.GetCustomAttribute<SettingsAttribute>() })
          .Where(a => a.attribute != null)
          .Select(a => a.attribute)
          .FirstOrDefault() ??
          new SettingsAttribute();
      }
      catch(Exception ex) {
        Trace.TraceError("Failed to load the runtime settings. {0}", ex);
        return new SettingsAttribute();
      }
    }

    /// <summary>
    /// Collects DefaultSettingAttribute entries from every loaded assembly. Blank keys are skipped,
    /// a key declared twice keeps the value enumerated last, and a failure partway keeps the
    /// entries gathered so far.
    /// </summary>
    private static Dictionary<string, string> LoadDefaultSettings() {
      var settings = new Dictionary<string, string>();

      try {
        foreach(var defaultSetting in
          AppDomain
          .CurrentDomain
          .GetAssemblies()
          .SelectMany(assembly => assembly.GetCustomAttributes<DefaultSettingAttribute>(), (assembly, attribute) => new { assembly, attribute })
          .Where(a => a.attribute != null && !String.IsNullOrWhiteSpace(a.attribute.Key))
          .Select(a => a.attribute))

          settings[defaultSetting.Key] = defaultSetting.Value;
      }
      catch(Exception ex) {
        Trace.TraceError("Failed to load the default settings. {0}", ex);
      }

      return settings;
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Application.Startup" /> event.
    /// </summary>
    /// <param name="startup">The event data.</param>
    protected override void OnStartup(StartupEventArgs startup) {
      // The framework startup runs before base.OnStartup raises the Startup event, so Startup
      // handlers already see loaded features, resources and the main window.
      this.OnStartup();
      base.OnStartup(startup);
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Application.Exit" /> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.Windows.ExitEventArgs" /> that contains the event data.</param>
    protected override void OnExit(ExitEventArgs e) {
      // Exit handlers run first; the features are disposed afterwards through OnShutdown.
      base.OnExit(e);
      this.OnShutdown();
    }

    /// <summary>
    /// Calls the action on every feature in list order, timing each call under the calling method's
    /// name. A throwing feature is logged; when exception handling is enabled the loop goes on with
    /// the next feature, otherwise the exception propagates and the remaining features are skipped.
    /// </summary>
    private void ForEachFeature(Action<Feature> action, [CallerMemberName] string operation = null) {
      foreach (var feature in this.Features) {
        using (this.Measure(operation, feature)) {
          try {
            action(feature);
          }
          catch (Exception ex) {
            Trace.TraceError("[{0}] {1}", feature, ex);

            if (!RuntimeSettings.EnableExceptionHandling)
              throw;
          }
        }
      }
    }

    /// <summary>
    /// Returns a scope that adds its elapsed time to the metric for "operation (target)" when
    /// disposed. Minimum starts at TimeSpan.MaxValue and Maximum at TimeSpan.MinValue so the first
    /// sample sets both; e.g. samples of 200 ms and 1500 ms leave Samples 2, Total 1700 ms, Minimum
    /// 200 ms, Maximum 1500 ms, and the second logs a warning for exceeding one second. Scopes
    /// passing disablePerformanceWarning record samples without that warning.
    /// </summary>
    private IDisposable Measure(string operation, object target, bool disablePerformanceWarning = false) {
      var pm = this.performanceMetrics.GetOrAdd("{0} ({1})".FormatInvariant(operation, target.ToString()), _ => new PerformanceMetric {
        Operation = operation,
        Target = target.ToString(),
        Minimum = TimeSpan.MaxValue,
        Maximum = TimeSpan.MinValue
      });
      // The stopwatch starts here, so the measured span runs from the Measure call to disposal of
      // the scope.
      var sw = Stopwatch.StartNew();

      return new Disposable(() => {
        var elapsed = sw.Elapsed;

        pm.Samples++;
        pm.Total += elapsed;
        pm.Minimum = elapsed < pm.Minimum ? elapsed : pm.Minimum;
        pm.Maximum = elapsed > pm.Maximum ? elapsed : pm.Maximum;

        if (!disablePerformanceWarning && elapsed > TimeSpan.FromSeconds(1))
          Trace.TraceWarning("PERFORMACE WARNING: {0} took {1:0.00} ms", "{0} ({1})".FormatInvariant(operation, target.ToString()), elapsed.TotalMilliseconds);
      });
    }

    /// <summary>
    /// Exposes the live dictionary, so measurements taken later still show up through the returned
    /// view.
    /// </summary>
    internal IReadOnlyDictionary<string, PerformanceMetric> GetPerformanceMetrics() {
      return this.performanceMetrics;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Opens a file.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>A stream that can be used to read and write the file.</returns>
    public Stream OpenFile(string path) {
      // Turns a file-system style path into a relative pack URI for an application resource; e.g.
      // "\Images\logo.png" becomes "Images/logo.png" before the lookup.
      return Application.GetResourceStream(new Uri(path.Replace('\\', '/').TrimStart('/'), UriKind.Relative)).Stream;
    }

    /// <summary>
    /// Hides the visible windows other than the main window until the returned object is disposed.
    /// </summary>
    /// <returns>An object that shows the hidden windows again when disposed.</returns>
    public static IDisposable BlockingOperation() {
      // Only windows visible at the time of the call are hidden and later shown again; the main
      // window is never touched, and without a current App the returned scope does nothing.
      if (Current != null) {
        var windows = Current.Windows.Cast<Window>().Where(window => window != Current.MainWindow && window.IsVisible).ToArray();

        windows.ForEach(i => i.Hide());
        return new Disposable(() => windows.ForEach(i => i.Show()));
      }

      return Disposable.None;
    }

    /// <summary>
    /// Shows a busy cursor until the returned object is disposed.
    /// </summary>
    /// <param name="busyCursor">The busy cursor, or <c>null</c> for the wait cursor.</param>
    /// <returns>An object that removes the busy cursor when disposed.</returns>
    public static IDisposable Busy(Cursor busyCursor = null) {
      // Each call takes a fresh ticket, so overlapping scopes may end in any order; e.g. Busy(A)
      // takes 0 and Busy(B) takes 1, so B is shown, disposing B brings back A, while disposing A
      // first leaves B shown.
      var number = nextBusyCursor++;

      BusyCursors.Add(number, busyCursor ?? Cursors.Wait);
      UpdateOverrideCursor();

      return new Disposable(() => {
        BusyCursors.Remove(number);
        UpdateOverrideCursor();
      });
    }

    /// <summary>
    /// Suspends busy cursors until the returned object is disposed.
    /// </summary>
    /// <returns>An object that restores busy cursors when disposed.</returns>
    public static IDisposable NotBusy() {
      // Scopes nest, and busy cursors come back only when the outermost NotBusy scope is disposed.
      notBusyCount++;
      UpdateOverrideCursor();

      return new Disposable(() => {
        // Clamped at zero so an extra dispose cannot drive the count negative and keep busy
        // cursors hidden.
        notBusyCount = Math.Max(0, notBusyCount - 1);
        UpdateOverrideCursor();
      });
    }

    private static void UpdateOverrideCursor() {
      // Shows the most recent busy cursor while no NotBusy scope is active; null clears the
      // override, so with no busy scopes the normal cursor returns.
      Mouse.OverrideCursor = notBusyCount == 0 ? BusyCursors.Values.LastOrDefault() : null;
    }

    /// <summary>
    /// Invokes an action in the domain logic thread.
    /// </summary>
    /// <param name="action">The action to invoke.</param>
    /// <returns>A task that can be used to track the action invocation.</returns>
    public static Task InvokeDomainLogic(Action action) {
      if (action == null)
        throw new ArgumentNullException("action");

      // The action is queued behind earlier domain work; an exception it throws faults the
      // returned task instead of reaching the caller.
      return DomainLogicThread.PostAsync(action);
    }

    /// <summary>
    /// Invokes an action in the domain logic thread.
    /// </summary>
    /// <typeparam name="T">The type of action result.</typeparam>
    /// <param name="action">The action to invoke.</param>
    /// <returns>A task that can be used to track the action invocation.</returns>
    public static Task<T> InvokeDomainLogic<T>(Func<T> action) {
      if (action == null)
        throw new ArgumentNullException("action");

      // Same queueing as above; the returned task carries the action's result.
      return DomainLogicThread.PostAsync(action);
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Shows a message dialog.
    /// </summary>
    /// <param name="feature">The feature using the dialog.</param>
    /// <param name="text">The dialog text.</param>
    /// <param name="caption">The dialog caption.</param>
    /// <param name="icon">The dialog icon.</param>
    /// <param name="buttons">The dialog buttons.</param>
    /// <param name="defaultButton">The button that serves as the dialog's default button.</param>
    /// <param name="cancelButton">The button that serves as the dialog's cancel button.</param>
    /// <returns>Name of the button clicked by a user, or <c>null</c>, if a user closed the dialog without clicking any of the buttons.</returns>
    protected virtual string ShowMessageDialog(Feature feature, string text, string caption, string icon, string[] buttons, string defaultButton, string cancelButton) {
      // Passing InvokeIn.UI makes this throw InvalidOperationException when called from any thread
      // other than the UI thread.
      this.TrackHostUsage(feature, "Host.UI.ShowMessageDialog(string text, string caption, string icon, string[] buttons, string defaultButton, string cancelButton)", InvokeIn.UI);

      // With no buttons given, a single button named "Application.Common.OK" is shown.
      if (buttons == null || buttons.Length == 0)
        buttons = new[] { "Application.Common.OK" };

      // The default button falls back to the last one in the list; e.g. buttons {"Yes", "No"} make
      // "No" the default.
      if (defaultButton == null)
        defaultButton = buttons.Last();

      // The cancel button always has a value; without one it is "Application.Common.Cancel", even
      // if that name is not among the buttons.
      if (cancelButton == null)
        cancelButton = "Application.Common.Cancel";

      var dialog = new Window {
        Content = new UI.MessageView {
          Title = caption,
          Text = text,
          Icon = icon,
          Buttons = buttons,
          DefaultButton = defaultButton,
          CancelButton = cancelButton,
        }
      };

      // Language and tablet-mode binding are set first; the style is a resource reference, so a
      // later resource reload restyles the dialog.
      this.ConfigureRootView(dialog);
      dialog.SetResourceReference(FrameworkElement.StyleProperty, "Theme.MessageDialog.Style");

      // The Close command's parameter becomes the dialog result, so the clicked button name comes
      // back through GetDialogResult; closing the window any other way leaves it unset and the
      // method returns null.
      dialog.OnCommand(ApplicationCommands.Close, result => {
        UI.Extensions.SetDialogResult(dialog, result);
        dialog.Close();
      });

      // NotBusy keeps a wait cursor from covering the modal dialog while it waits for input.
      using(NotBusy()) {
        this.ShowDialog(dialog);
        return UI.Extensions.GetDialogResult(dialog) as string;
      }
    }

    /// <summary>
    /// Shows a progress dialog.
    /// </summary>
    /// <param name="feature">The feature using the dialog.</param>
    /// <param name="backgroundOperation">The background operation. The dialog is closed when <paramref name="backgroundOperation" /> exits. Use the <paramref name="backgroundOperation" /> parameter to update the dialog.</param>
    /// <returns>true, if <paramref name="backgroundOperation" /> ran to completion; false, if <paramref name="backgroundOperation" /> was canceled.</returns>
    protected virtual bool ShowProgressDialog(Feature feature, Action<Progress> backgroundOperation) {
      this.TrackHostUsage(feature, "Host.UI.ShowProgressDialog(Action<Progress> backgroundOperation)", InvokeIn.UI);

      if (backgroundOperation == null)
        throw new ArgumentNullException("backgroundOperation");

      // The finally block forces a garbage collection after every progress dialog, whether the
      // operation completed, was cancelled or threw.
      try {
        using(var progress = new Progress()) {
          var done = false;
          var dialog = new Window {
            Content = new UI.ProgressView { Progress = progress },
            TaskbarItemInfo = new TaskbarItemInfo(),
          };

          this.ConfigureRootView(dialog);
          dialog.SetResourceReference(FrameworkElement.StyleProperty, "Theme.ProgressDialog.Style");
          // Every close request is cancelled until done is set, so the user cannot dismiss the
          // dialog while the operation is still running.
          dialog.Closing += (s, e) => e.Cancel = !done;

          // Mirrors progress on the taskbar: a null percentage shows an indeterminate state, while
          // e.g. 40 becomes 0.4, because ProgressValue takes a fraction between 0 and 1.
          progress.ProgressChanged += (s, e) => {
            if (!e.ProgressPercentage.HasValue) {
              dialog.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
              dialog.TaskbarItemInfo.ProgressValue = 0;
            }
            else {
              dialog.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
              dialog.TaskbarItemInfo.ProgressValue = e.ProgressPercentage.Value / 100.0;
            }
          };

          // Runs the operation on the thread pool with the progress cancellation token; if that
          // token is already cancelled, the task never starts and ends as cancelled.
          using(var task = Task.Run(() => {
            try {
              backgroundOperation(progress);
            }
            finally {
              // Set in finally so the dialog can close after success, failure or cancellation
              // alike; Close is queued through the dispatcher because this code runs on a pool
              // thread.
              done = true;
              this.Dispatcher.InvokeAsync(dialog.Close);
            }
          }, progress.CancellationToken)) {
            // The dialog appears only if the operation is still running after 500 ms, so short
            // operations finish without a window flashing up.
            var show = true;

            try {
              // Wait throws when the task has already faulted or been cancelled; that also means
              // it is finished, so no dialog is shown.
              show = !task.Wait(500);
            }
            catch {
              show = false;
            }

            if (show) {
              using(NotBusy()) {
                // ShowDialog keeps the dispatcher running while it blocks, which lets the Close
                // queued by the background task end it.
                ShowDialog(dialog);
              }
            }

            // Waits for completion in both paths, whether the dialog was skipped or has just
            // closed.
            try {
              task.Wait();
            }
            catch {
              // Awaiting the task re-raises exceptions thrown by backgroundOperation.
            }

            // The first inner exception is rethrown through PreserveStackTrace, so callers see the
            // operation's own exception rather than the task's AggregateException.
            if(task.Exception != null) {
              throw task.Exception.InnerException.PreserveStackTrace();
            }

            // Returns false only when the task ended cancelled, which under Task rules happens
            // when the operation throws OperationCanceledException for the progress token or the
            // token was cancelled before it started.
            return !task.IsCanceled;
          }
        }
      }
      finally {
        GC.Collect();
      }
    }

    /// <summary>
    /// Shows a diagnostic window.
    /// </summary>
    /// <param name="feature">The feature using the dialog.</param>
    protected virtual void ShowDiagnosticWindow(Feature feature) {
      TrackHostUsage(feature, "Host.UI.ShowDiagnosticWindow()", InvokeIn.UI);

      // A second request while the window is open only activates it.
      if (diagnosticWindow != null) {
        diagnosticWindow.Activate();
        return;
      }

      diagnosticWindow = new Window {
        Content = new UI.DiagnosticView(),
        Title = "Diagnostic Window",
        Width = 800
      };

      this.ConfigureRootView(diagnosticWindow);
      diagnosticWindow.SetResourceReference(FrameworkElement.StyleProperty, "Theme.Window.Style");
      // Shown modelessly through ShowWindow, owned by the main window once that has loaded.
      this.ShowWindow(diagnosticWindow);
      // Clearing the field on Closed lets the next request create a fresh window.
      diagnosticWindow.Closed += (s, e) => diagnosticWindow = null;
    }
    #endregion

    #region Virtual Methods
    /// <summary>
    /// Initializes the application.
    /// </summary>
    /// <remarks>
    /// The property can be used to initialize the UI and domain logic to a proper initial state before the application enters
    /// its main loop.
    /// </remarks>
    protected virtual void Initialize() {
      // This and the hooks below all go through ForEachFeature, so each feature is timed and its
      // exceptions are handled as described there.
      this.ForEachFeature(feature => feature.Initialize());
    }

    /// <summary>
    /// Initializes domain logic.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method is called after <see cref="F:Initialize" /> and within the domain logic thread to the a proper initial
    /// state before the application enters its main loop.
    /// </para>
    /// <para>
    /// The InitializeDomainLogic method provides an opportunity for implementations relying
    /// on managed and native COM libraries to initialize the libraries from the same thread.
    /// </para>
    /// </remarks>
    protected virtual void InitializeDomainLogic() {
      // Runs on the domain logic thread because OnStartup calls it through DomainLogicThread.Send,
      // which also blocks the UI thread until every feature has finished.
      this.ForEachFeature(feature => feature.InitializeDomainLogic());
    }

    /// <summary>
    /// Performs work that must be done right before the application starts running.
    /// </summary>
    /// <param name="starting">Set <c>starting.Cancel</c> to true to sabotage application startup.</param>
    /// <remarks>
    /// The <see cref="Starting" /> property can be used to perform work that must be done prior to the application entering its
    /// main loop.
    /// </remarks>
    protected virtual void Starting(CancelEventArgs starting) {
      // A feature that sets Cancel does not stop later features from being called; OnStartup looks
      // at Cancel only after all of them have run.
      this.ForEachFeature(feature => feature.Starting(starting));
    }

    /// <summary>
    /// Performs work that must be done after the application has started running.
    /// </summary>
    /// <param name="arguments">The application arguments.</param>
    /// <remarks>
    /// The <see cref="Running" /> property can be used to perform work that must be done after the application has started running.
    /// </remarks>
    protected virtual void Running(string[] arguments) {
      // Also runs when another instance forwards its arguments through SingleInstanceActivator, so
      // a minimized main window is restored and brought forward before features see the new
      // arguments.
      if(this.MainWindow != null) {
        if(MainWindow.WindowState == WindowState.Minimized)
          MainWindow.WindowState = WindowState.Normal;

        MainWindow.Activate();
      }

      this.ForEachFeature(feature => feature.Running(arguments));
    }

    /// <summary>
    /// Performs work that must be done right before the application exits.
    /// </summary>
    /// <param name="stopping">Set <c>stopping.Cancel</c> to true to sabotage application termination.</param>
    /// <remarks>
    /// The <see cref="Stopping" /> property can be used to perform work that must be done before the application exits, for example to prompt the
    /// user to save his or her work.
    /// </remarks>
    protected virtual void Stopping(CancelEventArgs stopping) {
      // Called from the main window's Closing event and from the feature Shutdown and Restart
      // requests; setting Cancel keeps the window open or the application running.
      this.ForEachFeature(feature => feature.Stopping(stopping));
    }

    /// <summary>
    /// Performs work that must be done before the application exits.
    /// </summary>
    /// <remarks>
    /// The property can be used to perform work that must be done before the application exits, for example to release resources acquired by the application.
    /// </remarks>
    protected virtual void Dispose() {
      // Runs from OnShutdown, after the Exit event handlers.
      this.ForEachFeature(feature => feature.Dispose());
    }

    /// <summary>
    /// Called by the recovery service when the application has crashed.
    /// </summary>
    protected virtual void Crashed() {
    }

    /// <summary>
    /// Resolves dependencies of the target target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    /// <remarks>
    /// Override <see cref="ResolveDependencies" /> to enable custom dependency resolution for an application.
    /// </remarks>
    protected virtual void ResolveDependencies(object target) {
      // This implementation is kept simple and thus not particularly thread safe nor fast. If this
      // is or becomes a bottleneck, a dependency injection library such as Unity or Spring should
      // be used for better thread and performance characteristics.
      var candidates = Enumerable.Repeat<object>(this, 1).Concat(this.Features);

      // Only public, writable instance properties marked with DependencyAttribute are filled.
      // Candidates are tried in order, App first and then the features, and the first instance of
      // the property type wins; e.g. a property typed as some feature class receives the first
      // feature of that class, while one typed as App receives this App. Properties without a
      // matching candidate keep their value.
      foreach (var dependency in target
        .GetType()
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(property => property.CanWrite && property.GetCustomAttribute<DependencyAttribute>() != null))

        foreach (var candidate in candidates)
          if (dependency.PropertyType.IsInstanceOfType(candidate)) {
            dependency.SetValue(target, candidate);
            break;
          }
    }

    /// <summary>
    /// Loads features.
    /// </summary>
    /// <returns>The features.</returns>
    /// <remarks>
    /// Override <see cref="LoadFeatures()" /> to enable custom feature initialization for an application.
    /// </remarks>
    protected virtual IEnumerable<Feature> LoadFeatures() {
      // FeatureFolder may list several folders separated by ';', empty entries ignored; e.g.
      // "Features;Plugins" scans both for files whose names end in "Feature.dll". A null
      // FeatureFolder loads nothing from disk.
      if (FeatureFolder != null)
        foreach(var loadedFeature in FeatureFolder
          .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
          .SelectMany(folder => LoadFeatures(folder, "*Feature.dll", RuntimeSettings.EnableFeatureLoadingFromSubfolders), (folder, feature) => feature))

          yield return loadedFeature;
    }

    /// <summary>
    /// Loads features from the assemblies of a folder.
    /// </summary>
    /// <param name="path">The folder path, absolute or relative to the application folder.</param>
    /// <param name="searchPattern">The assembly file search pattern.</param>
    /// <param name="recursive">true to search subfolders as well; otherwise, false.</param>
    /// <returns>The features.</returns>
    protected static IEnumerable<Feature> LoadFeatures(string path, string searchPattern, bool recursive) {
      if (path == null)
        throw new ArgumentNullException("path");

      if (searchPattern == null)
        throw new ArgumentNullException("searchPattern");

      // Rooted paths are only normalized; relative ones resolve against the application folder
      // rather than the working directory, e.g. "Features" becomes Folder combined with
      // "Features".
      if (Path.IsPathRooted(path))
        path = Path.GetFullPath(path);
      else
        path = Path.GetFullPath(Path.Combine(Folder, path));

      // The query is lazy, so assemblies load and features are constructed only as the caller
      // enumerates. Each stage logs and swallows its own failure, so one bad file, assembly or
      // type drops only that entry; a type becomes a feature when it derives from Feature, is not
      // abstract and its public parameterless constructor succeeds.
      return GetFiles(path, searchPattern, recursive)
        .Select(file => new { file, assembly = GetAssembly(file) })
        .Where(a => a.assembly != null)
        .SelectMany(a => GetExportedTypes(a.assembly), (a, type) => new { a.file, type })
        .Where(a => typeof(Feature).IsAssignableFrom(a.type) && !a.type.IsAbstract)
        .Select(a => new { a.type, feature = GetInstance(a.type) })
        .Where(a => a.feature != null)
        .Select(a => a.feature);
    }

    /// <summary>
    /// A missing folder, or one that cannot be read, gives an empty list, so feature loading never
    /// fails because of the file system.
    /// </summary>
    private static IEnumerable<string> GetFiles(string folderPath, string searchPattern, bool recursive) {
      try {
        if (Directory.Exists(folderPath))
          return Directory.GetFiles(folderPath, searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
      }
      catch (Exception ex) {
        Trace.TraceError("Failed to enumerate files in '{0}'. {1}", folderPath, ex);
      }

      return Enumerable.Empty<string>();
    }

    /// <summary>
    /// Load failures, e.g. for a file that is not a .NET assembly, are logged and give null so the
    /// file is skipped.
    /// </summary>
    private static Assembly GetAssembly(string path) {
      try {
        return Assembly.LoadFrom(path);
      }
      catch (Exception ex) {
        Trace.TraceError("Failed to load assembly '{0}'. {1}", path, ex);
      }

      return null;
    }

    /// <summary>
    /// Failures while reading exported types, e.g. when a referenced assembly cannot be resolved,
    /// are logged and leave the assembly without features.
    /// </summary>
    private static IEnumerable<Type> GetExportedTypes(Assembly assembly) {
      try {
        return assembly.GetExportedTypes();
      }
      catch (Exception ex) {
        Trace.TraceError("Failed to load assembly '{0}'. {1}", assembly.GetName().Name, ex);
      }

      return Enumerable.Empty<Type>();
    }

    /// <summary>
    /// Constructor failures are logged and give null; the as cast also gives null for any object
    /// that is not a Feature.
    /// </summary>
    private static Feature GetInstance(Type type) {
      try {
        return Activator.CreateInstance(type) as Feature;
      }
      catch (Exception ex) {
        Trace.TraceError("Failed to create an instance of '{0}'. {1}", type.FullName, ex);
      }

      return null;
    }

    /// <summary>
    /// Sets the main window of the application.
    /// </summary>
    /// <remarks>
    /// By default the main window is created from the published view "App.MainWindow".
    /// </remarks>
    protected virtual void SetMainView() {
      // Replaces the main window only while it is still the placeholder set by the constructor, so
      // an override or feature that assigned MainWindow earlier keeps its own window. Without a
      // published view "App.MainWindow", MainWindow becomes null and OnStartup shows no main
      // window.
      if (this.MainWindow is DefaultWindow) {
        this.MainWindow = this.CreateViewInWindow("App.MainWindow", null);
        WindowHelper.EnableOffScreenProtection(this.MainWindow);
      }
    }

    /// <summary>
    /// Loads resources.
    /// </summary>
    /// <remarks>
    /// The property is responsible for loading user interface resources needed to run the application.
    /// </remarks>
    protected virtual void LoadResources() {
      // Null culture and theme make the overload below fall back to the runtime settings.
      this.LoadResources(null, null);
    }
    #endregion

    #region Loading
    /// <summary>
    /// Loads resources.
    /// </summary>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <remarks>
    /// The property is responsible for loading user interface resources needed to run the application.
    /// </remarks>
    protected virtual void LoadResources(string culture, string theme) {
      // Empty or null arguments fall back to the runtime settings, and a null there becomes the
      // empty string, so the StartsWith matching in LoadResources never receives null.
      if (String.IsNullOrEmpty(culture))
        culture = RuntimeSettings.Culture ?? String.Empty;

      if (String.IsNullOrEmpty(theme))
        theme = RuntimeSettings.Theme ?? String.Empty;

      // InitResources calls BeginInit, matched by the EndInit at the end, so all merges below
      // happen inside one initialization batch.
      this.InitResources(theme);
      this.LoadDefaultResources();

      // Merge order sets precedence: WriteResources assigns by key, so shared, localized, theme
      // and formatted resources override one another in that sequence. Formatted resources go last
      // so their "{Key}" references resolve against everything already merged.
      using (this.Measure("LoadSharedResources", this)) {
        this.MergeResources(this.LoadSharedResources(culture, theme));
      }

      using (this.Measure("LoadLocalizedResources", this)) {
        // Localized strings pass through TransformResourceString with the current
        // LocalizationMode.
        this.MergeResources(this.LoadLocalizedResources(culture, theme), localizedStrings: true);
      }

      using (this.Measure("LoadThemeResources", this)) {
        this.MergeResources(this.LoadThemeResources(culture, theme));
      }

      using (this.Measure("LoadFormattedResources", this)) {
        // Formatted strings are transformed first and then have their "{Key}" references replaced.
        this.MergeResources(this.LoadFormattedResources(culture, theme), localizedStrings: true, formattedStrings: true);
      }

      if (this.Resources != null)
        this.Resources.EndInit();
    }

    /// <summary>
    /// Picks the base theme dictionary from this assembly: an empty or null theme uses
    /// "Themes/Generic/Theme.xaml", "Cloud" uses "Themes/Cloud.xaml", and any other name, including
    /// the default "Generic", uses "Themes/Generic.xaml". Matching is exact and case-sensitive.
    /// </summary>
    private void InitResources(string theme) {
      var generic = default(string);

      switch (theme) {
        case "":
        case null:
          generic = "Themes/Generic/Theme.xaml";
          break;
        case "Cloud":
          generic = "Themes/Cloud.xaml";
          break;
        default:
          generic = "Themes/Generic.xaml";
          break;
      }

      // The first load adopts the dictionary itself as the application resources; a reload clears
      // the existing dictionary and merges into it, so the same dictionary object stays in use.
      if (this.Resources == null) {
        this.Resources = typeof(App).Assembly.GetResourceDictionary(generic);
        this.Resources.BeginInit();
      }
      else {
        this.Resources.BeginInit();
        this.Resources.Clear();
        // On reload the base theme's strings go through TransformResourceString, whereas the first
        // load adopts them untransformed.
        this.MergeResources(typeof(App).Assembly.GetResourceDictionary(generic), true, false);
      }
    }

    private void LoadDefaultResources() {
      // The en-US dictionary is merged before any other resources, so every key it defines has an
      // English value that culture-specific dictionaries may replace; its strings follow
      // LocalizationMode too.
      this.MergeResources(typeof(App).Assembly.GetResourceDictionary("Locales/en-US.xaml"), true, false);
    }

    /// <summary>
    /// Loads shared resources, i.e. resources for all languages and themes.
    /// </summary>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <returns>The resource dictionaries.</returns>
    protected virtual IEnumerable<ResourceDictionary> LoadSharedResources(string culture, string theme) {
      // The App's own attributes come first and features follow in list order, so a feature's
      // entry overrides an App entry with the same key.
      foreach (var rd in this.LoadResources<SharedResourcesAttribute>(this, culture, theme))
        yield return rd;

      foreach(var feature in this.Features)
        foreach (var rd in this.LoadResources<SharedResourcesAttribute>(feature, culture, theme))
          yield return rd;
    }

    /// <summary>
    /// Loads localized resources, i.e. resources for all themes.
    /// </summary>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <returns>The resource dictionaries.</returns>
    protected virtual IEnumerable<ResourceDictionary> LoadLocalizedResources(string culture, string theme) {
      foreach (var rd in this.LoadResources<LocalizedResourcesAttribute>(this, culture, theme))
        yield return rd;

      foreach (var feature in this.Features)
        foreach (var rd in this.LoadResources<LocalizedResourcesAttribute>(feature, culture, theme))
          yield return rd;
    }

    /// <summary>
    /// Loads theme-specific resources.
    /// </summary>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <returns>The resource dictionaries.</returns>
    protected virtual IEnumerable<ResourceDictionary> LoadThemeResources(string culture, string theme) {
      foreach (var rd in this.LoadResources<ThemeResourcesAttribute>(this, culture, theme))
        yield return rd;

      foreach (var feature in this.Features)
        foreach (var rd in this.LoadResources<ThemeResourcesAttribute>(feature, culture, theme))
          yield return rd;
    }

    /// <summary>
    /// Loads formatted resources.
    /// </summary>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <returns>The resource dictionaries.</returns>
    protected virtual IEnumerable<ResourceDictionary> LoadFormattedResources(string culture, string theme) {
      foreach(var rd in this.LoadResources<FormattedResourcesAttribute>(this, culture, theme))
        yield return rd;

      foreach (var feature in this.Features)
        foreach (var rd in this.LoadResources<FormattedResourcesAttribute>(feature, culture, theme))
          yield return rd;
    }

    /// <summary>
    /// Loads the specified resource dictionary.
    /// </summary>
    /// <param name="instance">The owner of the resource dictionaries.</param>
    /// <param name="attribute">The resource dictionaries attribute.</param>
    /// <returns>The resource dictionary.</returns>
    private ResourceDictionary LoadResources(object instance, ResourcesAttribute attribute) {
      // Attributes without a ResourcePath contribute nothing; a dictionary that fails to load is
      // logged and skipped so the others still merge.
      if (attribute.ResourcePath != null) {
        try {
          // The path is resolved in the assembly of the owner's runtime type, so a feature's
          // resources come from its own assembly.
          return instance.GetType().Assembly.GetResourceDictionary(attribute.ResourcePath);
        }
        catch (Exception ex) {
          Trace.TraceError("Could not load the resource dictionary '{1}' for '{0}'. {2}", instance, attribute.ResourcePath, ex);
        }
      }

      return null;
    }

    /// <summary>
    /// Loads resource dictionaries using the specified attribute.
    /// </summary>
    /// <typeparam name="TResourcesAttribute">The type of the attribute.</typeparam>
    /// <param name="instance">The owner of the resource dictionaries.</param>
    /// <param name="culture">The active culture.</param>
    /// <param name="theme">The active theme.</param>
    /// <returns>The resource dictionaries.</returns>
    private IEnumerable<ResourceDictionary> LoadResources<TResourcesAttribute>(object instance, string culture, string theme) where TResourcesAttribute : ResourcesAttribute {
      // Picks the attributes of the owner's type that fit the active culture and theme. A culture
      // attribute matches when the active culture starts with it, e.g. active "en-US" matches both
      // "en" and "en-US", and sorting merges "en" before "en-US" so the specific values win;
      // themes must match exactly. The result runs generic, culture-only, culture-and-theme,
      // theme-only, each later group overriding earlier ones.
      var attributes = instance
        .GetType()
        .GetCustomAttributes<TResourcesAttribute>()
        .ToArray();

      //
      // Lookup all resources without culture and theme
      //
      var generic = attributes
        .Where(attribute => attribute.Culture == null && attribute.Theme == null);

      //
      // Lookup resources with culture, matching culture and without theme
      //
      var localized = attributes
        .Where(attribute => attribute.Culture != null && attribute.Theme == null &&
          culture.StartsWith(attribute.Culture)).OrderBy(attribute => attribute.Culture);

      // Lookup resources with culture, matching culture and theme
      var localizedThemed = attributes
        .Where(attribute => attribute.Culture != null && attribute.Theme == theme &&
          culture.StartsWith(attribute.Culture)).OrderBy(attribute => attribute.Culture);

      //
      // Lookup resources without culture and with theme
      //
      var themed = attributes
        .Where(attribute => attribute.Culture == null && attribute.Theme == theme);
      
      //
      // Concatentate the resource dictionary collections and load the resource dictionaries
      //
      return generic
        .Concat(localized)
        .Concat(localizedThemed)
        .Concat(themed)
        .Select(attribute => new {
          attribute,
          resources = this.LoadResources(instance, attribute),
        })
        .Where(a => a.resources != null)
        .Select(a => a.resources);
    }
    #endregion

    #region Merging
    private void MergeResources(IEnumerable<ResourceDictionary> resourceDictionaries, bool localizedStrings = false, bool formattedStrings = false) {
      foreach (var resourceDictionary in resourceDictionaries)
          this.MergeResources(resourceDictionary, localizedStrings, formattedStrings);
    }

    /// <summary>
    /// Merges the specified resource dictionaries.
    /// </summary>
    /// <param name="resourceDictionary">The resource dictionaries.</param>
    private void MergeResources(ResourceDictionary resourceDictionary, bool localizedStrings, bool formattedStrings) {
      // Merged dictionaries are written first, depth first, so a dictionary's own entries override
      // those it merges in. Null dictionaries, such as those from a failed load, are ignored.
      if (resourceDictionary != null) {
        this.MergeResources(resourceDictionary.MergedDictionaries, localizedStrings, formattedStrings);

        // When enumerating the dictionary raises XamlParseException, entries already written stay,
        // the rest of that dictionary is skipped, and the error is logged instead of propagating.
        try {
          this.WriteResources(resourceDictionary, localizedStrings, formattedStrings);
        }
        catch (XamlParseException ex) {
          if (ex.InnerException != null)
            Trace.TraceError("Could not load the resource dictionary '{0}'. {1}", ex.BaseUri, ex.InnerException.Message);
          else
            Trace.TraceError("Could not load the resource dictionary '{0}'. {1}", ex.BaseUri, ex.Message);
        }
      }
    }

    /// <summary>
    /// Copies entries into the application resources by key, so a later dictionary replaces an
    /// earlier value. String values with string keys are transformed only when localizedStrings is
    /// set, and formatted only when formattedStrings is set too; keys ending in ":LocalizationNote"
    /// and all other values are copied unchanged.
    /// </summary>
    private void WriteResources(ResourceDictionary resourceDictionary, bool localizedStrings, bool formattedStrings) {
      foreach (DictionaryEntry item in resourceDictionary) {
        if (item.Value is string && item.Key is string && !item.Key.ToString().EndsWith(":LocalizationNote") && localizedStrings) {
          var value = this.TransformResourceString(RuntimeSettings.LocalizationMode, item.Key, item.Value as string);

          if (formattedStrings)
            value = this.FormatResourceString(value);

          this.Resources[item.Key] = value;
        }
        else {
          this.Resources[item.Key] = item.Value;
        }
      }
    }
    #endregion

    #region String Localization and Formatting
    /// <summary>
    /// Formats resource strings.
    /// </summary>
    /// <param name="text">The resource string.</param>
    /// <returns>The formatted resource string.</returns>
    protected virtual string FormatResourceString(string text) {
      // Replaces each "{Key}" with the current resource of that key; e.g. with "App.Title" set to
      // "Editor", "Welcome to {App.Title}" becomes "Welcome to Editor", and an unknown key stays
      // as "{Unknown}". Substituted text is not scanned again, so references inside it remain as
      // written.
      return ResourceReferencePattern.Replace(text, m => (this.Resources[m.Groups[1].Value] ?? m.Value).ToString());
    }

    /// <summary>
    /// Transforms resource strings according to the specified localization mode.
    /// </summary>
    /// <param name="transform">The localization mode.</param>
    protected void TransformResources(LocalizationMode transform) {
      // The target/original resources are saved when the resources are transformed the first time.
      // This allows the localization mode to be switched back to normal.
      if (this.originalResources == null) {
        this.originalResources = new Dictionary<object, string>();

        // Only string values with string keys are captured, and localization notes are left out,
        // so notes are never transformed.
        foreach (DictionaryEntry item in this.Resources)
          if (item.Value is string && item.Key is string && !item.Key.ToString().EndsWith(":LocalizationNote"))
            this.originalResources.Add(item.Key, item.Value as string);
      }

      // BeginInit and EndInit bracket the writes, as in LoadResources.
      this.Resources.BeginInit();

      // Each transform starts from the snapshot; e.g. applying Brackets twice still gives
      // "[Open]", not "[[Open]]". Keys added after the first call are not in the snapshot and keep
      // their current values.
      foreach (var item in this.originalResources)
        this.Resources[item.Key] = this.TransformResourceString(transform, item.Key, item.Value);

      this.Resources.EndInit();
    }

    /// <summary>
    /// Produces the displayed form of one string: Keys shows the key itself, Brackets turns "Open"
    /// into "[Open]", ShortString gives "**" for every string, LongStrings doubles the text to
    /// "Open Open", UnicodeTest gives one fixed non-ASCII sample for every key, and any other mode,
    /// including Normal, keeps the value.
    /// </summary>
    private string TransformResourceString(LocalizationMode localizationMode, object key, string value) {
      switch (localizationMode) {
        case LocalizationMode.Keys:
          return key.ToString();
        case LocalizationMode.Brackets:
          return "[{0}]".FormatInvariant(value);
        case LocalizationMode.ShortString:
          return "**";
        case LocalizationMode.LongStrings:
          return "{0} {0}".FormatInvariant(value);
        case LocalizationMode.UnicodeTest:
          return "Test 实验 試し פּראָבע գիտափորձ تجريب পরীক্ষা נסוי प्रयोग опыт การทดสอบ";
        default:
          return value;
      }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Initializes and instance of the App class.
    /// </summary>
    /// <exception cref="InvalidOperationException">An application instance was previously created. Only one instance is allowed per application domain.</exception>
    public App() {
      // A second App throws even after the first has shut down, because Current is never cleared.
      if (Current != null)
        throw new InvalidOperationException("Only one App instance is allowed in an application.");

      Current = this;

      // The placeholder keeps MainWindow non-null until SetMainView, which recognizes it by type,
      // replaces it.
      this.MainWindow = DefaultWindow.Instance;
      // With explicit shutdown, closing secondary windows never ends the application; OnStartup
      // ties shutdown to the main window's Closed event instead.
      this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
    }

    /// <summary>
    /// Startup runs features, published views, resources, dependency resolution, Initialize,
    /// InitializeDomainLogic, Starting, main view and finally Running. Each step relies on the ones
    /// before it, e.g. LoadPublishedViews and LoadResources enumerate the features just loaded, and
    /// SetMainView needs the published views. Startup, LoadFeatures, LoadResources and
    /// ResolveDependencies are timed without the slow-operation warning.
    /// </summary>
    private void OnStartup() {
      using (Measure("Startup", string.Empty, true)) {
        // Load features first to give them an opportunity to influence runtime settings and if necessary to preempt the application.
        using (Measure("LoadFeatures", this, true)) {
          // The two built-in features come before any feature found on disk.
          this.LoadDefaultFeatures();

          // Folder-loaded features follow the built-in ones; null results are skipped.
          foreach (var feature in LoadFeatures())
            if (feature != null)
              this.features.Add(feature);
        }

        using (Measure("LoadPublishedViews", this)) {
          // Views without a name are skipped, and a duplicate name keeps the first registration.
          foreach (var publishedView in this.LoadPublishedViews())
            if (publishedView != null && publishedView.ViewName != null)
              this.publishedViews.TryAdd(publishedView.ViewName, publishedView);
        }

        using (Measure("LoadResources", string.Empty, true)) {
          this.LoadResources();
        }

        using (Measure("ResolveDependencies", string.Empty, true)) {
          // The App is resolved before its features, and both before Initialize, so dependency
          // properties are already set when the hooks run.
          this.ResolveDependencies(this);
          this.Features.ForEach(this.ResolveDependencies);
        }

        using (Measure("Initialize", this)) {
          this.Initialize();
        }

        using (Measure("InitializeDomainLogic", this)) {
          // Send blocks the UI thread until every feature's domain initialization has finished on
          // the domain logic thread.
          DomainLogicThread.Send(this.InitializeDomainLogic);
        }

        var starting = new CancelEventArgs();

        using (Measure("Starting", this)) {
          this.Starting(starting);
        }

        // When any Starting handler cancels, the application shuts down before a main window is
        // created and Running is never called.
        if (starting.Cancel) {
          this.Shutdown();
          return;
        }

        this.SetMainView();

        if (this.MainWindow != null) {
          // Binds the window's full-screen attached property to App.FullScreenMode, so changes to
          // FullScreenMode reach the main window.
          this.MainWindow.SetBinding(UI.Extensions.FullScreenModeProperty, new Binding("FullScreenMode") { Source = this });
          // Closing the main window first asks the Stopping hooks, which can cancel it; only a
          // completed close triggers Shutdown.
          this.MainWindow.Closing += (s, e) => this.Stopping(e);
          this.MainWindow.Closed += (s, e) => this.Shutdown();
          this.MainWindow.Show();
        }

        // Running is queued on the dispatcher, so it executes once the run loop is processing
        // messages and the main window has been shown; the executable path is dropped from the
        // arguments.
        this.Dispatcher.InvokeAsync(() => {
          using (Measure("Running", this)) {
            this.Running(Environment.GetCommandLineArgs().Skip(1).ToArray());
          }
        });
      }
    }

    private void OnShutdown() {
      using (Measure("Dispose", this)) {
        this.Dispose();
      }
    }

    /// <summary>
    /// These two features are always present and come before any folder-loaded feature.
    /// </summary>
    private void LoadDefaultFeatures() {
      this.features.Add(new Fusion.Features.Panels.PanelsFeature());
      this.features.Add(new Fusion.Features.Testing.TestingFeature());
    }

    /// <summary>
    /// RuntimeSettings and DefaultSettings load first because ExpandPaths and the settings store
    /// read them. Everything after is wrapped so a failure is logged instead of leaving the App
    /// type unusable behind a TypeInitializationException.
    /// </summary>
    static App() {
      RuntimeSettings = LoadRuntimeSettings();
      DefaultSettings = LoadDefaultSettings();

      try {
        Trace.Listeners.Add(new BufferedTraceListener());

        // Create a DisplayName and Company from AssemblyProductAttribute and AssemblyCompanyAttribute
        // of the entry assembly. If the entry assembly is not available, e.g. when created from
        // a native COM server, the first executing or calling assembly is used instead.
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly() ?? Assembly.GetExecutingAssembly();

        Name = assembly.GetCustomAttributes<AssemblyProductAttribute>().Select(i => i.Product).FirstOrDefault();
        if (String.IsNullOrWhiteSpace(Name)) {
          // Name falls back to "Default", and the missing attribute is logged.
          Name = "Default";
          Trace.TraceError("AssemblyProductAttribute not set on the entry assembly. App.Name set to '{0}'.", Name);
        }

        Company = assembly.GetCustomAttributes<AssemblyCompanyAttribute>().Select(i => i.Company).FirstOrDefault();
        if (String.IsNullOrWhiteSpace(Company)) {
          Company = "Brimeto";
          Trace.TraceError("AssemblyCompanyAttribute not set on the entry assembly. App.Company set to '{0}'.", Company);
        }

        // The file version takes precedence over the assembly version; "Unknown" is used
        // when neither yields a value.
        Version = assembly.GetCustomAttributes<AssemblyFileVersionAttribute>().Select(i => i.Version).FirstOrDefault() ??
          assembly.GetName().Version?.ToString();
        if (String.IsNullOrWhiteSpace(Version)) {
          Version = "Unknown";
          Trace.TraceError("AssemblyVersionAttribute not set on the entry assembly. App.Version set to '{0}'.", Version);
        }

        // The identifier is suitable for e.g. locating applications own files and settings.
        Folder = AppDomain.CurrentDomain.BaseDirectory;
        // Executable is the location of the assembly chosen above; Start relaunches it after
        // Restart.
        Executable = assembly.Location;
        // Identifier hashes Company, Name and Version concatenated, so it changes with every
        // version and keeps each version's temp folder apart.
        Identifier = (Company + Name + Version).GetMD5Hash();

        TempFolder = Path.Combine(Path.GetTempPath(), Identifier);

        try {
          // A failure is logged and TempFolder keeps its value even though the folder may not
          // exist.
          Directory.CreateDirectory(TempFolder);
        }
        catch (Exception ex) {
          Trace.TraceError("Could not initialize the application temp folder: {0}", ex);
        }

        // Append (x86_64 vs. x86 specific) native library path to the PATH environment variable. Also
        // resolve native library assemblies from the folder.
        var nativeLibraryFolder = Path.Combine(Folder, Environment.Is64BitProcess ? "x64" : "x86");
        // Checked once here; a folder created later is not seen by the resolver or added to PATH.
        var nativeLibraryFolderExists = Directory.Exists(nativeLibraryFolder);

        AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
          var assemblyName = e.Name.Split(',').First();

          if (!assemblyName.EndsWith(".resources", StringComparison.Ordinal)) {
            // Try to locate an architecture specific native library
            assemblyName += ".dll";

            if (nativeLibraryFolderExists) {
              var path = Path.Combine(nativeLibraryFolder, assemblyName);

              if (File.Exists(path))
                return Assembly.LoadFile(path);
            }
          }

          return null;
        };

        // Appending the folder to PATH lets the operating system find native DLLs there when they
        // are loaded by name.
        if (nativeLibraryFolderExists) {
          try {
            Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH") + ";" + nativeLibraryFolder);
          }
          catch (Exception ex) {
            Trace.TraceError("Could not set the PATH environment variable: {0}", ex);
          }
        }

        // Track duplicated (and therefore incompatible) assembly versions
        {
          // Remembers the simple names of loaded assemblies; a second assembly with an already
          // seen name, e.g. another version shipped in a feature folder, fails TryAdd and logs a
          // warning. Dynamic assemblies are ignored.
          var assemblies = new ConcurrentDictionary<string, bool>();
          var loaded = new Action<Assembly>(loadedAssembly => {
            try {
              if (!loadedAssembly.IsDynamic) {
                var name = loadedAssembly.GetName().Name;

                if (!assemblies.TryAdd(name, true))
                  Trace.TraceWarning("WARNING! Possible duplicated assembly {0} in {1}", name, loadedAssembly.CodeBase);
              }
            }
            catch (Exception ex) {
              // GetName may fail for certain, e.g. remote, assemblies
              Trace.TraceWarning("Assembly load tracking failed. {0}", ex);
            }
          });

          // Assemblies already loaded are recorded before subscribing, and every later load is
          // checked by the AssemblyLoad handler.
          try {
            // Track currently loaded assemblies
            foreach (var currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
              loaded(currentAssembly);

            // Track newly loaded assemblies
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => loaded(e.LoadedAssembly);
          }
          catch(Exception ex) {
            Trace.TraceWarning("Assembly load tracking failed. {0}", ex);
          }
        }

        // Remove gestures for all standard commands except copy, cut, delete, paste, select all, undo and redo
        {
          // Standard routed commands from these four classes lose their built-in key gestures,
          // except the editing commands in allowed, so keys such as F1 no longer trigger those
          // commands and stay available to view, feature and shortcut handlers.
          var types = new[] { typeof(ApplicationCommands), typeof(ComponentCommands), typeof(MediaCommands), typeof(NavigationCommands) };
          var allowed = new[] {
            ApplicationCommands.SelectAll, ApplicationCommands.Copy, ApplicationCommands.Cut,
            ApplicationCommands.Paste, ApplicationCommands.Undo, ApplicationCommands.Redo,
            ApplicationCommands.Delete
          };

          // Commands are found through the public static properties of each class; properties that
          // are not RoutedCommand instances are skipped. The change affects the whole process.
          types
            .SelectMany(type => type.GetProperties(BindingFlags.Static | BindingFlags.Public), (type, property) => new { type, property })
            .Select(a => new { a.property, command = a.property.GetValue(null) as RoutedCommand })
            .Where(a => a.command != null && !allowed.Contains(a.command))
            .Select(a => a.command)
            .ForEach(i => i.InputGestures.Clear());
        }

        //
        // Modify Web browser control feature controls
        //
        if (RuntimeSettings.WebBrowserFeatureLevel != 0)
          Registry.SetValue(
            @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
            Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName),
            RuntimeSettings.WebBrowserFeatureLevel);

        // Paths are expanded from the attribute values first, then command-line overrides are
        // applied, so the stores opened during type initialization already follow the command
        // line.
        ExpandPaths();
        ApplyOverridableSettings(null);
      }
      catch (Exception ex) {
        Trace.TraceError("ERROR! App base class initialization failed. {0}", ex);
      }
    }
    #endregion

    #region Settings
    /// <summary>
    /// Explicit overrides are applied before the command line, so a command-line value wins.
    /// InstanceIdentifier is per user, application and version in single-instance mode, so every
    /// process of that user meets at the same mutex and server name; otherwise the process id is
    /// added so each process gets its own.
    /// </summary>
    private static void ApplyOverridableSettings(SettingsOverrides settingsOverrides) {
      OverrideRuntimeSettings(settingsOverrides);
      OverrideRuntimeSettingsFromCommandLine();

      try {
        // With no data folder, CreateDirectory throws ArgumentNullException, which is logged here
        // like any other failure.
        Directory.CreateDirectory(DataFolder);
      }
      catch (Exception ex) {
        Trace.TraceError("Could not initialize the application data folder: {0}", ex);
      }

      if (RuntimeSettings.EnableSingleInstanceMode)
        InstanceIdentifier = (Environment.UserName + Company + Name + Version).GetMD5Hash();
      else
        InstanceIdentifier = (Environment.UserName + Company + Name + Version + Process.GetCurrentProcess().Id).GetMD5Hash();
    }

    /// <summary>
    /// Replaces "&lt;App.*&gt;" symbols, then "{0}" and "{1}" with Company and Name, then
    /// environment variables. With Company "MyCompany" and Name "MyApp",
    /// "%localappdata%\&lt;App.Company&gt;\&lt;App.Name&gt;" becomes
    /// "%localappdata%\MyCompany\MyApp" and then the user's local application data path. Symbols
    /// not yet known, such as a null DataFolder or InstanceIdentifier, become empty; null text
    /// gives an empty string.
    /// </summary>
    private static string ExpandSymbols(string text) {
      return Environment.ExpandEnvironmentVariables(
        new StringBuilder(text ?? String.Empty)
        .Replace("<App.Name>", Name)
        .Replace("<App.Company>", Company)
        .Replace("<App.Version>", Version)
        .Replace("<App.Identifier>", Identifier)
        .Replace("<App.InstanceIdentifier>", InstanceIdentifier)
        .Replace("<App.Folder>", Folder)
        .Replace("<App.DataFolder>", DataFolder ?? String.Empty)
        .Replace("<App.TempFolder>", TempFolder)
        .Replace("<App.FeatureFolder>", FeatureFolder ?? String.Empty)
        .Replace("<App.Executable>", Executable)
        .Replace("<App.RegistryPath>", RegistryPath ?? String.Empty)
        .Replace("<App.Settings.Culture>", RuntimeSettings.Culture ?? String.Empty)
        .Replace("<App.Settings.Theme>", RuntimeSettings.Theme ?? String.Empty)
        .ToString()
        .FormatInvariant(Company, Name));
    }

    /// <summary>
    /// Re-expands every path from RuntimeSettings, in the order data folder, feature folder,
    /// registry path, then the three stores. Each setter calls ExpandPaths again when its value
    /// changes, so one change cascades until nothing changes; e.g. a new RegistryPath re-expands
    /// "&lt;App.RegistryPath&gt;\Settings\" and reopens the settings store.
    /// </summary>
    private static void ExpandPaths() {
      SetDataFolder(RuntimeSettings.DataFolder);
      SetFeatureFolder(RuntimeSettings.FeatureFolder);
      SetRegistryPath(RuntimeSettings.RegistryPath);
      SetSettingsPath(RuntimeSettings.SettingsPath);
      SetRecoveryPath(RuntimeSettings.RecoveryPath);
      SetSessionPath(RuntimeSettings.SessionPath);
    }

    /// <summary>
    /// Null keeps the current value; the recursion runs only when the expanded path differs, which
    /// keeps the cascade finite.
    /// </summary>
    private static void SetDataFolder(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (DataFolder != path) {
          DataFolder = path;
          ExpandPaths();
        }
      }
    }

    private static void SetFeatureFolder(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (FeatureFolder != path) {
          FeatureFolder = path;
          ExpandPaths();
        }
      }
    }

    private static void SetRegistryPath(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (RegistryPath != path) {
          RegistryPath = path;
          ExpandPaths();
        }
      }
    }

    /// <summary>
    /// A changed path disposes the old store, opens one with the attribute defaults, and replays
    /// every stored key through OverrideRuntimeSettings, so values saved in the registry take
    /// precedence over the assembly attributes. A stored path key can move a store again through
    /// the same recursion.
    /// </summary>
    private static void SetSettingsPath(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (SettingsPath != path) {
          if (Settings is IDisposable)
            (Settings as IDisposable).Dispose();

          SettingsPath = path;
          Settings = new SettingsStore(path, DefaultSettings);

          foreach (var key in Settings.Keys)
            OverrideRuntimeSettings(key, Settings[key]);
        }
      }
    }

    /// <summary>
    /// The store is told to recover when the process was started with the restart argument, i.e.
    /// relaunched by Restart or by the operating system restart service.
    /// </summary>
    private static void SetRecoveryPath(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (RecoveryPath != path) {
          if (Recovery is IDisposable)
            (Recovery as IDisposable).Dispose();

          RecoveryPath = path;
          Recovery = new RecoveryStore(path, Environment.GetCommandLineArgs().Skip(1).Contains(RestartArgument));
        }
      }
    }

    /// <summary>
    /// Each change disposes the previous session store and opens a new one on the expanded path.
    /// </summary>
    private static void SetSessionPath(string path) {
      if (path != null) {
        path = ExpandSymbols(path);

        if (SessionPath != path) {
          if (Session is IDisposable)
            (Session as IDisposable).Dispose();

          SessionPath = path;
          Session = new SessionStore(path);
        }
      }
    }

    /// <summary>
    /// Null means nothing to override. Each path is written into RuntimeSettings and then expanded
    /// by its setter; Culture and Theme call ExpandPaths because paths may contain
    /// &lt;App.Settings.Culture&gt; or &lt;App.Settings.Theme&gt;.
    /// </summary>
    private static void OverrideRuntimeSettings(SettingsOverrides settingsOverrides) {
      if (settingsOverrides == null)
        return;

      if (settingsOverrides.RegistryPath != null)
        SetRegistryPath(RuntimeSettings.RegistryPath = settingsOverrides.RegistryPath);

      if (settingsOverrides.SettingsPath != null)
        SetSettingsPath(RuntimeSettings.SettingsPath = settingsOverrides.SettingsPath);

      if (settingsOverrides.RecoveryPath != null)
        SetRecoveryPath(RuntimeSettings.RecoveryPath = settingsOverrides.RecoveryPath);

      if (settingsOverrides.SessionPath != null)
        SetSessionPath(RuntimeSettings.SessionPath = settingsOverrides.SessionPath);

      if (settingsOverrides.Culture != null) {
        RuntimeSettings.Culture = settingsOverrides.Culture;
        ExpandPaths();
      }

      if (settingsOverrides.DataFolder != null)
        SetDataFolder(RuntimeSettings.DataFolder = settingsOverrides.DataFolder);

      if (settingsOverrides.InitialFolder != null)
        RuntimeSettings.InitialFolder = settingsOverrides.InitialFolder;

      if (settingsOverrides.FeatureFolder != null)
        SetFeatureFolder(RuntimeSettings.FeatureFolder = settingsOverrides.FeatureFolder);

      if (settingsOverrides.LocalizationMode.HasValue)
        RuntimeSettings.LocalizationMode = settingsOverrides.LocalizationMode.Value;

      if (settingsOverrides.Theme != null) {
        RuntimeSettings.Theme = settingsOverrides.Theme;
        ExpandPaths();
      }

      if (settingsOverrides.EnableExceptionHandling.HasValue)
        RuntimeSettings.EnableExceptionHandling = settingsOverrides.EnableExceptionHandling.Value;

      if (settingsOverrides.EnableMessageLogging.HasValue)
        RuntimeSettings.EnableMessageLogging = settingsOverrides.EnableMessageLogging.Value;

      if (settingsOverrides.EnableRecoveryAndRestart.HasValue)
        RuntimeSettings.EnableRecoveryAndRestart = settingsOverrides.EnableRecoveryAndRestart.Value;

      if (settingsOverrides.EnableSingleInstanceMode.HasValue)
        RuntimeSettings.EnableSingleInstanceMode = settingsOverrides.EnableSingleInstanceMode.Value;

      if (settingsOverrides.EnableWindowGhosting.HasValue)
        RuntimeSettings.EnableWindowGhosting = settingsOverrides.EnableWindowGhosting.Value;

      if (settingsOverrides.EnableFeatureLoadingFromSubfolders.HasValue)
        RuntimeSettings.EnableFeatureLoadingFromSubfolders = settingsOverrides.EnableFeatureLoadingFromSubfolders.Value;
    }

    /// <summary>
    /// Applies one textual setting by name; unknown keys are ignored. Boolean keys go through
    /// ParseAsBoolean, LocalizationMode through ParseAsEnum with Normal as the fallback argument,
    /// and path keys run the same setters as ExpandPaths, including their cascade.
    /// </summary>
    private static void OverrideRuntimeSettings(string key, string value) {
      switch (key) {
        case "Culture":
          RuntimeSettings.Culture = value;
          ExpandPaths();
          break;
        case "EnableExceptionHandling":
          RuntimeSettings.EnableExceptionHandling = Extensions.ParseAsBoolean(value, false);
          break;
        case "EnableMessageLogging":
          RuntimeSettings.EnableMessageLogging = Extensions.ParseAsBoolean(value, false);
          break;
        case "EnableRecoveryAndRestart":
          RuntimeSettings.EnableRecoveryAndRestart = Extensions.ParseAsBoolean(value, false);
          break;
        case "EnableSingleInstanceMode":
          RuntimeSettings.EnableSingleInstanceMode = Extensions.ParseAsBoolean(value, false);
          break;
        case "EnableWindowGhosting":
          RuntimeSettings.EnableWindowGhosting = Extensions.ParseAsBoolean(value, false);
          break;
        case "EnableFeatureLoadingFromSubfolders":
          RuntimeSettings.EnableFeatureLoadingFromSubfolders = Extensions.ParseAsBoolean(value, false);
          break;
        case "DataFolder":
          SetDataFolder(RuntimeSettings.DataFolder = value);
          break;
        case "FeatureFolder":
          SetFeatureFolder(RuntimeSettings.FeatureFolder = value);
          break;
        case "InitialFolder":
          RuntimeSettings.InitialFolder = value;
          break;
        case "LocalizationMode":
          RuntimeSettings.LocalizationMode = Extensions.ParseAsEnum(value, LocalizationMode.Normal, true);
          break;
        case "Theme":
          RuntimeSettings.Theme = value;
          ExpandPaths();
          break;
        case "RegistryPath":
          SetRegistryPath(RuntimeSettings.RegistryPath = value);
          break;
        case "SettingsPath":
          SetSettingsPath(RuntimeSettings.SettingsPath = value);
          break;
        case "RecoveryPath":
          SetRecoveryPath(RuntimeSettings.RecoveryPath = value);
          break;
        case "SessionPath":
          SetSessionPath(RuntimeSettings.SessionPath = value);
          break;
      }
    }

    /// <summary>
    /// Accepts arguments of the form "/app:Key=Value"; e.g. "/app:Theme=Cloud" gives key "Theme"
    /// and value "Cloud". Keys allow letters, digits and dots, the value may be empty, and
    /// "/app:restart" has no '=' so it is not an override. Each match updates RuntimeSettings and
    /// is also set as an override in the settings store, which hides the registry value without
    /// writing it.
    /// </summary>
    private static void OverrideRuntimeSettingsFromCommandLine() {
      var overridePattern = new Regex(@"^/app:(?<key>[a-zA-Z0-9\.]+)=(?<value>.*)$");
      var overrides = Environment.GetCommandLineArgs()
        .Skip(1)
        .Select(argument => new { argument, match = overridePattern.Match(argument) })
        .Where(a => a.match.Success)
        .Select(a => new { Key = a.match.Groups["key"].Value, Value = a.match.Groups["value"].Value })
        .ToArray();
      var settingsStore = Settings as SettingsStore;

      foreach (var item in overrides) {
        OverrideRuntimeSettings(item.Key, item.Value);

        if (settingsStore != null)
          settingsStore.Override(item.Key, item.Value);
      }
    }
    #endregion

    #region Running
    /// <summary>
    /// Starts the application.
    /// </summary>
    /// <param name="application">The application.</param>
    public static void Start(App application) {
      if (application == null)
        throw new ArgumentNullException("application");

      Start(application, null);
    }

    /// <summary>
    /// Starts the application with the specified settings overrides.
    /// </summary>
    /// <param name="application">The application.</param>
    /// <param name="settingsOverrides">The settings overrides, or <c>null</c>.</param>
    public static void Start(App application, SettingsOverrides settingsOverrides) {
      if (application == null)
        throw new ArgumentNullException("application");

      // server is assigned by StartInstance and never cleared, so after one run, even a finished one, a
      // second call throws.
      if (server != null)
        throw new InvalidOperationException("Application can be started only once.");

      // Overrides passed here are applied on top of those from type initialization, and the
      // command line is applied again afterwards so it still wins.
      ApplyOverridableSettings(settingsOverrides);

      try {
        // The working directory moves to the expanded initial folder, created if needed; by
        // default that is the data folder. A failure is logged and startup continues in the old
        // directory.
        if (!String.IsNullOrWhiteSpace(RuntimeSettings.InitialFolder)) {
          var initialFolder = ExpandSymbols(RuntimeSettings.InitialFolder);

          Directory.CreateDirectory(initialFolder);
          Environment.CurrentDirectory = initialFolder;
        }
      }
      catch (Exception ex) {
        Trace.TraceError("Could not initialize the application working folder: {0}", ex);
      }

      // With exception handling enabled, dispatcher exceptions are logged and marked handled so
      // the UI keeps running, unobserved task exceptions are logged and marked observed, and
      // AppDomain exceptions are only logged since that event cannot prevent termination.
      if (RuntimeSettings.EnableExceptionHandling) {
        application.DispatcherUnhandledException += (s, e) => {
          Trace.TraceError("Unhandled exception. {0}", e.Exception);
          e.Handled = true;
        };

        AppDomain.CurrentDomain.UnhandledException += (s, e) => {
          Trace.TraceError("Unhandled exception. {0}", e.ExceptionObject);
        };

        TaskScheduler.UnobservedTaskException += (s, e) => {
          Trace.TraceError("Unhandled exception. {0}", e.Exception);
          e.SetObserved();
        };
      }

      // Ghosting is switched off for the whole process before the run loop starts.
      if (!RuntimeSettings.EnableWindowGhosting)
        Win32.DisableProcessWindowsGhosting();

      // The startup log lists identity, folders, store paths, every stored setting, recovery and
      // session value, and the effective runtime settings.
      var startupInformation = new StringBuilder()
        .AppendLine("Application configuration:")
        .AppendFormat("App.Name = '{0}'", Name).AppendLine()
        .AppendFormat("App.Company = '{0}'", Company).AppendLine()
        .AppendFormat("App.Version = '{0}'", Version).AppendLine()
        .AppendFormat("App.Identifier = '{0}'", Identifier).AppendLine()
        .AppendFormat("App.InstanceIdentifier = '{0}'", InstanceIdentifier).AppendLine()
        .AppendFormat("App.Folder = '{0}'", Folder).AppendLine()
        .AppendFormat("App.DataFolder = '{0}'", DataFolder).AppendLine()
        .AppendFormat("App.TempFolder = '{0}'", TempFolder).AppendLine()
        .AppendFormat("App.FeatureFolder = '{0}'", FeatureFolder).AppendLine()
        .AppendFormat("App.Executable = '{0}'", Executable).AppendLine()
        .AppendFormat("App.RegistryPath = '{0}'", RegistryPath).AppendLine()
        .AppendFormat("App.SettingsPath = '{0}'", SettingsPath).AppendLine()
        .AppendFormat("App.RecoveryPath = '{0}'", RecoveryPath).AppendLine()
        .AppendFormat("App.SessionPath = '{0}'", SessionPath).AppendLine();

      Settings.Keys.OrderBy(i => i).ForEach(key => {
        startupInformation.AppendFormat("App.Settings[{0}] = '{1}'", key, Settings[key]).AppendLine();
      });

      Recovery.Keys.OrderBy(i => i).ForEach(key => {
        startupInformation.AppendFormat("App.Recovery[{0}] = '{1}'", key, Recovery[key]).AppendLine();
      });

      Session.Keys.OrderBy(i => i).ForEach(key => {
        startupInformation.AppendFormat("App.Session[{0}] = '{1}'", key, Session[key]).AppendLine();
      });

      startupInformation
        .AppendLine()
        .AppendFormat("Culture = '{0}'", RuntimeSettings.Culture).AppendLine()
        .AppendFormat("EnableExceptionHandling = {0}", RuntimeSettings.EnableExceptionHandling).AppendLine()
        .AppendFormat("EnableMessageLogging = {0}", RuntimeSettings.EnableMessageLogging).AppendLine()
        .AppendFormat("EnableRecoveryAndRestart = {0}", RuntimeSettings.EnableRecoveryAndRestart).AppendLine()
        .AppendFormat("EnableSingleInstanceMode = {0}", RuntimeSettings.EnableSingleInstanceMode).AppendLine()
        .AppendFormat("EnableWindowGhosting = {0}", RuntimeSettings.EnableWindowGhosting).AppendLine()
        .AppendFormat("EnableFeatureLoadingFromSubfolders = {0}", RuntimeSettings.EnableFeatureLoadingFromSubfolders).AppendLine()
        .AppendFormat("DataFolder = '{0}'", RuntimeSettings.DataFolder).AppendLine()
        .AppendFormat("InitialFolder = '{0}'", RuntimeSettings.InitialFolder).AppendLine()
        .AppendFormat("FeatureFolder = '{0}'", RuntimeSettings.FeatureFolder).AppendLine()
        .AppendFormat("LocalizationMode = {0}", RuntimeSettings.LocalizationMode).AppendLine()
        .AppendFormat("Theme = '{0}'", RuntimeSettings.Theme).AppendLine()
        .AppendFormat("RegistryPath = '{0}'", RuntimeSettings.RegistryPath).AppendLine()
        .AppendFormat("SettingsPath = '{0}'", RuntimeSettings.SettingsPath).AppendLine()
        .AppendFormat("RecoveryPath = '{0}'", RuntimeSettings.RecoveryPath).AppendLine()
        .AppendFormat("SessionPath = '{0}'", RuntimeSettings.SessionPath);

      Trace.TraceInformation(startupInformation.ToString());

      // Blocks for the whole run: StartInstance returns only after the run loop has ended and the domain
      // logic thread, recovery registration and server have been disposed.
      StartInstance(application);

      var metrics = new StringBuilder().AppendLine("Performance metrics:");

      // Metrics are logged slowest average first.
      foreach (var metric in application.performanceMetrics.OrderByDescending(i => i.Value.Average))
        metrics.AppendLine("  {0,-80} {1}".FormatInvariant(metric.Key, metric.Value));

      Trace.TraceInformation(metrics.ToString());

      // The new process starts only after this one has released its mutex and server, so in
      // single-instance mode it does not hand its arguments back to the instance that is exiting.
      if (restartRequested)
        Process.Start(Executable, RestartArgument);
    }

    /// <summary>
    /// Terminates and restarts the application.
    /// </summary>
    public void Restart() {
      // The flag is set before Shutdown; the relaunch itself happens at the end of Start.
      restartRequested = true;
      this.Shutdown();
    }

    /// <summary>
    /// Runs the application.
    /// </summary>
    /// <returns>The application exit code.</returns>
    [Obsolete("Use App.Start(new YourApplication()) instead.", true)]
    public new int Run() {
      // The error-level Obsolete attribute makes direct calls fail to compile, so applications go
      // through Start, which sets up settings, the instance guard and the domain logic thread
      // first.
      return base.Run();
    }

    /// <summary>
    /// In single-instance mode the mutex named InstanceIdentifier decides the role: its creator
    /// publishes a SingleInstanceActivator and runs the app, while any later process connects,
    /// passes its command-line arguments and exits without running. The mutex stays held until the
    /// first instance's run ends.
    /// </summary>
    private static void StartInstance(App application) {
      if (RuntimeSettings.EnableSingleInstanceMode) {
        bool createdNew;

        using (new Mutex(true, InstanceIdentifier, out createdNew)) {
          if (createdNew) {
            // The server uses the mutex name, which is how a later process's client finds the
            // running instance.
            using (server = new RemoteObject.Server(InstanceIdentifier, 10)) {
              server.Publish(new SingleInstanceActivator());
              StartWithRecoveryAndRestart(application);
              return;
            }
          }

          using (var client = new RemoteObject.Client(InstanceIdentifier)) {
            var activator = client.Connect<SingleInstanceActivator>();

            // When the connection yields no activator, the later process still exits without
            // starting.
            if (activator != null)
              activator.Activate(Environment.GetCommandLineArgs().Skip(1).ToArray());

            return;
          }
        }
      }

      // Without single-instance mode a server is still created under the per-process identifier,
      // so StartExternalService has a server to publish on.
      using (server = new RemoteObject.Server(InstanceIdentifier, 10)) {
        StartWithRecoveryAndRestart(application);
      }
    }

    /// <summary>
    /// Recovery and restart stay registered for the whole run and are unregistered when it ends
    /// normally; the crash callback is the virtual Crashed method.
    /// </summary>
    private static void StartWithRecoveryAndRestart(App application) {
      if (RuntimeSettings.EnableRecoveryAndRestart) {
        // One minute becomes the ping interval of the recovery registration.
        using (new RecoveryAndRestart(application.Crashed, RestartArgument, TimeSpan.FromMinutes(1))) {
          StartWithDomainLogicThread(application);
        }
      }
      else {
        StartWithDomainLogicThread(application);
      }
    }

    /// <summary>
    /// The domain logic thread is created before the run loop and disposed after it, so work posted
    /// during the run always has a thread to run on.
    /// </summary>
    private static void StartWithDomainLogicThread(App application) {
      using (new DomainLogicThread()) {
        ((Application)application).Run();
      }
    }
    #endregion

    #region App Static Properties
    /// <summary>
    /// Gets the name of the application. The Name is a stable and readable identifier and must be unique across applications of the company. The Name is typically assigned to an assembly packaged together with the application using the AssemblyProductAttribute attribute.
    /// </summary>
    /// <remarks>
    /// The RegistryPath property includes the Name by default.
    /// </remarks>
    public static string Name {
      get;
      private set;
    }

    /// <summary>
    /// Gets the name of the company. The Company is a stable and readable identifier and must be unique across the developers of the application. The Name is typically assigned to an assembly packaged together with the application using the AssemblyCompanyAttribute attribute.
    /// </summary>
    /// <remarks>
    /// The RegistryPath property includes the Company by default.
    /// </remarks>
    public static string Company {
      get;
      private set;
    }

    /// <summary>
    /// Gets the application version. The Version must be a valid version string in the x.x.x[.x] format. The Version is typically assigned to an assembly packaged together with the application using the AssemblyVersionAttribute attribute or AssemblyFileVersionAttribute attribute.
    /// </summary>
    /// <remarks>
    /// App.Identifier consists of the Company and Name properties of the application AND the Version.
    /// This allows multiple versions of an application to co-exist.
    /// </remarks>
    public static string Version {
      get;
      private set;
    }

    /// <summary>
    /// Gets a unique application identifier for locating applications own files, etc.
    /// </summary>
    public static string Identifier {
      get;
      private set;
    }

    /// <summary>
    /// Gets a unique application instance identifier for locating app instance own files, etc.
    /// </summary>
    public static string InstanceIdentifier {
      // Set by ApplyOverridableSettings and null before that, so the first ExpandPaths replaces
      // <App.InstanceIdentifier> with an empty string.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application folder.
    /// </summary>
    public static string Folder {
      get;
      private set;
    }

    /// <summary>
    /// Gets the path to features folder or <c>null</c>, if the default feature loading was not enabled.
    /// </summary>
    /// <value>
    /// The path to features folder or <c>null</c>.
    /// </value>
    /// <remarks>
    /// The property can contain a relative path or an absolute path, and it also can have symbols ("&lt;App.Company&gt;", etc.). The default value is "Features". A relative value is relative to the application folder.
    /// </remarks>
    public static string FeatureFolder {
      // Null while no feature folder setting exists, in which case LoadFeatures loads nothing from
      // disk.
      get;
      private set;
    }

    /// <summary>
    /// Gets the path to the executable file.
    /// </summary>
    public static string Executable {
      get;
      private set;
    }

    /// <summary>
    /// Gets the Windows Registry path for storing user and application specific data. The path must contain
    /// only relative path to the CURRENT_USER hive, not including the hive name.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The property can contain symbols ("&lt;App.Company&gt;", etc.). The default value is "SOFTWARE\&lt;App.Company&gt;\&lt;App.Name&gt;" i.e. includes the
    /// Company and Name properties. This value is appended to "HKEY_CURRENT_USER\".
    /// </para>
    /// <para>
    /// A null value indicates the the Windows Registry is not available.
    /// </para>
    /// </remarks>
    public static string RegistryPath {
      get;
      private set;
    }

    /// <summary>
    /// Gets the Windows Registry path for storing user and application specific settings. The path
    /// must be relative to the CURRENT_USER hive, not including the hive name.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default value is "&lt;RegistryPath&gt;\Settings\"
    /// </para>
    /// <para>
    /// A null value indicates that Windows Registry is not available the default settings are used.
    /// </para>
    /// </remarks>
    public static string SettingsPath {
      get;
      private set;
    }

    /// <summary>
    /// Gets the Windows Registry path for storing user and application specific recovery information. The path
    /// must be relative to the CURRENT_USER hive, not including the hive name.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default value is "&lt;RegistryPath&gt;\Recovery\"
    /// </para>
    /// <para>
    /// A null value indicates that Windows Registry is not available and recovery information is not used.
    /// </para>
    /// </remarks>
    public static string RecoveryPath {
      get;
      private set;
    }

    /// <summary>
    /// Gets the Windows Registry path for storing user and application specific session information. The path
    /// must be relative to the CURRENT_USER hive, not including the hive name.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default value is "&lt;RegistryPath&gt;\Session\"
    /// </para>
    /// <para>
    /// A null value indicates that Windows Registry is not available and session information is not used.
    /// </para>
    /// </remarks>
    public static string SessionPath {
      get;
      private set;
    }

    /// <summary>
    /// Gets the application recovery information.
    /// </summary>
    public static IRecovery Recovery {
      // Replaced by SetRecoveryPath whenever the expanded recovery path changes.
      get;
      private set;
    }

    /// <summary>
    /// Gets the application session information.
    /// </summary>
    public static ISession Session {
      get;
      private set;
    }

    /// <summary>
    /// Invokes an action asynchronously on the application’s main thread.
    /// </summary>
    /// <param name="action">The action to invoke.</param>
    public static void InvokeAsync(Action action) {
      if (action == null)
        throw new ArgumentNullException("action");

      // Without a current App the action is dropped; otherwise it is queued at normal priority and
      // this call does not wait for it.
      Current?.Dispatcher.InvokeAsync(action);
    }
    #endregion

    #region App Other Properties
    #region PropertyChanged
    /// <summary>
    /// Raised when application properties change.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises a <see cref="PropertyChanged" /> event for the given property.
    /// </summary>
    /// <param name="propertyName">The changed property name.</param>
    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "This method explicitly raises the PropertyChanged event.")]
    public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
      if (PropertyChanged != null)
        PropertyChanged.Raise(this, propertyName);
    }
    #endregion
    #endregion

    #region Win32
    /// <summary>
    /// P/Invoke for the user32 function that turns off window ghosting for the process; Start calls
    /// it when ghosting is disabled.
    /// </summary>
    private static class Win32 {
      [DllImport("user32.dll", EntryPoint = "DisableProcessWindowsGhosting")]
      public static extern void DisableProcessWindowsGhosting();
    }
    #endregion
  }
}
