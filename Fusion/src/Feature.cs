/*
 * Base class of every pluggable part, which also serves as its own host facade: the IHost, IHostUI
 * and IHostDiagnostics members are implemented explicitly and forward each call to App.Current,
 * passing the feature itself so the App knows the caller. The lifecycle methods are empty virtual
 * hooks that App calls through ForEachFeature in the order Initialize, InitializeDomainLogic,
 * Starting, Running, Stopping and Dispose, plus OnKeyDown and OnKeyUp for keys nothing else
 * handled.
 */
namespace Fusion {
  using System;

  public abstract partial class App {
    /// <summary>
    /// Represents an App feature.
    /// </summary>
    public abstract class Feature : IHostUI, IDisposable, IHost, IHostDiagnostics {
      /// <summary>
      /// Host assigned from outside; while it is null the feature serves as its own host.
      /// </summary>
      private IHost host;

      /// <summary>
      /// Initializes the feature.
      /// </summary>
      /// <remarks>
      /// The property can be used to initialize the UI and domain logic to a proper initial state before the application enters
      /// its main loop.
      /// </remarks>
      public virtual void Initialize() {
      }

      /// <summary>
      /// Initializes domain logic.
      /// </summary>
      /// <remarks>
      /// <para>
      /// This method is called after <see cref="Feature.Initialize" /> and within the domain logic thread to the a proper initial
      /// state before the application enters its main loop.
      /// </para>
      /// <para>
      /// The InitializeDomainLogic method provides an opportunity for implementations relying
      /// on managed and native COM libraries to initialize the libraries from the same thread.
      /// </para>
      /// </remarks>
      public virtual void InitializeDomainLogic() {
      }

      /// <summary>
      /// Performs work that must be done right before the application starts running.
      /// </summary>
      /// <param name="starting">Set <c>starting.Cancel</c> to true to sabotage application startup.</param>
      /// <remarks>
      /// The property can be used to perform work that must be done prior to the application entering its main loop.
      /// </remarks>
      public virtual void Starting(System.ComponentModel.CancelEventArgs starting) {
      }

      /// <summary>
      /// Performs work that must be done after the application has started running.
      /// </summary>
      /// <param name="arguments">The application arguments.</param>
      /// <remarks>
      /// The property can be used to perform work that must be done after the application has started running.
      /// </remarks>
      public virtual void Running(string[] arguments) {
      }

      /// <summary>
      /// Called when a key is pressed and not handled.
      /// </summary>
      /// <param name="e">The event data.</param>
      public virtual void OnKeyDown(System.Windows.Input.KeyEventArgs e) {
      }

      /// <summary>
      /// Called when a key is released and not handled.
      /// </summary>
      /// <param name="e">The event data.</param>
      public virtual void OnKeyUp(System.Windows.Input.KeyEventArgs e) {
      }

      /// <summary>
      /// Performs work that must be done right before the application exits.
      /// </summary>
      /// <param name="stopping">Set <c>stopping.Cancel</c> to true to sabotage application termination.</param>
      /// <remarks>
      /// The property can be used to perform work that must be done before the application exits, for example to prompt the
      /// user to save his or her work.
      /// </remarks>
      public virtual void Stopping(System.ComponentModel.CancelEventArgs stopping) {
      }

      /// <summary>
      /// Performs work that must be done before the application exits.
      /// </summary>
      /// <remarks>
      /// The property can be used to perform work that must be done before the application exits, for example to release
      /// resources acquired by the hosted application.
      /// </remarks>
      public virtual void Dispose() {
      }

      #region IHost Members
      /// <summary>
      /// Initializes a new Feature instance.
      /// </summary>
      protected Feature() {
      }

      /// <summary>
      /// Gets an interface to the host capabilities.
      /// </summary>
      /// <value>
      /// The interface to the host capabilities.
      /// </value>
      /// <remarks>
      /// All inter-object dependencies should be accessed from this property. The intent is to limit
      /// dependency management logic into a single property that can be easily modified if needed.
      /// </remarks>
      public virtual IHost Host {
        get {
          // Without an assigned host the feature returns itself while an App exists, so calls
          // through Host land in the explicit interface members below; with no App it returns
          // null.
          return this.host ?? (App.Current != null ? this : null);
        }
        set {
          this.host = value;
        }
      }

      /// <summary>
      /// The UI and diagnostics facets are this same object seen through another interface.
      /// </summary>
      IHostUI IHost.UI {
        get {
          return this;
        }
      }

      IHostDiagnostics IHost.Diagnostics {
        get {
          return this;
        }
      }

      IHostUser IHost.User {
        get {
          // Every forwarding member dereferences App.Current, so using them before an App exists
          // throws NullReferenceException.
          return App.Current.GetUser(this);
        }
      }

      ISettings IHost.Settings {
        get {
          return App.Current.GetSettings(this);
        }
      }

      IRecovery IHost.Recovery {
        get {
          return App.Current.GetRecovery(this);
        }
      }

      ISession IHost.Session {
        get {
          return App.Current.GetSession(this);
        }
      }

      string IHost.DataFolder {
        get {
          return App.Current.GetDataFolder(this);
        }
      }

      string IHost.TempFolder {
        get {
          return App.Current.GetTempFolder(this);
        }
      }

      System.Threading.Tasks.Task IHost.InvokeDomainLogic(Action action) {
        // Passing this lets the App's protected overloads see which feature made the call.
        return App.Current.InvokeDomainLogic(this, action);
      }

      System.Threading.Tasks.Task<T> IHost.InvokeDomainLogic<T>(Func<T> action) {
        return App.Current.InvokeDomainLogic(this, action);
      }

      System.Threading.Tasks.Task IHost.Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod) {
        // The four Invoke forms map one to one onto the App overloads, which either wait for all
        // matching targets or take only the first result.
        return App.Current.Invoke(this, invokeMethod);
      }

      System.Threading.Tasks.Task IHost.Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, System.Threading.Tasks.Task> invokeMethod) {
        return App.Current.Invoke(this, invokeMethod);
      }

      System.Threading.Tasks.Task<TResult> IHost.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod) {
        return App.Current.Invoke(this, invokeMethod);
      }

      System.Threading.Tasks.Task<TResult> IHost.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, System.Threading.Tasks.Task<TResult>> invokeMethod) {
        return App.Current.Invoke(this, invokeMethod);
      }

      void IHost.StartExternalService(RemoteObject service) {
        App.Current.StartExternalService(this, service);
      }

      void IHost.StartExternalProgram(string path, params string[] extraCommandLineArguments) {
        App.Current.StartExternalProgram(this, path, extraCommandLineArguments);
      }

      void IHost.Shutdown() {
        // Shutdown and Restart go through the App's feature overloads, which ask every Stopping
        // hook first and may be cancelled.
        App.Current.Shutdown(this);
      }

      void IHost.Restart() {
        App.Current.Restart(this);
      }

      void IHostDiagnostics.Error(string format, params object[] args) {
        // Diagnostic messages are tagged by the App with this feature's ToString.
        App.Current.Error(this, format, args);
      }

      void IHostDiagnostics.Warning(string format, params object[] args) {
        App.Current.Warning(this, format, args);
      }

      void IHostDiagnostics.Information(string format, params object[] args) {
        App.Current.Information(this, format, args);
      }

      IDisposable IHostDiagnostics.MeasurePerformance(string format, params object[] args) {
        return App.Current.MeasurePerformance(this, format, args);
      }

      string IHostUI.ShowMessageDialog(string text, string caption, string icon, string[] buttons, string defaultButton, string cancelButton) {
        // The UI members need the UI thread: the App methods they reach throw on other threads,
        // except GetResource and GetLocalizedText.
        return App.Current.ShowMessageDialog(this, text, caption, icon, buttons, defaultButton, cancelButton);
      }

      bool IHostUI.ShowProgressDialog(Action<Progress> backgroundOperation) {
        return App.Current.ShowProgressDialog(this, backgroundOperation);
      }

      void IHostUI.ShowDiagnosticWindow() {
        App.Current.ShowDiagnosticWindow(this);
      }

      IHelpProvider IHostUI.Help {
        get {
          return App.Current.GetHelp(this);
        }
        set {
          // Setting Help replaces the provider for the whole App, not only for this feature.
          App.Current.SetHelp(this, value);
        }
      }

      System.Collections.IDictionary IHostUI.Resources {
        get {
          return App.Current.GetResources(this);
        }
      }

      System.Collections.Generic.IEnumerable<PublishedViewInfo> IHostUI.PublishedViews {
        get {
          return App.Current.GetPublishedViews(this);
        }
      }

      bool IHostUI.FullScreenMode {
        get {
          return App.Current.GetFullScreenMode(this);
        }
        set {
          App.Current.SetFullScreenMode(this, value);
        }
      }

      bool IHostUI.TabletMode {
        get {
          return App.Current.GetTabletMode(this);
        }
        set {
          App.Current.SetTabletMode(this, value);
        }
      }

      void IHostUI.RegisterKeyboardShortcut(string gesture, Action action) {
        // Shortcuts are registered on the App and stay active for the rest of the run.
        App.Current.RegisterKeyboardShortcut(this, gesture, action);
      }

      IWindowController IHostUI.ShowWindow(string viewName, object parameter) {
        return App.Current.ShowWindow(this, viewName, parameter);
      }

      object IHostUI.ShowDialog(string viewName, object parameter) {
        return App.Current.ShowDialog(this, viewName, parameter);
      }

      string[] IHostUI.ShowOpenFilePickerDialog(string caption, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes) {
        // The overload without an initial file name passes null for it; the save overload below
        // does the same.
        return App.Current.ShowOpenFilePickerDialog(this, caption, null, initialFolder, customPlaces, allowMultiple, fileTypes);
      }

      string[] IHostUI.ShowOpenFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes) {
        return App.Current.ShowOpenFilePickerDialog(this, caption, initialFileName, initialFolder, customPlaces, allowMultiple, fileTypes);
      }

      string IHostUI.ShowSaveFilePickerDialog(string caption, string initialFolder, string[] customPlaces, params FileType[] fileTypes) {
        return App.Current.ShowSaveFilePickerDialog(this, caption, null, initialFolder, customPlaces, fileTypes);
      }

      string IHostUI.ShowSaveFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, params FileType[] fileTypes) {
        return App.Current.ShowSaveFilePickerDialog(this, caption, initialFileName, initialFolder, customPlaces, fileTypes);
      }

      string IHostUI.ShowFolderPickerDialog(string caption, string initialFolder) {
        return App.Current.ShowFolderPickerDialog(this, caption, initialFolder);
      }

      SessionCredential IHostUI.ShowCredentialDialog(string text, string caption) {
        return App.Current.ShowCredentialDialog(this, text, caption);
      }

      void IHostUI.RegisterCommandObserver(ICommandObserver commandObserver) {
        App.Current.RegisterCommandObserver(this, commandObserver);
      }

      object IHostUI.GetResource(object resourceKey) {
        return App.Current.GetResource(this, resourceKey);
      }

      string IHostUI.GetLocalizedText(string resourceKey) {
        return App.Current.GetLocalizedText(this, resourceKey);
      }
      #endregion
    }
  }
}
