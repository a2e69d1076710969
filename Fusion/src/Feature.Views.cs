/*
 * Creates views from published view methods and wires them into the App. LoadPublishedViews turns
 * each public instance method marked with PublishedViewAttribute into a BoundPublishedView whose
 * factory returns a ViewModel; creating a view calls back into CreatePopup, CreateWindow and
 * ConfigureView, which set the data context, command handler, key routing and host. Unhandled keys
 * travel from the view to its view model, then to the App's KeyDown event and the features, and
 * command events reach the registered observers.
 */
namespace Fusion {
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Markup;
  using Microsoft.Win32;
  using Utils;

  public abstract partial class App {
    #region Events
    /// <summary>
    /// Raised when a key is pressed and unhandled.
    /// </summary>
    public event KeyEventHandler KeyDown;

    /// <summary>
    /// Raised when a key is released and unhandled.
    /// </summary>
    public event KeyEventHandler KeyUp;
    #endregion

    #region Properties
    /// <summary>
    /// Returns the published view information.
    /// </summary>
    public IEnumerable<PublishedViewInfo> PublishedViews {
      get {
        return this.publishedViews.Values;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Creates and returns a view.
    /// </summary>
    /// <param name="viewName">The view name.</param>
    /// <param name="parameter">The creation parameter.</param>
    /// <returns>The new view, or <c>null</c>, if a published view information could not be found for <paramref name="viewName" />.</returns>
    public virtual FrameworkElement CreateView(string viewName, object parameter) {
      var viewInfo = this.GetViewInfo(viewName);

      if (viewInfo != null) {
        // Creation time is recorded under "CreateView (viewName)" in the performance metrics.
        using (this.Measure("CreateView", viewName)) {
          return viewInfo.CreateView(parameter);
        }
      }

      // An unknown view is logged as a warning and gives null rather than an exception.
      Trace.TraceWarning("Could not find the published view '{0}'.", viewName);
      return null;
    }

    /// <summary>
    /// Creates and returns a view in a popup.
    /// </summary>
    /// <param name="viewName">The view name.</param>
    /// <param name="parameter">The creation parameter.</param>
    /// <returns>The new popup containing the view, or <c>null</c>, if a published view information could not be found for <paramref name="viewName" />.</returns>
    public virtual Popup CreateViewInPopup(string viewName, object parameter) {
      var viewInfo = this.GetViewInfo(viewName);

      if (viewInfo != null) {
        using (this.Measure("CreateView", viewName)) {
          return viewInfo.CreateViewInPopup(parameter);
        }
      }

      Trace.TraceWarning("Could not find the published view '{0}'.", viewName);
      return null;
    }

    /// <summary>
    /// Creates and returns a view in a window.
    /// </summary>
    /// <param name="viewName">The view name.</param>
    /// <param name="parameter">The creation parameter.</param>
    /// <returns>The new window containing the view, or <c>null</c>, if a published view information could not be found for <paramref name="viewName" />.</returns>
    public virtual Window CreateViewInWindow(string viewName, object parameter) {
      var viewInfo = this.GetViewInfo(viewName);

      if (viewInfo != null) {
        using (this.Measure("CreateView", viewName)) {
          return viewInfo.CreateViewInWindow(parameter);
        }
      }

      Trace.TraceWarning("Could not find the published view '{0}'.", viewName);
      return null;
    }

    /// <summary>
    /// Gets view information.
    /// </summary>
    /// <param name="viewName">The view name.</param>
    /// <returns>The published view information, or <c>null</c>.</returns>
    protected virtual PublishedViewInfo GetViewInfo(string viewName) {
      // Exact, case-sensitive lookup by name; null for an unknown name.
      return this.publishedViews.GetValueOrDefault(viewName);
    }

    /// <summary>
    /// Creates a popup.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    /// <returns>The popup containing the view.</returns>
    protected virtual Popup CreatePopup(FrameworkElement view, ViewModel viewModel) {
      // The popup takes its size and limits from the view's desired-size attached properties, so
      // each view declares its own size; CreateWindow below does the same for windows.
      return new Popup {
        Child = view,
        Width = UI.Extensions.GetDesiredWidth(view),
        Height = UI.Extensions.GetDesiredHeight(view),
        MinWidth = UI.Extensions.GetDesiredMinWidth(view),
        MaxWidth = UI.Extensions.GetDesiredMaxWidth(view),
        MinHeight = UI.Extensions.GetDesiredMinHeight(view),
        MaxHeight = UI.Extensions.GetDesiredMaxHeight(view)
      };
    }

    /// <summary>
    /// Creates a window.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    /// <returns>The window containing the view.</returns>
    protected virtual Window CreateWindow(FrameworkElement view, ViewModel viewModel) {
      return new Window {
        Content = view,
        Width = UI.Extensions.GetDesiredWidth(view),
        Height = UI.Extensions.GetDesiredHeight(view),
        MinWidth = UI.Extensions.GetDesiredMinWidth(view),
        MaxWidth = UI.Extensions.GetDesiredMaxWidth(view),
        MinHeight = UI.Extensions.GetDesiredMinHeight(view),
        MaxHeight = UI.Extensions.GetDesiredMaxHeight(view)
      };
    }

    /// <summary>
    /// Configures a view with the specified source and view model.
    /// </summary>
    /// <param name="source">The source, either the App or a Feature.</param>
    /// <param name="viewName">The view name.</param>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    protected virtual void ConfigureView(object source, string viewName, Popup view, ViewModel viewModel) {
      this.ConfigureRootView(view);

      var popupViewModel = viewModel as PopupViewModel;

      if (popupViewModel != null) {
        // The controller exists only while the popup is open: it is created on Opened and cleared
        // after PopupClosed on Closed.
        view.Opened += (s, e) => {
          popupViewModel.Popup = new App.PopupController(view);
          popupViewModel.PopupOpened();
        };

        view.Closed += (s, e) => {
          popupViewModel.PopupClosed();
          popupViewModel.Popup = null;
        };
      }

      // The Close command's parameter is ignored for popups; closing only sets IsOpen to false.
      view.OnCommand(ApplicationCommands.Close, result => {
        view.IsOpen = false;
      });
      // These handlers run after the view model's, which ConfigureView attaches first, so the App
      // and features see only keys the view model left unhandled.
      view.KeyDown += (s, e) => {
        if (!e.Handled)
          this.OnKeyDown(e);
      };
      view.KeyUp += (s, e) => {
        if (!e.Handled)
          this.OnKeyUp(e);
      };
    }

    /// <summary>
    /// Configures a view with the specified source and view model.
    /// </summary>
    /// <param name="source">The source, either the App or a Feature.</param>
    /// <param name="viewName">The view name.</param>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    protected virtual void ConfigureView(object source, string viewName, Window view, ViewModel viewModel) {
      this.ConfigureRootView(view);

      var windowViewModel = viewModel as WindowViewModel;

      if (windowViewModel != null) {
        // The controller is attached on Loaded rather than at creation, so WindowOpened runs once
        // the window has loaded.
        view.Loaded += (s, e) => {
          windowViewModel.Window = new App.WindowController(view);
          windowViewModel.WindowOpened();
        };

        view.Closed += (s, e) => {
          windowViewModel.WindowClosed();
          windowViewModel.Window = null;
        };
      }

      // The Close command's parameter becomes the dialog result, as in the message dialog.
      view.OnCommand(ApplicationCommands.Close, result => {
        UI.Extensions.SetDialogResult(view, result);
        view.Close();
      });
      view.KeyDown += (s, e) => {
        if (!e.Handled)
          this.OnKeyDown(e);
      };
      view.KeyUp += (s, e) => {
        if (!e.Handled)
          this.OnKeyUp(e);
      };
    }

    /// <summary>
    /// Configures a view with the specified source and view model.
    /// </summary>
    /// <param name="source">The source, either the App or a Feature.</param>
    /// <param name="viewName">The view name.</param>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    protected virtual void ConfigureView(object source, string viewName, FrameworkElement view, ViewModel viewModel) {
      // App supports only two types of classes that can be configured with the ConfigureView method:
      // Popup or Window. Derivatives of Window or Popup are not supported. Anything other than the above
      // gets wrapped into a Window instance automatically through a specific PublishedViewFactory subclass.

      this.ResolveDependencies(viewModel);

      // The view model's dependencies are resolved just before; its commands are then bound to
      // handler methods, with missing handlers, executions and exceptions reported through
      // BoundCommandHandler.
      CommandHandler.SetCommandHandler(view, new BoundCommandHandler(source, viewModel));

      // Registration makes the view model a published-method target; the weak reference does not
      // extend its lifetime, and a view model already registered is not added twice.
      lock (this.viewModels) {
        if (!this.GetViewModels().Contains(viewModel))
          this.viewModels.Add(new WeakReference<ViewModel>(viewModel));
      }

      view.DataContext = viewModel;
      // View model handlers are attached before the Popup or Window ones below, so the view model
      // sees an unhandled key first.
      view.KeyDown += (s, e) => {
        if (!e.Handled)
          viewModel.OnKeyDown(e);
      };
      view.KeyUp += (s, e) => {
        if (!e.Handled)
          viewModel.OnKeyUp(e);
      };

      // Help goes to the host's help provider with the command parameter as topic; nothing happens
      // before Host is set or without a parameter.
      view.OnCommand(ApplicationCommands.Help, parameter => {
        if (viewModel.Host != null && parameter != null)
          viewModel.Host.UI.Help.RequestHelp(parameter.ToString());
      });

      // Only Popup and Window roots get the extra wiring; other elements keep only what is set
      // above.
      if (view is Popup)
        this.ConfigureView(source, viewName, view as Popup, viewModel);
      else if (view is Window)
        this.ConfigureView(source, viewName, view as Window, viewModel);

      // It is assumed that the initialization code does not require features to be properly
      // initialized before it completes. If this proves to be wrong, the initialization
      // needs to be split into two parts -- one part that occurs prior to initializing
      // features and another part that executes afterwards.
      InvokeAsync(
        () => {
          // Host is assigned on a later dispatcher turn, so during the factory method and this
          // configuration the view model has no host; views published by a feature get that
          // feature's host, all others the App's Host.
          using (this.Measure("Initialize", viewModel)) {
            if (source is Feature)
              viewModel.Host = (source as Feature).Host;
            else
              viewModel.Host = this.Host;
          }
        });
    }

    /// <summary>
    /// Configures a root FrameworkElement.
    /// </summary>
    /// <param name="view">The view.</param>
    protected virtual void ConfigureRootView(FrameworkElement view) {
      // The view's language follows the current culture, which is the culture bindings use when
      // formatting values.
      view.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
      view.SetBinding(Fusion.UI.Extensions.TabletModeProperty, new Binding("TabletMode") { Source = this });
    }

    /// <summary>
    /// Raises the <see cref="App.KeyDown" /> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected virtual void OnKeyDown(KeyEventArgs e) {
      // The App's KeyDown subscribers run first, including shortcuts from
      // RegisterKeyboardShortcut; features follow in order while the key stays unhandled.
      if(this.KeyDown != null)
        this.KeyDown(this, e);

      // Every feature is still visited, but those after the one that handled the key are skipped
      // by the check.
      this.ForEachFeature(feature => {
        if(!e.Handled)
          feature.OnKeyDown(e);
      });
    }

    /// <summary>
    /// Raises the <see cref="App.KeyUp" /> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected virtual void OnKeyUp(KeyEventArgs e) {
      if(this.KeyUp != null)
        this.KeyUp(this, e);

      this.ForEachFeature(feature => {
        if(!e.Handled)
          feature.OnKeyUp(e);
      });
    }

    /// <summary>
    /// Raises the <see cref="ICommandObserver.HandlerMissing" /> event in the registered command observers.
    /// </summary>
    /// <param name="viewModel">The ViewModel.</param>
    /// <param name="commandName">The command name.</param>
    protected virtual void OnCommandHandlerMissing(ViewModel viewModel, string commandName) {
      // Observers are notified in registration order; one that throws stops the notifications
      // after it.
      this.commandObservers.ForEach(i => i.HandlerMissing(viewModel, commandName));
    }

    /// <summary>
    /// Raises the <see cref="ICommandObserver.Executing" /> event in the registered command observers.
    /// </summary>
    /// <param name="viewModel">The ViewModel.</param>
    /// <param name="commandName">The command name.</param>
    /// <param name="parameter">The command parameter.</param>
    protected virtual void OnCommandExecuting(ViewModel viewModel, string commandName, object parameter) {
      this.commandObservers.ForEach(i => i.Executing(viewModel, commandName, parameter));
    }

    /// <summary>
    /// Raises the <see cref="ICommandObserver.Executed" /> event in the registered command observers.
    /// </summary>
    /// <param name="viewModel">The ViewModel.</param>
    /// <param name="commandName">The command name.</param>
    /// <param name="parameter">The command parameter.</param>
    protected virtual void OnCommandExecuted(ViewModel viewModel, string commandName, object parameter) {
      this.commandObservers.ForEach(i => i.Executed(viewModel, commandName, parameter));
    }

    /// <summary>
    /// Raises the <see cref="ICommandObserver.UnhandledException" /> event in the registered command observers.
    /// </summary>
    /// <param name="viewModel">The ViewModel.</param>
    /// <param name="commandName">The command name.</param>
    /// <param name="parameter">The command parameter.</param>
    /// <param name="exception">The exception.</param>
    protected virtual void OnCommandUnhandledException(ViewModel viewModel, string commandName, object parameter, Exception exception) {
      this.commandObservers.ForEach(i => i.UnhandledException(viewModel, commandName, exception));
    }

    #region BoundCommandHandler
    /// <summary>
    /// Command handler for one view model that also knows the view's source, the App or a feature,
    /// so log entries name the source and the App's observer hooks are called.
    /// </summary>
    private sealed class BoundCommandHandler : CommandHandler {
      public BoundCommandHandler(object source, ViewModel viewModel)
        : base(viewModel) {

        if (source == null)
          throw new ArgumentNullException("source");

        this.Source = source;
      }

      public object Source {
        get;
        private set;
      }

      protected override void OnHandlerMissing(string commandName) {
        Trace.TraceError("[{0}] Missing command handler '{1}.{2}'.", this.Source, this.Target, commandName);
        App.Current.OnCommandHandlerMissing(this.Target, commandName);
      }

      protected override void OnExecute(string commandName, object parameter, Action<object> handlerMethod, CommandHandlerAttribute attribute) {
        // Only commands whose CommandHandlerAttribute asks for it are timed, under "commandName
        // (view model)".
        if (attribute.MeasurePerformance) {
          using (App.Current.Measure(commandName, this.Target)) {
            base.OnExecute(commandName, parameter, handlerMethod, attribute);
          }
        }
        else {
          base.OnExecute(commandName, parameter, handlerMethod, attribute);
        }
      }

      protected override void OnExecuting(string commandName, object parameter) {
        App.Current.OnCommandExecuting(this.Target, commandName, parameter);
      }

      protected override void OnExecuted(string commandName, object parameter) {
        App.Current.OnCommandExecuted(this.Target, commandName, parameter);
      }

      protected override bool OnException(string commandName, object parameter, Exception exception) {
        Trace.TraceError("[{0}] Unhandled exception in command handler '{1}.{2}'. {3}", this.Source, this.Target, commandName, exception);

        App.Current.OnCommandUnhandledException(this.Target, commandName, parameter, exception);
        // The return value follows EnableExceptionHandling, the same switch ForEachFeature uses to
        // decide whether to rethrow.
        return RuntimeSettings.EnableExceptionHandling;
      }
    }
    #endregion

    #region BoundPublishedView
    /// <summary>
    /// Published view tied to its source; creation and configuration are handed back to
    /// App.Current, so overrides of CreatePopup, CreateWindow and ConfigureView apply to every
    /// view.
    /// </summary>
    private sealed class BoundPublishedView : PublishedViewInfo {
      public BoundPublishedView(object source, Func<object, ViewModel> factoryMethod, PublishedViewAttribute attribute, PublishedViewMetadataAttribute[] metadataAttributes)
        : base(factoryMethod, attribute, metadataAttributes) {

        if (source == null)
          throw new ArgumentNullException("source");

        this.Source = source;
        // The source name is captured once, at load time.
        this.SourceName = source.ToString();
      }

      public object Source {
        get;
        private set;
      }

      public string SourceName {
        get;
        private set;
      }

      protected override Popup CreatePopup(FrameworkElement view, ViewModel viewModel) {
        return App.Current.CreatePopup(view, viewModel);
      }

      protected override Window CreateWindow(FrameworkElement view, ViewModel viewModel) {
        return App.Current.CreateWindow(view, viewModel);
      }

      protected override void OnCreated(FrameworkElement view, ViewModel viewModel) {
        // Runs once the view and view model exist; this is where ConfigureView wires them
        // together.
        App.Current.ConfigureView(this.Source, this.ViewName, view, viewModel);
      }

      protected override void OnViewTypeMissing(object parameter) {
        Trace.TraceError("[{0}] View type missing for published view '{1}'. Try specifying the view type with the PublishedViewAttribute.ViewType property.", this.Source, this.ViewName);
      }

      protected override void OnInvalidViewType(object parameter, Type viewType) {
        Trace.TraceError("[{0}] Invalid view type '{1}' for published view '{2}'. The view type must be a subclass of View.", this.Source, viewType, this.ViewName);
      }

      protected override bool OnException(object parameter, Exception exception) {
        Trace.TraceError("[{0}] Unhandled exception in published view '{1}'. {2}", this.Source, this.ViewName, exception);
        return App.RuntimeSettings.EnableExceptionHandling;
      }
    }
    #endregion
    #endregion

    #region Extension Points
    /// <summary>
    /// Loads published views.
    /// </summary>
    /// <returns>The published view information.</returns>
    protected virtual IEnumerable<PublishedViewInfo> LoadPublishedViews() {
      // The App's own views come first, so for a duplicate name its view is kept over any
      // feature's.
      foreach (var publishedView in this.LoadPublishedViews(this))
        yield return publishedView;

      foreach (var feature in this.Features)
        foreach (var publishedView in this.LoadPublishedViews(feature))
          yield return publishedView;
    }
    #endregion

    #region Loading
    private IEnumerable<PublishedViewInfo> LoadPublishedViews(object instance) {
      // Only public instance methods are scanned; each PublishedViewAttribute on a method
      // publishes one more view, all sharing that method's metadata attributes.
      foreach (var method in instance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
      {
          var metadataAttributes = method.GetCustomAttributes<PublishedViewMetadataAttribute>().ToArray();

          // Methods that cannot bind to Func<object, ViewModel>, e.g. with two parameters or a
          // parameter type narrower than object, are skipped because CreateDelegate is told not to
          // throw; a return type derived from ViewModel still binds.
          var publishedViews = method
              .GetCustomAttributes<PublishedViewAttribute>()
              .Select(attribute => new
              {
                attribute,
                factoryMethod = Delegate.CreateDelegate(typeof(Func<object, ViewModel>), instance, method, false) as Func<object, ViewModel>
              })
              .Where(a => a.factoryMethod != null)
              .Select(a => new BoundPublishedView(instance, a.factoryMethod, a.attribute, metadataAttributes));

          foreach (var publishedView in publishedViews)
            yield return publishedView;
      }
    }

    /// <summary>
    /// Yields live view models and removes collected ones in place; the index steps back after a
    /// removal so the next entry is not skipped. Callers hold the lock on viewModels because the
    /// list changes during enumeration.
    /// </summary>
    private IEnumerable<ViewModel> GetViewModels() {
      for (var i = 0; i < this.viewModels.Count; i++) {
        ViewModel viewModel;

        if (this.viewModels[i].TryGetTarget(out viewModel)) {
          yield return viewModel;
        }
        else {
          this.viewModels.RemoveAt(i--);
        }
      }
    }
    #endregion
  }
}
