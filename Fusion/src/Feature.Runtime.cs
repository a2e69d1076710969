/*
 * Private runtime helpers of App plus its public setting attributes. DomainLogicThread runs queued
 * actions on one STA thread; KeyValueStore and its registry-backed subclasses serve Settings,
 * Recovery and Session with an override, registry, default lookup order; DefaultHostUser answers
 * authentication, authorization and profile requests locally for the current Windows user;
 * PublishedMethod caches reflection over methods marked for cross-feature calls;
 * RecoveryAndRestart registers the process for crash recovery. The remaining types adapt windows
 * and popups to controller interfaces for view models.
 */
namespace Fusion {
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Net;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls.Primitives;
  using Microsoft.Win32;
  using Newtonsoft.Json;
  using Utils;

  public abstract partial class App {
    #region DefaultWindow
    /// <summary>
    /// Placeholder main window set by the App constructor; SetMainView recognizes it by type, and
    /// ToString names it "Default" in logs.
    /// </summary>
    private sealed class DefaultWindow : Window {
      private DefaultWindow() {
      }

      public override string ToString() {
        return "Default";
      }

      public static readonly DefaultWindow Instance = new DefaultWindow();
    }
    #endregion

    #region DefaultHost
    /// <summary>
    /// Feature used as the App's own host. It has no assigned host, so its Host property returns
    /// itself, and App.Host calls reach the App's feature overloads with this instance as caller,
    /// logged under the App's name.
    /// </summary>
    private sealed class DefaultHost : Feature {
      private DefaultHost() {
      }

      public override string ToString() {
        return App.Current.ToString();
      }

      public static readonly DefaultHost Instance = new DefaultHost();
    }
    #endregion

    #region DomainLogicThread
    /// <summary>
    /// Runs posted actions one at a time, in order, on a dedicated STA thread that installs this
    /// object as its synchronization context, so awaits inside domain logic continue on that
    /// thread. The queue and wake-up event are static, so every instance and the static Post share
    /// one queue.
    /// </summary>
    private sealed class DomainLogicThread : SynchronizationContext, IDisposable {
      /// <summary>
      /// Shared FIFO of pending actions, filled from any thread.
      /// </summary>
      private static readonly ConcurrentQueue<Action> Actions = new ConcurrentQueue<Action>();
      /// <summary>
      /// Auto-reset: one Set wakes the worker once, and the worker then drains the whole queue, so
      /// several posts before a wake-up are all processed.
      /// </summary>
      private static readonly AutoResetEvent ActionsPending = new AutoResetEvent(false);
      private readonly Thread thread;
      /// <summary>
      /// Cleared by an action that Dispose posts, so the loop ends after the actions queued before
      /// it have run.
      /// </summary>
      private bool running = true;

      /// <summary>
      /// Initializes a DomainLogicThread instance.
      /// </summary>
      public DomainLogicThread() {
        this.thread = new Thread(this.Process) {
          Name = "Domain logic processing thread"
        };

        // STA apartment, so single-threaded COM objects created during InitializeDomainLogic can
        // be used from this same thread afterwards.
        this.thread.SetApartmentState(ApartmentState.STA);
        this.thread.Start();
      }

      /// <summary>
      /// Dispatches an action to the domain logic processing thread to be executed asynchronously.
      /// </summary>
      /// <param name="action">The action to dispatch.</param>
      /// <remarks>
      /// Use <see cref="Post(Action)" /> when you do not want to block the caller thread.
      /// </remarks>
      public static void Post(Action action) {
        // Enqueue happens before Set, so the worker finds the action once it wakes.
        Actions.Enqueue(action);
        ActionsPending.Set();
      }

      /// <summary>
      /// Dispatches an action to the domain logic processing thread to be executed asynchronously.
      /// </summary>
      /// <param name="action">The action to dispatch.</param>
      /// <returns>A task that can be used to track the action invocation.</returns>
      /// <remarks>
      /// Use <see cref="PostAsync(Action)" /> when you do not want to block the caller thread.
      /// </remarks>
      public static Task PostAsync(Action action) {
        // Wraps the action so its completion or exception reaches the returned task; the worker's
        // own error logging never sees it.
        var tcs = new TaskCompletionSource<object>();

        Post(() => {
          try {
            action();
            tcs.SetResult(null);
          }
          catch (Exception ex) {
            tcs.SetException(ex);
          }
        });

        return tcs.Task;
      }

      /// <summary>
      /// Dispatches an action to the domain logic processing thread to be executed asynchronously.
      /// </summary>
      /// <typeparam name="TResult">The type of the value returned from the action.</typeparam>
      /// <param name="action">The action to dispatch.</param>
      /// <returns>A task that can be used to track the action invocation.</returns>
      /// <remarks>
      /// Use <see cref="PostAsync{TResult}(Func{TResult})" /> when you do not want to block the caller thread.
      /// </remarks>
      public static Task<TResult> PostAsync<TResult>(Func<TResult> action) {
        // Same wrapping, with the action's return value as the task result.
        var tcs = new TaskCompletionSource<TResult>();

        Post(() => {
          try {
            tcs.SetResult(action());
          }
          catch (Exception ex) {
            tcs.SetException(ex);
          }
        });

        return tcs.Task;
      }

      /// <summary>
      /// Dispatches an action to the domain logic processing thread to be executed synchronously.
      /// </summary>
      /// <param name="action">The action to dispatch.</param>
      /// <remarks>
      /// Use <see cref="Send(Action)" /> when you want to block the caller thread until <paramref name="action" /> has finished executing.
      /// </remarks>
      public static void Send(Action action) {
        // On the domain thread itself, waiting would deadlock, so the caller pumps the queue: the
        // action is posted and earlier queued actions run first, in order, until the posted one
        // has run. Matching is by delegate reference; e.g. with queue [A, B], Send(C) runs A, B,
        // then C and returns.
        if (SynchronizationContext.Current is DomainLogicThread) {
          // If called from the domain logic processing thread, process all actions until the action specified as a method parameter has executed
          Post(action);

          while(Actions.TryDequeue(out var next)) {
            Process(next);

            if (next == action)
              break;
          }
        }
        else {
          // If called from a different thread, use busy wait to block until the action has executed on the domain logic thread
          var invoked = false;

          // From any other thread the posted wrapper sets a flag in finally; an exception from the
          // action is logged by the worker and not rethrown to the caller.
          Post(() => {
            try {
              action();
            }
            finally {
              invoked = true;
            }
          });

          // SpinUntil busy-waits, yielding the processor as it goes, until the flag is set; the
          // calling thread does nothing else meanwhile.
          SpinWait.SpinUntil(() => invoked);
        }
      }

      /// <summary>
      /// Dispatches an action to the domain logic processing thread to be executed synchronously.
      /// </summary>
      /// <typeparam name="TResult">The type of the value returned from the action.</typeparam>
      /// <param name="action">The action to dispatch.</param>
      /// <returns>The value returned from the action.</returns>
      /// <remarks>
      /// Use <see cref="Send{TResult}(Func{TResult})" /> when you want to block the caller thread until <paramref name="action" /> has finished executing.
      /// </remarks>
      public static TResult Send<TResult>(Func<TResult> action) {
        // Result and flag are captured by the posted closure; if the action throws, the worker
        // logs it and the caller receives default(TResult) instead of an exception.
        var invoked = false;
        var result = default(TResult);

        Post(() => {
          try {
            result = action();
          }
          finally {
            invoked = true;
          }
        });

        // On the domain thread the caller drains the queue itself and stops as soon as the posted
        // action has run.
        if (SynchronizationContext.Current is DomainLogicThread) {
          // If called from the domain logic processing thread, process all actions until the one posted above has executed
          while (!invoked && Actions.TryDequeue(out var next))
            Process(next);
        }
        else {
          // If called from a different thread, use busy wait to block until the action has executed on the domain logic thread
          SpinWait.SpinUntil(() => invoked);
        }

        return result;
      }

      /// <summary>
      /// Disposes the domain logic processing thread.
      /// </summary>
      public void Dispose() {
        // Stops the loop by posting a final action, so everything queued before it still runs; the
        // join waits up to two seconds, after which Dispose returns regardless.
        Post(() => running = false);
        this.thread.Join(2000);
      }

      /// <summary>
      /// When overridden in a derived class, dispatches an asynchronous message to a synchronization context.
      /// </summary>
      /// <param name="d">The <see cref="T:System.Threading.SendOrPostCallback" /> delegate to call.</param>
      /// <param name="state">The object passed to the delegate.</param>
      public override void Post(SendOrPostCallback d, object state) {
        // These overrides route async continuations into the same queue as every other posted
        // action.
        Post(() => d(state));
      }

      /// <summary>
      /// When overridden in a derived class, dispatches a synchronous message to a synchronization context.
      /// </summary>
      /// <param name="d">The <see cref="T:System.Threading.SendOrPostCallback" /> delegate to call.</param>
      /// <param name="state">The object passed to the delegate.</param>
      public override void Send(SendOrPostCallback d, object state) {
        Send(() => d(state));
      }

      /// <summary>
      /// Exceptions from one action are logged and swallowed so a single failure cannot stop the
      /// loop.
      /// </summary>
      private static void Process(Action action) {
        try {
          action.Invoke();
        }
        catch (Exception ex) {
          Trace.TraceError("Unhandled exception in the domain logic processing thread.  {0}", ex);
        }
      }

      /// <summary>
      /// Waits for a signal, drains the queue, and repeats until running is false; the context is
      /// removed in finally when the thread ends.
      /// </summary>
      private void Process() {
        SynchronizationContext.SetSynchronizationContext(this);

        try {
          while (this.running) {
            DomainLogicThread.ActionsPending.WaitOne();

            while(Actions.TryDequeue(out var action)) {
              App.DomainLogicThread.Process(action);
            }
          }
        }
        finally {
          SynchronizationContext.SetSynchronizationContext(null);
        }
      }
    }
    #endregion

    #region KeyValueStore
    /// <summary>
    /// Lookup layers: a value set with Override wins, then the backend value, then the defaults.
    /// Writing through the indexer discards any override and writes the backend value, or removes
    /// it for null; null keys read as null and are ignored on write.
    /// </summary>
    private abstract class KeyValueStore : IKeyValueStore {
      private readonly IDictionary<string, string> defaults;
      /// <summary>
      /// In-memory values only, never written to the backend; used for command-line overrides.
      /// </summary>
      private readonly Dictionary<string, string> overrides = new Dictionary<string, string>();

      public KeyValueStore(IDictionary<string, string> defaults) {
        this.defaults = defaults;
      }

      protected abstract IEnumerable<string> GetKeys();
      protected abstract string GetValue(string key);
      protected abstract void SetValue(string key, string value);
      protected abstract void RemoveValue(string key);

      /// <summary>
      /// Counts distinct keys across all layers, so a key present in several layers counts once.
      /// </summary>
      public int Count {
        get {
          // Do not use size from the overrides or the defaults, because they may whole or partial
          // duplicates of the registry content
          return this.Keys.Count();
        }
      }

      /// <summary>
      /// Union of backend, override and default keys without duplicates; e.g. registry {A, B},
      /// override {B} and defaults {C} give A, B, C.
      /// </summary>
      public IEnumerable<string> Keys {
        get {
          var keys = this.GetKeys();

          if (this.overrides.Count > 0)
            keys = keys.Concat(this.overrides.Keys);

          if (this.defaults != null && this.defaults.Count > 0)
            keys = keys.Concat(this.defaults.Keys);

          return keys.Distinct();
        }
      }

      public string this[string key] {
        get {
          if (key != null) {
            var value = this.overrides.GetValueOrDefault(key);

            if (value == null)
              value = GetValue(key);

            if (value == null && this.defaults != null)
              value = this.defaults.GetValueOrDefault(key);

            return value;
          }

          return null;
        }
        // After a write the written value is what reads return, until Override is called for that
        // key again.
        set {
          if (key != null) {
            this.overrides.Remove(key);

            if (value != null)
              SetValue(key, value);
            else
              RemoveValue(key);
          }
        }
      }

      /// <summary>
      /// Null keys or values are ignored, so an override cannot make a key read as null.
      /// </summary>
      public void Override(string key, string value) {
        if (key != null && value != null)
          this.overrides[key] = value;
      }
    }
    #endregion

    #region DefaultSettingAttribute
    /// <summary>
    /// Defines a single default settings of the application.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class DefaultSettingAttribute : Attribute {

      /// <summary>
      /// Initializes an instance of DefaultSettingAttribute with the given key and value.
      /// </summary>
      /// <param name="key">The setting key.</param>
      /// <param name="value">The setting value.</param>
      public DefaultSettingAttribute(string key, string value) {
        this.Key = key;
        this.Value = value;
      }

      /// <summary>
      /// Gets the key of the default setting entry.
      /// </summary>
      public string Key {
        get;
        private set;
      }

      /// <summary>
      /// Gets the value of the default setting entry.
      /// </summary>
      public string Value {
        get;
        private set;
      }
    }
    #endregion

    #region DefaultHelpProvider
    /// <summary>
    /// Help provider used when none is set; RequestHelp does nothing.
    /// </summary>
    private sealed class DefaultHelpProvider : IHelpProvider {
      private DefaultHelpProvider() {
      }

      public void RequestHelp(string topic) {
      }

      public static readonly DefaultHelpProvider Instance = new DefaultHelpProvider();
    }
    #endregion

    #region DefaultHostUser
    /// <summary>
    /// User services GetUser returns when the App's User is null: the current Windows account is
    /// authenticated and authorized locally without any server, and no network credentials are
    /// supplied.
    /// </summary>
    private sealed class DefaultHostUser : IHostUser {
      private DefaultHostUser() {
        this.Authentication = new DefaultUserAuthentication();
        this.Authorization = new DefaultUserAuthorization();
        // One cookie container shared by every caller of this single instance.
        this.Cookies = new CookieContainer();
        this.Credentials = new DefaultCredentials();
        this.Profile = new DefaultProfile();
      }

      public IUserAuthentication Authentication {
        get;
        private set;
      }

      public IUserAuthorization Authorization {
        get;
        private set;
      }

      public CookieContainer Cookies {
        get;
        private set;
      }

      public ICredentials Credentials {
        get;
        private set;
      }

      public IUserProfile Profile {
        get;
        private set;
      }

      public static readonly DefaultHostUser Instance = new DefaultHostUser();

      private class DefaultAuthenticationToken : AuthenticationToken {
        /// <summary>
        /// The token text is a random GUID; Dispose clears it, after which the token is never valid
        /// and ToString returns null.
        /// </summary>
        private string tokenString = Guid.NewGuid().ToString();

        public DefaultAuthenticationToken(string principal) : base(principal, null) {
        }

        public override void Dispose() {
          this.tokenString = null;
        }

        public override bool IsValidFor(TimeSpan duration) {
          // A disposed token is invalid for any duration; otherwise the base class decides.
          return this.tokenString != null && base.IsValidFor(duration);
        }

        public override string ToString() {
          return this.tokenString;
        }
      }

      private class DefaultAuthorizationToken : AuthorizationToken {
        private string tokenString = Guid.NewGuid().ToString();

        public DefaultAuthorizationToken(string principal) : base(principal, null, null, null) {
        }

        public override void Dispose() {
          this.tokenString = null;
        }

        public override bool IsValidFor(TimeSpan duration) {
          return this.tokenString != null && base.IsValidFor(duration);
        }

        public override string ToString() {
          return this.tokenString;
        }
      }

      private class DefaultUserAuthentication : IUserAuthentication {
        private AuthenticationToken currentToken;

        public event EventHandler TokenChanged;

        /// <summary>
        /// Assigning an equal token raises nothing; a different one raises TokenChanged.
        /// </summary>
        public AuthenticationToken Token {
          get {
            return this.currentToken;
          }
          set {
            if (!Object.Equals(this.currentToken, value)) {
              this.currentToken = value;
              this.TokenChanged.Raise(this);
            }
          }
        }

        public Task<AuthenticationResponse> RequestToken(ICredentials credentials = null) {
          // Every request succeeds with a new token for Environment.UserName, whatever credentials
          // are passed.
          return Task.FromResult(new AuthenticationResponse(AuthenticationResult.Success, new DefaultAuthenticationToken(Environment.UserName)));
        }

        public Task<AuthenticationResponse> RequestRenew(AuthenticationToken authenticationToken, ICredentials credentials = null) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          // Only tokens issued by this class are renewed, and the same token comes back; any other
          // token yields InvalidCredential.
          if (authenticationToken is DefaultAuthenticationToken)
            return Task.FromResult(new AuthenticationResponse(AuthenticationResult.Success, authenticationToken));

          return Task.FromResult(new AuthenticationResponse(AuthenticationResult.InvalidCredential, null));
        }

        public Task<Uri> GetRedirectLink(AuthenticationToken authenticationToken, string targetUrl) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (targetUrl == null)
            throw new ArgumentNullException("targetUrl");

          // The target URL comes back unchanged as a Uri; a malformed URL throws
          // UriFormatException.
          return Task.FromResult(new Uri(targetUrl));
        }

        /// <summary>
        /// Checks its arguments but leaves the request unchanged.
        /// </summary>
        public void PrepareWebRequest(HttpWebRequest webRequest, AuthenticationToken authenticationToken, string principal) {
          if (webRequest == null)
            throw new ArgumentNullException("webRequest");

          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (principal == null)
            throw new ArgumentNullException("principal");
        }
      }

      private class DefaultUserAuthorization : IUserAuthorization {
        /// <summary>
        /// A token from DefaultUserAuthentication is authorized for any action and duration; any
        /// other token is denied.
        /// </summary>
        public Task<AuthorizationResponse> RequestToken(AuthenticationToken authenticationToken, TimeSpan duration, string action) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (authenticationToken is DefaultAuthenticationToken)
            return Task.FromResult(new AuthorizationResponse(AuthorizationResult.Success, new DefaultAuthorizationToken(authenticationToken.Principal)));

          return Task.FromResult(new AuthorizationResponse(AuthorizationResult.AccessDenied, null));
        }

        /// <summary>
        /// The list holds one response whatever the number of actions: success for a local token,
        /// AccessDenied otherwise.
        /// </summary>
        public Task<IReadOnlyList<AuthorizationResponse>> RequestTokens(AuthenticationToken authenticationToken, TimeSpan duration, params string[] actions) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (authenticationToken is DefaultAuthenticationToken)
            return Task.FromResult<IReadOnlyList<AuthorizationResponse>>(
              new List<AuthorizationResponse>(new[] { new AuthorizationResponse(AuthorizationResult.Success, new DefaultAuthorizationToken(authenticationToken.Principal)) }).AsReadOnly());

          return Task.FromResult<IReadOnlyList<AuthorizationResponse>>(
            new List<AuthorizationResponse>(new[] { new AuthorizationResponse(AuthorizationResult.AccessDenied, null) }).AsReadOnly());
        }

        public Task<AuthorizationResponse> RequestRenew(AuthorizationToken authorizationToken, TimeSpan duration, AuthenticationToken authenticationToken) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (authorizationToken == null)
            throw new ArgumentNullException("authorizationToken");

          // Both tokens must come from these local classes for renewal to succeed; the same
          // authorization token is returned.
          if (authenticationToken is DefaultAuthenticationToken && authorizationToken is DefaultAuthorizationToken)
            return Task.FromResult(new AuthorizationResponse(AuthorizationResult.Success, authorizationToken));

          return Task.FromResult(new AuthorizationResponse(AuthorizationResult.AccessDenied, null));
        }

        public Task<IReadOnlyList<AuthorizationResponse>> RequestRenewTokens(IReadOnlyList<AuthorizationToken> authorizationTokens, TimeSpan duration, AuthenticationToken authenticationToken) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (authorizationTokens == null)
            throw new ArgumentNullException("authorizationTokens");

          // Succeeds only when every token is local, returning one success per token in input
          // order; otherwise a single AccessDenied response.
          if (authenticationToken is DefaultAuthenticationToken)
            if (authorizationTokens.All(token => token is DefaultAuthorizationToken))
              return Task.FromResult<IReadOnlyList<AuthorizationResponse>>(
                authorizationTokens.Select(authorizationToken => new AuthorizationResponse(AuthorizationResult.Success, authorizationToken)).ToList().AsReadOnly());

          return Task.FromResult<IReadOnlyList<AuthorizationResponse>>(
            new List<AuthorizationResponse>(new[] { new AuthorizationResponse(AuthorizationResult.AccessDenied, null) }).AsReadOnly());
        }

        public Task<IReadOnlyList<AuthorizationAvailableResponse>> IsAuthorizationAvailable(AuthenticationToken authenticationToken, params string[] actions) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (actions == null)
            throw new ArgumentNullException("actions");

          // Reports every requested action as available, one response per action in input order.
          return Task.FromResult<IReadOnlyList<AuthorizationAvailableResponse>>(
            actions
            .Select(a => new AuthorizationAvailableResponse(a, AuthorizationResult.Success))
            .ToList()
            .AsReadOnly());
        }
      }

      private class DefaultCredentials : ICredentials {
        /// <summary>
        /// No network credentials are supplied for any URI.
        /// </summary>
        public NetworkCredential GetCredential(Uri uri, string authType) {
          return null;
        }
      }

      private class DefaultProfile : IUserProfile {
        public Task<IDictionary<string, string>> GetProfile(AuthenticationToken authenticationToken, string principal, params string[] properties) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (principal == null)
            throw new ArgumentNullException("principal");

          // The profile holds only DisplayName set to the principal, whatever properties were
          // asked for.
          return Task.FromResult<IDictionary<string, string>>(new Dictionary<string, string> { { "DisplayName", principal } });
        }

        public Task<IDictionary<string, IDictionary<string, string>>> GetProfiles(AuthenticationToken authenticationToken, params string[] properties) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          // Lists a single profile, the current Windows user, with that name as display name.
          return Task.FromResult<IDictionary<string, IDictionary<string, string>>>(
            new Dictionary<string, IDictionary<string, string>> { { Environment.UserName, new Dictionary<string, string> { { "DisplayName", Environment.UserName } } } });
        }

        public Task<Uri> GetProfileLink(AuthenticationToken authenticationToken, string principal) {
          if (authenticationToken == null)
            throw new ArgumentNullException("authenticationToken");

          if (principal == null)
            throw new ArgumentNullException("principal");

          // Returns the same fixed Uri for every principal.
          return Task.FromResult(new Uri("http://www.example.com"));
        }
      }
    }
    #endregion

    #region PopupController
    /// <summary>
    /// Lets a PopupViewModel close its popup without referring to the Popup type; ConfigureView
    /// creates one each time the popup opens.
    /// </summary>
    private sealed class PopupController : IPopupController {
      private readonly Popup popup;

      public PopupController(Popup popup) {
        this.popup = popup;
      }

      /// <summary>
      /// Closing means setting IsOpen to false, which also raises the popup's Closed event.
      /// </summary>
      public void Close() {
        this.popup.IsOpen = false;
      }
    }
    #endregion

    #region PublishedMethod
    /// <summary>
    /// Describes one method marked with PublishedMethodAttribute: its MethodInfo, the InvokeIn
    /// context it must run in, and its documentation text.
    /// </summary>
    private sealed class PublishedMethod {
      /// <summary>
      /// Published methods per runtime type, keyed by method signature; built once per type on
      /// first use and shared by all instances of that type.
      /// </summary>
      private static readonly ConcurrentDictionary<Type, Dictionary<string, PublishedMethod>> PublishedMethods = new ConcurrentDictionary<Type, Dictionary<string, PublishedMethod>>();

      public PublishedMethod(MethodInfo method, InvokeIn invokeIn, string documentation) {
        this.Method = method;
        this.InvokeIn = invokeIn;
        this.Documentation = documentation;
      }

      public MethodInfo Method {
        get;
        private set;
      }

      public InvokeIn InvokeIn {
        get;
        private set;
      }

      public string Documentation {
        get;
        private set;
      }

      /// <summary>
      /// Gets the published methods of a target object.
      /// </summary>
      /// <param name="target">The target object.</param>
      /// <returns>The published methods.</returns>
      public static IEnumerable<PublishedMethod> For(object target) {
        // Loads and caches the target type's methods on first use; a null target throws
        // NullReferenceException.
        return PublishedMethods.GetOrAdd(target.GetType(), Load).Values;
      }

      /// <summary>
      /// Gets a published method of a target object by its signature.
      /// </summary>
      /// <param name="publishedMethodSignature">The published method signature.</param>
      /// <param name="target">The target object.</param>
      /// <returns>The published method, or <c>null</c>, if the target has no such method.</returns>
      public static PublishedMethod For(string publishedMethodSignature, object target) {
        // Looks up the signature string produced by GetSignature(true, true), the same form Load
        // uses for its keys, so callers must build signatures the same way.
        return PublishedMethods.GetOrAdd(target.GetType(), Load).GetValueOrDefault(publishedMethodSignature);
      }

      /// <summary>
      /// Binds instance methods to the target and static ones without it; because
      /// throwOnBindFailure is false, a delegate type that does not fit the method gives null
      /// instead of an exception.
      /// </summary>
      public Delegate AsDelegate(Type delegateType, object target) {
        if (!this.Method.IsStatic) {
          return Delegate.CreateDelegate(delegateType, target, this.Method, false);
        }
        return Delegate.CreateDelegate(delegateType, this.Method, false);
      }

      /// <summary>
      /// Public instance methods are always scanned, static ones only for subclasses of App or
      /// Feature.
      /// </summary>
      private static Dictionary<string, PublishedMethod> Load(Type type) {
        var methods = new Dictionary<string, PublishedMethod>();
        var flags = BindingFlags.Instance | BindingFlags.Public;

        // If type is an App or Feature, include static methods
        if (type.IsSubclassOf(typeof(App)) || type.IsSubclassOf(typeof(Feature)))
          flags |= BindingFlags.Static;

        // When two methods produce the same signature string, the one found last keeps the key.
        foreach (var publishedMethod in type
          .GetMethods(flags)
          .Select(method => new { method, attribute = method.GetCustomAttribute<PublishedMethodAttribute>() })
          .Where(a => a.attribute != null)
          .Select(a => new App.PublishedMethod(a.method, a.attribute.InvokeIn, a.attribute.Documentation)))

          methods[publishedMethod.Method.GetSignature(true, true)] = publishedMethod;

        return methods;
      }
    }
    #endregion

    #region RecoveryAndRestart
    /// <summary>
    /// Registers the process for automatic restart and crash recovery with the operating system,
    /// only when its major version is 6 or higher; Dispose undoes the registration.
    /// </summary>
    private sealed class RecoveryAndRestart : IDisposable {
      /// <summary>
      /// The managed callback lives in a static field and the native callback delegate in a static
      /// readonly field, so neither is collected while the operating system holds a pointer to it.
      /// </summary>
      private static Action registeredRecoveryCallback;

      public RecoveryAndRestart(Action recoveryCallback, string restartArgument, TimeSpan recoveryTime) {
        if (recoveryCallback == null)
          throw new ArgumentNullException("recoveryCallback");

        if (restartArgument == null)
          throw new ArgumentNullException("restartArgument");

        if (Environment.OSVersion.Version.Major >= 6) {
          registeredRecoveryCallback = recoveryCallback;
          // restartArgument becomes the command line the operating system passes when it restarts
          // the program.
          Win32.RegisterApplicationRestart(restartArgument, 0);
          // The recovery time becomes the ping interval in milliseconds; e.g. the one minute
          // passed by StartWithRecoveryAndRestart gives 60000.
          Win32.RegisterApplicationRecoveryCallback(StaticApplicationRecoveryCallback, IntPtr.Zero, (uint)recoveryTime.TotalMilliseconds, 0);
        }
      }

      /// <summary>
      /// Unregisters only if this instance registered, so on older systems Dispose does nothing;
      /// the static callback is cleared afterwards.
      /// </summary>
      public void Dispose() {
        if (registeredRecoveryCallback != null) {
          Win32.UnregisterApplicationRestart();
          Win32.UnregisterApplicationRecoveryCallback();
          registeredRecoveryCallback = null;
        }
      }

      /// <summary>
      /// Runs when the operating system starts recovery: unless the user has cancelled, the
      /// registered callback runs, and recovery is reported successful only when it completed
      /// without throwing.
      /// </summary>
      private static readonly Win32.ApplicationRecoveryCallback StaticApplicationRecoveryCallback = state => {
        bool cancelled;
        Win32.ApplicationRecoveryInProgress(out cancelled);

        if (!cancelled) {
          try {
            registeredRecoveryCallback();
          }
          catch {
            cancelled = true;
          }
        }

        Win32.ApplicationRecoveryFinished(!cancelled);
        return 0;
      };

      private static class Win32 {
        [DllImport("kernel32.dll")]
        public static extern int RegisterApplicationRestart([MarshalAs(UnmanagedType.BStr)] string commandLineArgs, uint flags);
        public delegate uint ApplicationRecoveryCallback(IntPtr state);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterApplicationRecoveryCallback(ApplicationRecoveryCallback callback, IntPtr parameter, uint pingInterval, uint flags);
        [DllImport("kernel32.dll")]
        public static extern int ApplicationRecoveryInProgress([MarshalAs(UnmanagedType.Bool)] out bool canceled);
        [DllImport("kernel32.dll")]
        public static extern void ApplicationRecoveryFinished([MarshalAs(UnmanagedType.Bool)] bool success);
        [DllImport("kernel32.dll")]
        public static extern int UnregisterApplicationRecoveryCallback();
        [DllImport("kernel32.dll")]
        public static extern int UnregisterApplicationRestart();
      }
    }
    #endregion

    #region RecoveryStore
    /// <summary>
    /// Registry store for recovery data; Recover tells features whether this process is a restarted
    /// one.
    /// </summary>
    private sealed class RecoveryStore : RegistryKeyValueStore, Fusion.IRecovery {
      public RecoveryStore(string path, bool recover)
        : base(path) {

        this.Recover = recover;
      }

      public bool Recover {
        get;
        private set;
      }
    }
    #endregion

    #region RegistryKeyValueStore
    /// <summary>
    /// Key/value store over one subkey of HKEY_CURRENT_USER, keeping strings as registry values.
    /// The key is opened writable if it exists and created only on the first write, so reading
    /// never creates registry keys.
    /// </summary>
    private class RegistryKeyValueStore : KeyValueStore, IDisposable {
      private readonly string path;
      private RegistryKey registry;

      public RegistryKeyValueStore(string path, IDictionary<string, string> defaults = null) :
        base(defaults) {

        if (path == null)
          throw new ArgumentNullException("path");

        this.path = path;

        try {
          // A failure to open is logged and leaves the key unset, so reads return nothing until a
          // write creates it.
          this.registry = Registry.CurrentUser.OpenSubKey(this.path, true);
        }
        catch(Exception e) {
          Trace.TraceError("Failed to open the registry key '{0}'. {1}", path, e);
        }
      }

      public void Dispose() {
        try {
          if (this.registry != null)
            this.registry.Dispose();
        }
        catch (Exception e) {
          Trace.TraceError("Failed close the registry key. {0}", e);
        }
      }

      /// <summary>Returns the available keys of the key value store.</summary>
      /// <returns>The keys registered to the given key value store.</returns>
      protected override IEnumerable<string> GetKeys() {
        try {
          // The value names under the key become the store's keys; a missing key gives none.
          return this.registry?.GetValueNames() ?? Enumerable.Empty<string>();
        }
        catch(Exception ex) {
          Trace.TraceError("Failed to retrieve registry values. {0}", ex);
        }

        return Enumerable.Empty<string>();
      }

      /// <summary>Gets the value of the specified key.</summary>
      /// <param name="key">The key.</param>
      /// <returns>The value of the key, or <c>null</c>, if the key does not exist.</returns>
      protected override string GetValue(string key) {
        try {
          // Any registry value type is returned through ToString, so a DWORD 1 reads as "1".
          return this.registry?.GetValue(key)?.ToString();
        }
        catch (Exception ex) {
          Trace.TraceError("Failed to retrieve registry value. {0}", ex);
        }

        return null;
      }

      /// <summary>Sets the value of the specified key.</summary>
      /// <param name="key">The key.</param>
      /// <param name="value">The value.</param>
      protected override void SetValue(string key, string value) {
        try {
          EnsureCreated();
          // Values are written as strings and flushed at once; failures are logged rather than
          // thrown, so callers never see a failed write.
          this.registry.SetValue(key, value);
          this.registry.Flush();
        }
        catch (Exception ex) {
          Trace.TraceError("Failed to set registry value. {0}", ex);
        }
      }

      /// <summary>Removes the specified key from the key value store.</summary>
      /// <param name="key">The key.</param>
      protected override void RemoveValue(string key) {
        try {
          EnsureCreated();
          // DeleteValue with false ignores a value that does not exist.
          this.registry.DeleteValue(key, false);
          this.registry.Flush();
        }
        catch (Exception ex) {
          Trace.TraceError("Failed to remove registry value. {0}", ex);
        }
      }

      /// <summary>
      /// CreateSubKey opens the key for writing, creating any missing parts of the path.
      /// </summary>
      private void EnsureCreated() {
        if(this.registry == null) {
          this.registry = Registry.CurrentUser.CreateSubKey(this.path);
        }
      }
    }
    #endregion

    #region SessionStore
    /// <summary>
    /// Registry store for session data, without defaults.
    /// </summary>
    private sealed class SessionStore : RegistryKeyValueStore, Fusion.ISession {
      public SessionStore(string path)
        : base(path) {
      }
    }
    #endregion

    #region SettingsAttribute
    /// <summary>
    /// Describes built-in settings of the application.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class SettingsAttribute : Attribute {
      /// <summary>
      /// Initializes a SettingsAttribute instance with the default settings.
      /// </summary>
      public SettingsAttribute() {
        // Built-in values; an assembly's own attribute starts from them too, with its named
        // arguments replacing individual values. Paths hold symbols expanded later by
        // ExpandSymbols; e.g. SettingsPath becomes "SOFTWARE\MyCompany\MyApp\Settings\" once
        // RegistryPath is expanded.
        this.EnableExceptionHandling = false;
        this.LocalizationMode = LocalizationMode.Normal;
        this.Culture = "en-US";
        this.Theme = "Generic";
        this.EnableMessageLogging = true;
        this.EnableRecoveryAndRestart = true;
        this.EnableSingleInstanceMode = false;
        this.EnableWindowGhosting = true;
        this.EnableFeatureLoadingFromSubfolders = false;
        this.DataFolder = "%localappdata%\\<App.Company>\\<App.Name>";
        this.InitialFolder = "<App.DataFolder>";
        this.FeatureFolder = "Features";
        this.RegistryPath = @"SOFTWARE\<App.Company>\<App.Name>";
        this.SettingsPath = @"<App.RegistryPath>\Settings\";
        this.RecoveryPath = @"<App.RegistryPath>\Recovery\";
        this.SessionPath = @"<App.RegistryPath>\Session\";
        // A non-zero WebBrowserFeatureLevel makes the static constructor write it to the registry
        // under this executable's name; zero skips the write.
        this.WebBrowserFeatureLevel = 11000;
      }

      /// <summary>
      /// Gets or sets a value that determines if exceptions of the application should be handled.
      /// </summary>
      public bool EnableExceptionHandling {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the localization mode of the application.
      /// </summary>
      public LocalizationMode LocalizationMode {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the active culture code of the application.
      /// </summary>
      public string Culture {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the active theme of the application.
      /// </summary>
      public string Theme {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines if published method invocations are logged.
      /// </summary>
      public bool EnableMessageLogging {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether recovery and restart services are used by the application.
      /// </summary>
      public bool EnableRecoveryAndRestart {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines if only a single instance of the application is allowed.
      /// </summary>
      public bool EnableSingleInstanceMode {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether the system ghosts inactive windows of the application.
      /// </summary>
      public bool EnableWindowGhosting {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether features are loaded from subfolders as well.
      /// </summary>
      public bool EnableFeatureLoadingFromSubfolders {
        get;
        set;
      }

      /// <summary>
      /// Gets the path of the application data folder or <c>null</c>, if the application data folder is not used by the application.
      /// </summary>
      /// <value>
      /// The application data path or <c>null</c>.
      /// </value>
      /// <remarks>
      /// The path can be relative or absolute and may include symbols (e.g. "&lt;App.Company&gt;"). The default value for this 
      /// property is "%localappdata%\&lt;App.Company&gt;\&lt;App.Name&gt;", i.e. the application data folder of the current user is located
      /// under the local application data folder of the operating system.
      /// </remarks>
      public string DataFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets the path of the initial folder of the application, or <c>null</c>, if the process current directory should not be changed.
      /// </summary>
      public string InitialFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets the path to features folder or <c>null</c>, if the default feature loading should be disabled.
      /// </summary>
      /// <remarks>
      /// The property can contain a relative path or an absolute path, and it also can have symbols
      /// ("&lt;App.Company&gt;", etc.). The default value is "Features". A relative value is relative to
      /// the application folder.
      /// </remarks>
      public string FeatureFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets the Windows Registry path for storing user and application specific data. The path must contain
      /// only relative path to the CURRENT_USER hive, not including the hive name.
      /// </summary>
      /// <remarks>
      /// <para>
      /// The property can contain symbols ("&lt;App.Company&gt;", etc.). The default value is
      /// "SOFTWARE\&lt;App.Company&gt;\&lt;App.Name&gt;" i.e. includes the Company and Name properties.
      /// This value is appended to "HKEY_CURRENT_USER\".
      /// </para>
      /// <para>
      /// A null value indicates that Windows Registry is not available.
      /// </para>
      /// </remarks>
      public string RegistryPath {
        get;
        set;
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
      public string SettingsPath {
        get;
        set;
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
      public string RecoveryPath {
        get;
        set;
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
      public string SessionPath {
        get;
        set;
      }

      /// <summary>
      /// Gets the web browser feature control level of the application.
      /// </summary>
      public int WebBrowserFeatureLevel {
        get;
        set;
      }
    }
    #endregion

    #region SettingsOverrides
    /// <summary>
    /// Defines the overridable settings of the application.
    /// </summary>
    public sealed class SettingsOverrides {
      /// <summary>
      /// Gets or sets a value that determines if exceptions of the application should be handled.
      /// </summary>
      /// <value>
      /// <c>true</c>, if exceptions of the application should be handled; otherwise, <c>false</c>.
      /// </value>
      public bool? EnableExceptionHandling {
        // Every property here is nullable; null leaves the matching runtime setting unchanged.
        get;
        set;
      }

      /// <summary>
      /// Gets or sets true is the application message logging is enabled.
      /// </summary>
      public bool? EnableMessageLogging {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether recovery and restart services are used by the application.
      /// </summary>
      /// <value>
      /// <c>true</c>, if recovery and restart serves are used by the application; otherwise, <c>false</c>.
      /// </value>
      public bool? EnableRecoveryAndRestart {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines if the application should support only a single instance of the application.
      /// </summary>
      public bool? EnableSingleInstanceMode {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether the system “ghost” windows for inactive windows of the application.
      /// </summary>
      /// <value>
      /// <c>true</c>, if the system should ghost inactive windows of the application; otherwise, <c>false</c>.
      /// </value>
      public bool? EnableWindowGhosting {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines whether feature loading from subfolders is enabled.
      /// </summary>
      /// <value>
      /// true if enabled, otherwise false.
      /// </value>
      public bool? EnableFeatureLoadingFromSubfolders {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the active culture code (e.g. "en-US") of the application. The culture code must follow the SIL ISO 639-3 and ISO 3166-2 standards.
      /// </summary>
      public string Culture {
        get;
        set;
      }

      /// <summary>
      /// Gets the path of the application data folder or <c>null</c>, if the application data folder is not used by the application.
      /// </summary>
      /// <value>
      /// The application data path or <c>null</c>.
      /// </value>
      /// <remarks>
      /// The path can be relative or absolute and may include symbols (e.g. "&lt;App.Company&gt;"). The default value for this 
      /// property is "%localappdata%\&lt;App.Company&gt;\&lt;App.Name&gt;", i.e. the application data folder of the current user is located
      /// under the local application data folder of the operating system.
      /// </remarks>
      public string DataFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets the path of the initial folder of the application, or <c>null</c>, if the process current directory should not be changed.
      /// </summary>
      public string InitialFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets the path to features folder or <c>null</c>, if the default feature loading should be disabled.
      /// </summary>
      /// <value>
      /// The path to features folder or <c>null</c>.
      /// </value>
      /// <remarks>
      /// The property can contain a relative path or an absolute path, and it also can have symbols
      /// ("&lt;App.Company&gt;", etc.). The default value is "Features". A relative value is relative to
      /// the application folder.
      /// </remarks>
      public string FeatureFolder {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value that determines the localization mode of the application.
      /// </summary>
      /// <value>
      /// The localization mode of the application.
      /// </value>
      public LocalizationMode? LocalizationMode {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the active theme of the application.
      /// </summary>
      /// <value>
      /// The theme of the application.
      /// </value>
      /// <remarks>
      /// "Generic" is the default theme.
      /// </remarks>
      public string Theme {
        get;
        set;
      }

      /// <summary>
      /// Gets the Windows Registry path for storing user and application specific data. The path must contain
      /// only relative path to the CURRENT_USER hive, not including the hive name.
      /// </summary>
      /// <remarks>
      /// <para>
      /// The property can contain symbols ("&lt;App.Company&gt;", etc.). The default value is
      /// "SOFTWARE\&lt;App.Company&gt;\&lt;App.Name&gt;" i.e. includes the Company and Name properties.
      /// This value is appended to "HKEY_CURRENT_USER\".
      /// </para>
      /// <para>
      /// A null value indicates that Windows Registry is not available.
      /// </para>
      /// </remarks>
      public string RegistryPath {
        get;
        set;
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
      public string SettingsPath {
        get;
        set;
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
      public string RecoveryPath {
        get;
        set;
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
      public string SessionPath {
        get;
        set;
      }
    }
    #endregion

    #region SettingsStore
    /// <summary>
    /// Typed view of the settings store: each getter reads the string stored under the property's
    /// name and parses it, passing the current RuntimeSettings value as the fallback, and each
    /// setter stores the value's string form.
    /// </summary>
    private sealed class SettingsStore : RegistryKeyValueStore, Fusion.ISettings {
      public SettingsStore(string path, IDictionary<string, string> defaults)
        : base(path, defaults) {
      }

      public bool EnableExceptionHandling {
        get {
          return Extensions.ParseAsBoolean(this["EnableExceptionHandling"], App.RuntimeSettings.EnableExceptionHandling);
        }
        set {
          // Booleans are stored as "True" or "False", as produced by bool.ToString.
          this["EnableExceptionHandling"] = value.ToString();
        }
      }

      public LocalizationMode LocalizationMode {
        get {
          return Extensions.ParseAsEnum(this["LocalizationMode"], App.RuntimeSettings.LocalizationMode);
        }
        set {
          this["LocalizationMode"] = value.ToString();
        }
      }

      public string Culture {
        get {
          // A missing key falls back to the runtime culture.
          return this["Culture"] ?? App.RuntimeSettings.Culture;
        }
        set {
          this["Culture"] = value;
        }
      }

      public string Theme {
        get {
          return this["Theme"] ?? App.RuntimeSettings.Theme;
        }
        set {
          this["Theme"] = value;
        }
      }

      public bool EnableMessageLogging {
        get {
          return Extensions.ParseAsBoolean(this["EnableMessageLogging"], App.RuntimeSettings.EnableMessageLogging);
        }
        set {
          this["EnableMessageLogging"] = value.ToString();
        }
      }

      public bool EnableRecoveryAndRestart {
        get {
          return Extensions.ParseAsBoolean(this["EnableRecoveryAndRestart"], App.RuntimeSettings.EnableRecoveryAndRestart);
        }
        set {
          this["EnableRecoveryAndRestart"] = value.ToString();
        }
      }

      public bool EnableSingleInstanceMode {
        get {
          return Extensions.ParseAsBoolean(this["EnableSingleInstanceMode"], App.RuntimeSettings.EnableSingleInstanceMode);
        }
        set {
          this["EnableSingleInstanceMode"] = value.ToString();
        }
      }

      public bool EnableWindowGhosting {
        get {
          return Extensions.ParseAsBoolean(this["EnableWindowGhosting"], App.RuntimeSettings.EnableWindowGhosting);
        }
        set {
          this["EnableWindowGhosting"] = value.ToString();
        }
      }

      public bool EnableFeatureLoadingFromSubfolders {
        get {
          return Extensions.ParseAsBoolean(this["EnableFeatureLoadingFromSubfolders"], App.RuntimeSettings.EnableFeatureLoadingFromSubfolders);
        }
        set {
          this["EnableFeatureLoadingFromSubfolders"] = value.ToString();
        }
      }

      /// <summary>
      /// Gets or sets path to features folder or <c>null</c>, if the default feature loading should be disabled.
      /// </summary>
      /// <remarks>
      /// The property can contain a relative path or an absolute path, and it also can have symbols
      /// ("&lt;App.Company&gt;", etc.). The default value is "Features". A relative value is relative to
      /// the application folder.
      /// </remarks>
      public string FeatureFolder {
        get {
          return this["FeatureFolder"] ?? App.RuntimeSettings.FeatureFolder;
        }
        set {
          this["FeatureFolder"] = value;
        }
      }
    }
    #endregion

    #region SingleInstanceActivator
    /// <summary>
    /// Published by the instance that owns the mutex; a later instance calls Activate remotely to
    /// hand over its arguments.
    /// </summary>
    private sealed class SingleInstanceActivator : RemoteObject {
      public void Activate(string[] commandLineArguments) {
        // Running is queued on the dispatcher rather than called directly; once shutdown has begun
        // the arguments are dropped.
        if (!App.Current.Dispatcher.HasShutdownStarted)
          App.Current.Dispatcher.InvokeAsync(() => App.Current.Running(commandLineArguments));
      }
    }
    #endregion

    #region WindowController
    /// <summary>
    /// Window facade handed to a WindowViewModel when its window loads; IsOpen turns false when the
    /// window closes.
    /// </summary>
    private sealed class WindowController : IWindowController {
      private readonly Window window;

      public WindowController(Window window) {
        this.window = window;
        this.IsOpen = true;
        this.window.Closed += OnWindowClosed;
        // Off-screen protection is enabled for every controlled window.
        WindowHelper.EnableOffScreenProtection(this.window);
      }

      public bool IsOpen {
        get;
        private set;
      }

      public double Left {
        get {
          return this.window.Left;
        }
        set {
          this.window.Left = value;
        }
      }

      public double Top {
        get {
          return this.window.Top;
        }
        set {
          this.window.Top = value;
        }
      }

      /// <summary>
      /// Width and Height read the rendered ActualWidth and ActualHeight but set the requested
      /// Width and Height, so a value read right after setting may differ until layout has run.
      /// </summary>
      public double Width {
        get {
          return this.window.ActualWidth;
        }
        set {
          this.window.Width = value;
        }
      }

      public double Height {
        get {
          return this.window.ActualHeight;
        }
        set {
          this.window.Height = value;
        }
      }

      /// <summary>
      /// Activating also rechecks whether the window sits off screen.
      /// </summary>
      public void Activate() {
        this.window.Activate();
        WindowHelper.CheckOffScreen(this.window);
      }

      public void BringToTop() {
        this.window.GlobalActivate();
      }

      public void Close() {
        this.window.Close();
      }

      /// <summary>
      /// Stores the result where GetDialogResult reads it, so the caller of ShowDialog receives it.
      /// </summary>
      public void Close(object dialogResult) {
        UI.Extensions.SetDialogResult(this.window, dialogResult);
        this.window.Close();
      }

      public void UpdateLayout() {
        this.window.UpdateLayout();
        WindowHelper.CheckOffScreen(this.window);
      }

      /// <summary>
      /// Unsubscribes itself so the window no longer references the controller after closing.
      /// </summary>
      private void OnWindowClosed(object sender, EventArgs eventArgs) {
        IsOpen = false;
        this.window.Closed -= OnWindowClosed;
      }
    }
    #endregion
  }
}
