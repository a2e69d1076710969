/*
 * Host services behind Feature's explicit interface members: each protected virtual method
 * receives the calling feature, checks the calling thread through TrackHostUsage, and then uses
 * the App's static state, the domain logic thread, the remote object server or the
 * published-method dispatcher. Derived applications can override any of them to change what
 * features see. The App's own Host is a DefaultHost feature, so calls the App makes travel the
 * same path.
 */
namespace Fusion {
  using System;
  using System.Collections.Concurrent;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Text.RegularExpressions;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using Microsoft.Win32;
  using Utils;

  public abstract partial class App {
    #region Private and Protected Properties
    /// <summary>
    /// Gets information about the current application user.
    /// </summary>
    /// <remarks>
    /// The property must return a <see cref="IHostUser" /> instance or <c>null</c>, if user information is not known.
    /// </remarks>
    protected virtual IHostUser User {
      // Null makes GetUser hand out the local default user.
      get;
      set;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Gets information about the current application user.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The user information.</returns>
    protected virtual IHostUser GetUser(Feature feature) {
      this.TrackHostUsage(feature, "Host.User");
      return this.User ?? DefaultHostUser.Instance;
    }

    /// <summary>
    /// Gets application settings.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The application settings.</returns>
    protected virtual ISettings GetSettings(Feature feature) {
      this.TrackHostUsage(feature, "Host.Settings");
      // All features share the same settings, recovery and session objects; nothing is scoped per
      // feature.
      return App.Settings;
    }

    /// <summary>
    /// Gets application recovery information.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The recovery information.</returns>
    protected virtual IRecovery GetRecovery(Feature feature) {
      this.TrackHostUsage(feature, "Host.Recovery");
      return App.Recovery;
    }

    /// <summary>
    /// Gets application session information.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The session information.</returns>
    protected virtual ISession GetSession(Feature feature) {
      this.TrackHostUsage(feature, "Host.Session");
      return App.Session;
    }

    /// <summary>
    /// Gets the path of the application data folder.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The application data folder.</returns>
    protected virtual string GetDataFolder(Feature feature) {
      this.TrackHostUsage(feature, "Host.DataFolder");
      return App.DataFolder;
    }

    /// <summary>
    /// Gets the fath of the application temp folder.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <returns>The application temp folder.</returns>
    protected virtual string GetTempFolder(Feature feature) {
      this.TrackHostUsage(feature, "Host.TempFolder");
      return App.TempFolder;
    }

    /// <summary>
    /// Invokes an action in the domain logic thread.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="action">The action to invoke.</param>
    /// <returns>A task that can be used to track the action invocation.</returns>
    protected virtual Task InvokeDomainLogic(Feature feature, Action action) {
      this.TrackHostUsage(feature, "Host.InvokeDomainLogic(Action action)");
      return App.InvokeDomainLogic(action);
    }

    /// <summary>
    /// Invokes an action in the domain logic thread.
    /// </summary>
    /// <typeparam name="T">The type of action result.</typeparam>
    /// <param name="feature">The calling feature.</param>
    /// <param name="action">The action to invoke.</param>
    /// <returns>A task that can be used to track the action invocation.</returns>
    protected virtual Task<T> InvokeDomainLogic<T>(Feature feature, Func<T> action) {
      this.TrackHostUsage(feature, "Host.InvokeDomainLogic<T>(Func<T> action)");
      return App.InvokeDomainLogic(action);
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <typeparam name="TPublishedMethodDelegate">The delegate type of the published method.</typeparam>
    /// <param name="feature">The calling feature.</param>
    /// <param name="invokeMethod">The published method invoker.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="invokeMethod" /> is <c>null</c>.</exception>
    protected virtual Task Invoke<TPublishedMethodDelegate>(Feature feature, Action<TPublishedMethodDelegate> invokeMethod) where TPublishedMethodDelegate : class {
      // Invokes the method on every matching target and completes when all returned tasks have;
      // targets whose method runs in the default context are called during this call.
      this.TrackHostUsage(feature, "Host.Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod)");

      if (invokeMethod == null) {
        throw new ArgumentNullException("invokeMethod");
      }

      // Task.WhenAll enumerates the lazy dispatch fully, so every target is reached; with no match
      // it completes at once.
      return Task.WhenAll(this.InvokePublishedMethod(feature, invokeMethod));
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <typeparam name="TPublishedMethodDelegate">The delegate type of the published method.</typeparam>
    /// <param name="feature">The calling feature.</param>
    /// <param name="invokeMethod">The published method invoker.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="invokeMethod" /> is <c>null</c>.</exception>
    protected virtual Task Invoke<TPublishedMethodDelegate>(Feature feature, Func<TPublishedMethodDelegate, Task> invokeMethod) where TPublishedMethodDelegate : class {
      this.TrackHostUsage(feature, "Host.Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, Task> invokeMethod)");

      if (invokeMethod == null) {
        throw new ArgumentNullException("invokeMethod");
      }

      return Task.WhenAll(this.InvokePublishedMethod(feature, invokeMethod));
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <typeparam name="TPublishedMethodDelegate">The delegate type of the published method.</typeparam>
    /// <typeparam name="TResult">The return type of invokeMethod.</typeparam>
    /// <param name="feature">The calling feature.</param>
    /// <param name="invokeMethod">The published method invoker.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="invokeMethod" /> is <c>null</c>.</exception>
    protected virtual Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Feature feature, Func<TPublishedMethodDelegate, TResult> invokeMethod) where TPublishedMethodDelegate : class {
      this.TrackHostUsage(feature, "Host.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod)");

      if (invokeMethod == null) {
        throw new ArgumentNullException("invokeMethod");
      }

      // FirstOrDefault stops the lazy dispatch at the first match, so only the first matching
      // target, in the order App, features, view models, is invoked; with no match the result is
      // default(TResult).
      var task = this.InvokePublishedMethod(feature, invokeMethod).FirstOrDefault();

      if (task == null) {
        task = Task.FromResult(default(TResult));
      }

      return task;
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <typeparam name="TPublishedMethodDelegate">The delegate type of the published method.</typeparam>
    /// <typeparam name="TResult">The return type of invokeMethod.</typeparam>
    /// <param name="feature">The calling feature.</param>
    /// <param name="invokeMethod">The published method invoker.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="invokeMethod" /> is <c>null</c>.</exception>
    protected virtual Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Feature feature, Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod) where TPublishedMethodDelegate : class {
      this.TrackHostUsage(feature, "Host.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod)");

      if (invokeMethod == null) {
        throw new ArgumentNullException("invokeMethod");
      }

      // Same first-target rule; the returned task completes when that target's own task does.
      var task = this.InvokePublishedMethod(feature, invokeMethod).FirstOrDefault();

      if (task == null) {
        task = Task.FromResult(default(TResult));
      }

      return task;
    }

    /// <summary>
    /// Starts a service.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="service">The service.</param>
    /// <exception cref="ArgumentNullException"><paramref name="service" /> is <c>null</c>.</exception>
    protected virtual void StartExternalService(Feature feature, RemoteObject service) {
      this.TrackHostUsage(feature, "Host.StartExternalService(RemoteObject service)");

      if (service == null)
        throw new ArgumentNullException("service");

      // The service is published on the same server used for single-instance activation, so it is
      // reachable under InstanceIdentifier.
      server.Publish(service);
    }

    /// <summary>
    /// Starts an external process.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="path">The path to the executable file to start.</param>
    /// <param name="extraCommandLineArguments">Additional command line arguments for the executable.</param>
    /// <exception cref="ArgumentNullException"><paramref name="path" /> is <c>null</c>.</exception>
    protected virtual void StartExternalProgram(Feature feature, string path, string[] extraCommandLineArguments) {
      this.TrackHostUsage(feature, "Host.StartExternalProgram(string path, string[] extraCommandLineArguments)");

      if (path == null)
        throw new ArgumentNullException("path");

      if (extraCommandLineArguments == null)
        throw new ArgumentNullException("extraCommandLineArguments");

      var startInfo = new ProcessStartInfo();

      // Relative paths resolve against the application folder, not the working directory.
      startInfo.FileName = Path.IsPathRooted(path) ? path : Path.Combine(App.Folder, path);
      // The instance identifier comes first and unquoted, followed by each extra argument quoted
      // and escaped; e.g. extra arguments a b and C:\dir\ become "a b" and "C:\dir\\".
      startInfo.Arguments = string.Join(" ", new[] { App.InstanceIdentifier }.Concat(extraCommandLineArguments.Select(i => '"' + EscapeArgument(i) + '"')));
      // The child process starts in the data folder.
      startInfo.WorkingDirectory = App.DataFolder;

      Process.Start(startInfo);
    }

    /// <summary>
    /// A null argument becomes empty. Backslashes before a quote are doubled and the quote is
    /// escaped, e.g. say "hi" becomes say \"hi\".
    /// </summary>
    private static string EscapeArgument(string argument) {
      // Escape embedded quotes and trailing backslashes so that an argument stays a single quoted argument.
      var escaped = Regex.Replace(argument ?? string.Empty, @"(\\*)""", @"$1$1\""");
      // Trailing backslashes are doubled so the closing quote the caller adds is not escaped, e.g.
      // C:\dir\ becomes C:\dir\\.
      return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
    }

    /// <summary>
    /// Terminates the app.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    protected virtual void Shutdown(Feature feature) {
      this.TrackHostUsage(feature, "Host.Shutdown()");

      var stopping = new CancelEventArgs();
      // Every feature is asked through Stopping, so any one of them can veto the shutdown.
      this.Stopping(stopping);

      if (!stopping.Cancel)
        this.Shutdown();
    }

    /// <summary>
    /// Terminates and restarts the app.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    protected virtual void Restart(Feature feature) {
      this.TrackHostUsage(feature, "Host.Restart()");

      var stopping = new CancelEventArgs();
      this.Stopping(stopping);

      // The relaunch flag is set only when no feature cancelled.
      if (!stopping.Cancel)
        this.Restart();
    }

    /// <summary>
    /// Only the thread rule is enforced: with InvokeIn.UI a call from any thread but the
    /// dispatcher's throws InvalidOperationException, and every other context passes.
    /// </summary>
    private void TrackHostUsage(Feature feature, string entryPoint, InvokeIn allowedContext = InvokeIn.Default) {
      if (allowedContext == InvokeIn.UI && !this.CheckAccess()) {
        throw new InvalidOperationException("The API can be used only from the UI thread.");
      }
    }

    /// <summary>
    /// Reports an error event.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="format">A format string.</param>
    /// <param name="args">Format item arguments.</param>
    /// <exception cref="ArgumentNullException"><paramref name="format" /> or <paramref name="args" /> is <c>null</c>.</exception>
    protected virtual void Error(Feature feature, string format, object[] args) {
      this.TrackHostUsage(feature, "Host.Diagnostics.Error(string format, object[] args)");

      if (format == null)
        throw new ArgumentNullException("format");

      if (args == null)
        throw new ArgumentNullException("args");

      // The message is formatted with the invariant culture and prefixed with the feature's
      // ToString in brackets.
      Trace.TraceError("[{0}] {1}", feature, format.FormatInvariant(args));
    }

    /// <summary>
    /// Reports a warning event.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="format">A format string.</param>
    /// <param name="args">Format item arguments.</param>
    /// <exception cref="ArgumentNullException"><paramref name="format" /> or <paramref name="args" /> is <c>null</c>.</exception>
    protected virtual void Warning(Feature feature, string format, object[] args) {
      this.TrackHostUsage(feature, "Host.Diagnostics.Warning(string format, object[] args)");

      if (format == null)
        throw new ArgumentNullException("format");

      if (args == null)
        throw new ArgumentNullException("args");

      Trace.TraceWarning("[{0}] {1}", feature, format.FormatInvariant(args));
    }

    /// <summary>
    /// Reports an information event.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="format">A format string.</param>
    /// <param name="args">Format item arguments.</param>
    /// <exception cref="ArgumentNullException"><paramref name="format" /> or <paramref name="args" /> is <c>null</c>.</exception>
    protected virtual void Information(Feature feature, string format, object[] args) {
      this.TrackHostUsage(feature, "Host.Diagnostics.Information(string format, object[] args)");

      if (format == null)
        throw new ArgumentNullException("format");

      if (args == null)
        throw new ArgumentNullException("args");

      Trace.TraceInformation("[{0}] {1}", feature, format.FormatInvariant(args));
    }

    /// <summary>
    /// Starts measuring performance.
    /// </summary>
    /// <param name="feature">The calling feature.</param>
    /// <param name="format">A format string.</param>
    /// <param name="args">Format item arguments.</param>
    /// <remarks>
    /// The log message explains the measured context and displays the elapsed, i.e. measured, time.
    /// </remarks>
    /// <exception cref="ArgumentNullException"><paramref name="format" /> or <paramref name="args" /> is <c>null</c>.</exception>
    protected virtual IDisposable MeasurePerformance(Feature feature, string format, object[] args) {
      this.TrackHostUsage(feature, "Host.Diagnostics.MeasurePerformance(string format, object[] args)");

      if (format == null)
        throw new ArgumentNullException("format");

      if (args == null)
        throw new ArgumentNullException("args");

      // Unlike Measure, this timing only goes to the trace log and is not added to the performance
      // metrics.
      var sw = Stopwatch.StartNew();

      // The message is formatted when the scope is disposed, so the argument objects are read at
      // that moment.
      return new Disposable(() => Trace.TraceInformation("[{0}] {1} ({2:0.00} milliseconds)", feature, format.FormatInvariant(args), sw.Elapsed.TotalMilliseconds));
    }
    #endregion

    #region IHost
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
        // Every App exposes the shared DefaultHost feature as its host, so view models configured
        // for the App itself receive it.
        return DefaultHost.Instance;
      }
    }
    #endregion
  }
}
