/*
 * Dispatches published methods, the App's way of making cross-feature calls. A call is matched by
 * signature against the App, every feature and every live view model in that order, and each match
 * runs in the context its PublishedMethodAttribute names: the thread pool, the domain logic
 * thread, the UI dispatcher, or directly on the caller. The dispatchers are lazy iterators
 * yielding one task per match; callers either wait for all of them or take only the first. With
 * message logging on, every call and every unmatched signature is logged.
 */
namespace Fusion {
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Markup;
  using System.Windows.Threading;
  using Microsoft.Win32;
  using Utils;

  public abstract partial class App {
    #region Public API
    /// <summary>
    /// Waits until the application’s main thread becomes idle.
    /// </summary>
    /// <returns>A task that completes when the main thread has processed pending work.</returns>
    public async Task Idle() {
      // ApplicationIdle ranks below input and render priorities, so the empty action runs only
      // after higher-priority dispatcher work already queued, such as layout and rendering.
      await this.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle);
    }
    #endregion

    #region Published Method Support
    /// <summary>
    /// One tuple per published method and target: target name, signature, invocation context and
    /// documentation.
    /// </summary>
    internal IEnumerable<Tuple<string, string, string, string>> PublishedMethods {
      get {
        foreach (var target in this.GetPublishedMethodTargets()) {
          foreach (var publishedMethod in PublishedMethod.For(target)) {
            yield return Tuple.Create(target.ToString(), publishedMethod.Method.GetSignature(true, true), publishedMethod.InvokeIn.ToString(), publishedMethod.Documentation);
          }
        }
      }
    }

    internal IEnumerable<Tuple<DateTime, string, string, string, string>> PublishedMethodLog {
      get {
        return this.publishedMethodLog;
      }
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <param name="publishedMethodSignature">The published method signature.</param>
    /// <param name="arguments">The published method arguments.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <remarks>
    /// Use <see cref="Invoke(string, object[])" /> to programmatically invoke a published method in the App, its features and current ViewModels. If a
    /// specific published method cannot be found in a particular target object, Invoke ignores the object and continues to the next one.
    /// </remarks>
    [Obsolete("This method is intended only for native interop. Use Host.Invoke() to invoke published methods.")]
    public static Task Invoke(string publishedMethodSignature, params object[] arguments) {
      if(publishedMethodSignature == null)
        throw new ArgumentNullException("publishedMethodSignature");

      // Without an App a completed task is returned instead of an exception; every matching target
      // is invoked with the same argument array.
      return Current != null ? (Task)Task.WhenAll(Current.InvokePublishedMethod("Native interop API", publishedMethodSignature, arguments)) : Task.FromResult(false);
    }

    /// <summary>
    /// Invokes a published method in the App, its features and current ViewModels.
    /// </summary>
    /// <typeparam name="T">The expected type of the invocation result.</typeparam>
    /// <param name="publishedMethodSignature">The published method signature.</param>
    /// <param name="arguments">The published method arguments.</param>
    /// <returns>A task that can be used to track the invocation.</returns>
    /// <remarks>
    /// Use <see cref="Invoke(string, object[])" /> to programmatically invoke a published method in the App, its features and current ViewModels. If a
    /// specific published method cannot be found in a particular target object, Invoke ignores the object and continues to the next one.
    /// </remarks>
    [Obsolete("This method is intended only for native interop. Use Host.Invoke() to invoke published methods.")]
    public static Task<T> Invoke<T>(string publishedMethodSignature, params object[] arguments) {
      if (publishedMethodSignature == null)
        throw new ArgumentNullException("publishedMethodSignature");

      if (Current != null) {
        // Only the first matching target is invoked, since FirstOrDefault stops the lazy dispatch;
        // its boxed result is cast to T in the continuation, so a wrong type faults the returned
        // task.
        var target = Current.InvokePublishedMethod("Native interop API", publishedMethodSignature, arguments).FirstOrDefault();

        if (target != null)
          return target.ContinueWith(t => (T)t.Result);
      }

      return Task.FromResult(default(T));
    }

    private IEnumerable<object> GetPublishedMethodTargets() {
      // Targets come in order App, features, live view models. The view model lock stays held
      // while the caller processes each yielded view model and is released when enumeration ends
      // or the enumerator is disposed.
      yield return this;

      foreach (var feature in this.Features)
        yield return feature;

      lock (this.viewModels) {
        foreach (var viewModel in this.GetViewModels())
          yield return viewModel;
      }
    }

    private void WritePublishedMethod(string source, string target, string method, string context) {
      // The entry is added asynchronously on the dispatcher, so the observable log only changes on
      // the UI thread and callers on other threads do not wait.
      this.Dispatcher.InvokeAsync(() => this.publishedMethodLog.Add(Tuple.Create(DateTime.Now, source, target, method, context)));
    }

    private IEnumerable<Task<object>> InvokePublishedMethod(object source, string signature, object[] arguments) {
      var publishedMethodFound = false;

      foreach (var target in this.GetPublishedMethodTargets()) {
        // A target without a method of exactly this signature is skipped.
        var publishedMethod = PublishedMethod.For(signature, target);

        if (publishedMethod != null) {
          if (RuntimeSettings.EnableMessageLogging)
            this.WritePublishedMethod(source.ToString(), target.ToString(), signature, publishedMethod.InvokeIn.ToString());

          switch (publishedMethod.InvokeIn) {
            case InvokeIn.Background:
              // Background calls run on the thread pool; an exception, wrapped by reflection in
              // TargetInvocationException, faults the task.
              yield return Task.Run(() => publishedMethod.Method.Invoke(target, arguments));
              break;
            case InvokeIn.DomainLogic:
              yield return InvokeDomainLogic(() => publishedMethod.Method.Invoke(target, arguments));
              break;
            case InvokeIn.UI:
              yield return this.Dispatcher.InvokeAsync(() => publishedMethod.Method.Invoke(target, arguments)).Task;
              break;
            default:
              // Default-context methods run right here during enumeration, so an exception
              // propagates to the enumerating caller instead of being captured in a task.
              yield return Task.FromResult(publishedMethod.Method.Invoke(target, arguments));
              break;
          }

          publishedMethodFound = true;
        }
      }

      // Reached only when the caller enumerates to the end; with no match that always happens, so
      // a miss is logged for first-result callers too.
      if (RuntimeSettings.EnableMessageLogging && !publishedMethodFound) {
        this.WritePublishedMethod(source.ToString(), string.Empty, signature, string.Empty);
        Trace.TraceInformation("[{0}] No handler for the published method '{1}'.", source, signature);
      }
    }

    private IEnumerable<Task> InvokePublishedMethod<TPublishedMethodDelegate>(object source, Action<TPublishedMethodDelegate> invokeMethod) where TPublishedMethodDelegate : class {
      var delegateType = typeof(TPublishedMethodDelegate);
      // The delegate type's signature must equal the string Load computed for the method; this is
      // how a delegate type names the method to call.
      var signature = delegateType.GetSignature(true, true);
      var publishedMethodFound = false;

      foreach (var target in this.GetPublishedMethodTargets()) {
        var publishedMethod = PublishedMethod.For(signature, target);

        if (publishedMethod != null) {
          // A method found by signature that still cannot bind to the delegate type is skipped and
          // does not count as found.
          var methodDelegate = publishedMethod.AsDelegate(delegateType, target) as TPublishedMethodDelegate;

          if (methodDelegate != null) {
            if (RuntimeSettings.EnableMessageLogging)
              this.WritePublishedMethod(source.ToString(), target.ToString(), signature, publishedMethod.InvokeIn.ToString());

            switch (publishedMethod.InvokeIn) {
              case InvokeIn.Background:
                yield return Task.Run(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.DomainLogic:
                yield return InvokeDomainLogic(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.UI:
                yield return this.Dispatcher.InvokeAsync(() => invokeMethod(methodDelegate)).Task;
                break;
              default:
                // Default-context calls run synchronously and yield no task, so Task.WhenAll has
                // nothing to wait for and an exception reaches the caller directly.
                invokeMethod(methodDelegate);
                break;
            }

            publishedMethodFound = true;
          }
        }
      }

      if (RuntimeSettings.EnableMessageLogging && !publishedMethodFound) {
        this.WritePublishedMethod(source.ToString(), string.Empty, signature, string.Empty);
        Trace.TraceInformation("[{0}] No handler for the published method '{1}'.", source, signature);
      }
    }

    private IEnumerable<Task> InvokePublishedMethod<TPublishedMethodDelegate>(object source, Func<TPublishedMethodDelegate, Task> invokeMethod) where TPublishedMethodDelegate : class {
      var delegateType = typeof(TPublishedMethodDelegate);
      var signature = delegateType.GetSignature(true, true);
      var publishedMethodFound = false;

      foreach (var target in this.GetPublishedMethodTargets()) {
        var publishedMethod = PublishedMethod.For(signature, target);

        if (publishedMethod != null) {
          var methodDelegate = publishedMethod.AsDelegate(delegateType, target) as TPublishedMethodDelegate;

          if (methodDelegate != null) {
            if (RuntimeSettings.EnableMessageLogging)
              this.WritePublishedMethod(source.ToString(), target.ToString(), signature, publishedMethod.InvokeIn.ToString());

            switch (publishedMethod.InvokeIn) {
              case InvokeIn.Background:
                yield return Task.Run(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.DomainLogic:
                // Task.Run unwraps the task that comes back through Send, so the yielded task
                // completes when the published method's own task does; the blocking Send runs on a
                // pool thread instead of the caller's.
                yield return Task.Run(() => DomainLogicThread.Send(() => invokeMethod(methodDelegate)));
                break;
              case InvokeIn.UI:
                // Dispatcher.Invoke likewise returns the method's task, which Task.Run unwraps;
                // the pool thread, not the caller, waits for the dispatcher.
                yield return Task.Run(() => this.Dispatcher.Invoke(() => invokeMethod(methodDelegate)));
                break;
              default:
                // Default-context methods are called directly and their own task is yielded.
                yield return invokeMethod(methodDelegate);
                break;
            }

            publishedMethodFound = true;
          }
        }
      }

      if (RuntimeSettings.EnableMessageLogging && !publishedMethodFound) {
        this.WritePublishedMethod(source.ToString(), string.Empty, signature, string.Empty);
        Trace.TraceInformation("[{0}] No handler for the published method '{1}'.", source, signature);
      }
    }

    private IEnumerable<Task<TResult>> InvokePublishedMethod<TPublishedMethodDelegate, TResult>(object source, Func<TPublishedMethodDelegate, TResult> invokeMethod) where TPublishedMethodDelegate : class {
      var delegateType = typeof(TPublishedMethodDelegate);
      var signature = delegateType.GetSignature(true, true);
      var publishedMethodFound = false;

      foreach (var target in this.GetPublishedMethodTargets()) {
        var publishedMethod = PublishedMethod.For(signature, target);

        if (publishedMethod != null) {
          var methodDelegate = publishedMethod.AsDelegate(delegateType, target) as TPublishedMethodDelegate;

          if (methodDelegate != null) {
            if (RuntimeSettings.EnableMessageLogging)
              this.WritePublishedMethod(source.ToString(), target.ToString(), signature, publishedMethod.InvokeIn.ToString());

            switch (publishedMethod.InvokeIn) {
              case InvokeIn.Background:
                yield return Task.Run(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.DomainLogic:
                // Plain results use the task-returning InvokeDomainLogic and InvokeAsync here, so
                // nothing needs unwrapping.
                yield return InvokeDomainLogic(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.UI:
                yield return this.Dispatcher.InvokeAsync(() => invokeMethod(methodDelegate)).Task;
                break;
              default:
                yield return Task.FromResult(invokeMethod(methodDelegate));
                break;
            }

            publishedMethodFound = true;
          }
        }
      }

      if (RuntimeSettings.EnableMessageLogging && !publishedMethodFound) {
        this.WritePublishedMethod(source.ToString(), string.Empty, signature, string.Empty);
        Trace.TraceInformation("[{0}] No handler for the published method '{1}'.", source, signature);
      }
    }

    private IEnumerable<Task<TResult>> InvokePublishedMethod<TPublishedMethodDelegate, TResult>(object source, Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod) where TPublishedMethodDelegate : class {
      var delegateType = typeof(TPublishedMethodDelegate);
      var signature = delegateType.GetSignature(true, true);
      var publishedMethodFound = false;

      foreach (var target in this.GetPublishedMethodTargets()) {
        var publishedMethod = PublishedMethod.For(signature, target);

        if (publishedMethod != null) {
          var methodDelegate = publishedMethod.AsDelegate(delegateType, target) as TPublishedMethodDelegate;

          if (methodDelegate != null) {
            if (RuntimeSettings.EnableMessageLogging)
              this.WritePublishedMethod(source.ToString(), target.ToString(), signature, publishedMethod.InvokeIn.ToString());

            switch (publishedMethod.InvokeIn) {
              case InvokeIn.Background:
                yield return Task.Run(() => invokeMethod(methodDelegate));
                break;
              case InvokeIn.DomainLogic:
                // Same unwrapping as in the Task overload, now producing Task<TResult>.
                yield return Task.Run(() => DomainLogicThread.Send(() => invokeMethod(methodDelegate)));
                break;
              case InvokeIn.UI:
                yield return Task.Run(() => this.Dispatcher.Invoke(() => invokeMethod(methodDelegate)));
                break;
              default:
                yield return invokeMethod(methodDelegate);
                break;
            }

            publishedMethodFound = true;
          }
        }
      }

      if (RuntimeSettings.EnableMessageLogging && !publishedMethodFound) {
        this.WritePublishedMethod(source.ToString(), string.Empty, signature, string.Empty);
        Trace.TraceInformation("[{0}] No handler for the published method '{1}'.", source, signature);
      }
    }
    #endregion
  }
}
