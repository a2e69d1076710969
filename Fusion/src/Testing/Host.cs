/*
 * Provides a test double for IHost. Each host operation is routed to a public delegate field that
 * a test can assign. When that field is null, the operation does nothing, or runs domain logic
 * directly, and returns a completed task. For published-method calls, a nested wrapper builds a
 * delegate of the requested type at runtime. Its body packs the arguments into an object array and
 * forwards them, with the delegate type, to Invoke or InvokeWithResult, so a test sees every
 * published call as a (Type, object[]) pair. Diagnostics calls are forwarded the same way through
 * HostDiagnostics.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Fusion.Testing
{
   /// <summary>
   /// Host that exists only for testing. It provides support for testing logic that use
   /// invoke, for example for the purposes of publishing events.
   /// </summary>
   public class Host : IHost
   {
      #region InvokeWrapper

      /// <summary>
      /// Builds an instance of TDelegate bound to one of its private OnInvoke methods, chosen by
      /// the delegate's parameter count and by whether it returns void. It keeps the host rather
      /// than its delegates, so host.Invoke and host.InvokeWithResult are read each time the built
      /// delegate is called. A test can therefore reassign them after the delegate exists.
      /// </summary>
      private sealed class InvokeWrapper<TDelegate>
         where TDelegate : class
      {
         private readonly Host host;

         public InvokeWrapper(Host host)
         {
            this.host = host;
         }

         /// <summary>
         /// Reads the signature of TDelegate's Invoke method to pick a matching method. For
         /// Action&lt;string, int&gt;, parameterTypes is [string, int] and the return type is void,
         /// so OnInvoke2 is closed as OnInvoke2&lt;string, int&gt;. For Func&lt;int, bool&gt;,
         /// OnInvokeWithResult1 is closed as OnInvokeWithResult1&lt;bool, int&gt;. Only parameter
         /// counts from 0 to 9 have a matching method below.
         /// </summary>
         public TDelegate CreateDelegate()
         {
            var type = typeof(TDelegate);
            // TDelegate is only constrained to class, so this lookup assumes a delegate type,
            // whose Invoke method carries the signature.
            var invokeMethod = type.GetMethod("Invoke");

            var parameterTypes = invokeMethod.GetParameters().Select(i => i.ParameterType).ToArray();
            var returnType = invokeMethod.ReturnType;

            MethodInfo methodInfo;

            if (invokeMethod.ReturnType == typeof(void))
            {
               // GetType() is the closed wrapper type. NonPublic | Instance is required because
               // the OnInvoke methods are private instance methods.
               methodInfo = GetType().GetMethod("OnInvoke" + parameterTypes.Length, BindingFlags.NonPublic | BindingFlags.Instance);

               // OnInvoke0 has no type parameters, so a zero-argument delegate skips this step.
               // Every other count is closed over the delegate's parameter types in order.
               if (methodInfo.IsGenericMethodDefinition)
               {
                  methodInfo = methodInfo.MakeGenericMethod(parameterTypes);
               }
            }
            else
            {
               methodInfo = GetType().GetMethod("OnInvokeWithResult" + parameterTypes.Length, BindingFlags.NonPublic | BindingFlags.Instance);

               if (methodInfo.IsGenericMethodDefinition)
               {
                  // The return type goes first because each OnInvokeWithResult method declares R
                  // before the argument type parameters.
                  methodInfo = methodInfo.MakeGenericMethod(new[] { returnType }.Concat(parameterTypes).ToArray());
               }
            }

            // Binds the closed method to this wrapper instance as its target. CreateDelegate
            // throws if the chosen method's signature does not match TDelegate.
            return Delegate.CreateDelegate(type, this, methodInfo) as TDelegate;
         }

         #region OnInvoke() Implementation. Sadly, we need an implementation per number of type parameters.

         /// <summary>
         /// Each OnInvoke method boxes its arguments into an array in declaration order. It passes
         /// typeof(TDelegate) so the test can tell which published method was called.
         /// </summary>
         private void OnInvoke0()
         {
            host.Invoke(typeof(TDelegate), new object[0]);
         }
         private void OnInvoke1<T>(T arg)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg });
         }
         private void OnInvoke2<T1, T2>(T1 arg1, T2 arg2)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2 });
         }
         private void OnInvoke3<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3 });
         }
         private void OnInvoke4<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4 });
         }
         private void OnInvoke5<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5 });
         }
         private void OnInvoke6<T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6 });
         }
         private void OnInvoke7<T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7 });
         }
         private void OnInvoke8<T1, T2, T3, T4, T5, T6, T7, T8>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8 });
         }
         private void OnInvoke9<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9 });
         }
         /// <summary>
         /// The object returned by InvokeWithResult is cast to R. A null result with a value-type R
         /// throws on unboxing, and a result of another type throws InvalidCastException.
         /// </summary>
         private R OnInvokeWithResult0<R>()
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[0]);
         }
         private R OnInvokeWithResult1<R, T>(T arg)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg });
         }
         private R OnInvokeWithResult2<R, T1, T2>(T1 arg1, T2 arg2)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2 });
         }
         private R OnInvokeWithResult3<R, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3 });
         }
         private R OnInvokeWithResult4<R, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4 });
         }
         private R OnInvokeWithResult5<R, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5 });
         }
         private R OnInvokeWithResult6<R, T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6 });
         }
         private R OnInvokeWithResult7<R, T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7 });
         }
         private R OnInvokeWithResult8<R, T1, T2, T3, T4, T5, T6, T7, T8>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8 });
         }
         private R OnInvokeWithResult9<R, T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9)
         {
            return (R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9 });
         }

         #endregion
      }

      #endregion
      #region AsyncInvokeWrapper

      /// <summary>
      /// Same delegate construction as InvokeWrapper, for delegates returning Task or
      /// Task&lt;T&gt;. The host delegate runs synchronously and the returned task is already
      /// completed, so awaiting code continues without yielding.
      /// </summary>
      private sealed class AsyncInvokeWrapper<TDelegate>
         where TDelegate : class
      {
         private readonly Host host;

         public AsyncInvokeWrapper(Host host)
         {
            this.host = host;
         }

         public TDelegate CreateDelegate()
         {
            var type = typeof(TDelegate);
            var invokeMethod = type.GetMethod("Invoke");

            var parameterTypes = invokeMethod.GetParameters().Select(i => i.ParameterType).ToArray();
            var returnType = invokeMethod.ReturnType;

            MethodInfo methodInfo;

            // Any return type other than exactly Task is treated as Task<T>, and its single
            // generic argument becomes R below. For example, Func<string, Task<int>> closes
            // OnInvokeWithResult1<int, string>.
            if (invokeMethod.ReturnType == typeof(Task))
            {
               methodInfo = GetType().GetMethod("OnInvoke" + parameterTypes.Length, BindingFlags.NonPublic | BindingFlags.Instance);

               if (methodInfo.IsGenericMethodDefinition)
               {
                  methodInfo = methodInfo.MakeGenericMethod(parameterTypes);
               }
            }
            else
            {
               methodInfo = GetType().GetMethod("OnInvokeWithResult" + parameterTypes.Length, BindingFlags.NonPublic | BindingFlags.Instance);

               if (methodInfo.IsGenericMethodDefinition)
               {
                  methodInfo = methodInfo.MakeGenericMethod(new[] { returnType.GetGenericArguments()[0] }.Concat(parameterTypes).ToArray());
               }
            }

            return Delegate.CreateDelegate(type, this, methodInfo) as TDelegate;
         }

         #region OnInvoke() Implementation. Sadly, we need an implementation per number of type parameters.

         private Task OnInvoke0()
         {
            host.Invoke(typeof(TDelegate), new object[0]);
            // The Task<int> from FromResult is already completed and is returned as a plain Task,
            // since there is no result to carry.
            return Task.FromResult(0);
         }
         private Task OnInvoke1<T>(T arg)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg });
            return Task.FromResult(0);
         }
         private Task OnInvoke2<T1, T2>(T1 arg1, T2 arg2)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2 });
            return Task.FromResult(0);
         }
         private Task OnInvoke3<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3 });
            return Task.FromResult(0);
         }
         private Task OnInvoke4<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4 });
            return Task.FromResult(0);
         }
         private Task OnInvoke5<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5 });
            return Task.FromResult(0);
         }
         private Task OnInvoke6<T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6 });
            return Task.FromResult(0);
         }
         private Task OnInvoke7<T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7 });
            return Task.FromResult(0);
         }
         private Task OnInvoke8<T1, T2, T3, T4, T5, T6, T7, T8>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8 });
            return Task.FromResult(0);
         }
         private Task OnInvoke9<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9)
         {
            host.Invoke(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9 });
            return Task.FromResult(0);
         }
         private Task<R> OnInvokeWithResult0<R>()
         {
            // The host call and the cast run before the task is created. An exception there is
            // thrown directly from the delegate call instead of being stored in a faulted task.
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[0]));
         }
         private Task<R> OnInvokeWithResult1<R, T>(T arg)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg }));
         }
         private Task<R> OnInvokeWithResult2<R, T1, T2>(T1 arg1, T2 arg2)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2 }));
         }
         private Task<R> OnInvokeWithResult3<R, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3 }));
         }
         private Task<R> OnInvokeWithResult4<R, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4 }));
         }
         private Task<R> OnInvokeWithResult5<R, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5 }));
         }
         private Task<R> OnInvokeWithResult6<R, T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6 }));
         }
         private Task<R> OnInvokeWithResult7<R, T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7 }));
         }
         private Task<R> OnInvokeWithResult8<R, T1, T2, T3, T4, T5, T6, T7, T8>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8 }));
         }
         private Task<R> OnInvokeWithResult9<R, T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9)
         {
            return Task.FromResult((R)host.InvokeWithResult(typeof(TDelegate), new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9 }));
         }

         #endregion
      }

      #endregion

      /// <summary>
      /// Public hooks a test assigns to observe or stub host operations. Each is read when the
      /// matching IHost member runs, so it can be set or changed after construction.
      /// </summary>
      public Action<Type, object[]> Invoke;
      public Func<Type, object[], object> InvokeWithResult;
      public Action<Action> InvokeDomainLogic;
      public Func<Func<object>, object> InvokeDomainLogicWithResult;
      public Action<RemoteObject> StartExternalService;
      public Action<string, string[]> StartExternalProgram;
      public Action Shutdown;
      public Action Restart;

      public Host()
      {
         Diagnostics = new HostDiagnostics();
         UI = new HostUI();
         User = new HostUser();
         Settings = new Settings();
         Recovery = new Recovery();
         Session = new Session();

         // Both folders default to the process working directory, so a test that writes files uses
         // it unless it sets these properties.
         DataFolder = Environment.CurrentDirectory;
         TempFolder = Environment.CurrentDirectory;
      }

      public HostDiagnostics Diagnostics { get; set; }
      public HostUI UI { get; set; }
      public HostUser User { get; set; }


      #region IHost

      /// <summary>
      /// Explicit interface members return the concrete objects. Tests use the concrete types with
      /// their assignable delegate fields, while callers through IHost see only the interfaces.
      /// </summary>
      IHostDiagnostics IHost.Diagnostics
      {
         get { return Diagnostics; }
      }

      IHostUI IHost.UI
      {
         get { return UI; }
      }

      IHostUser IHost.User
      {
         get { return User; }
      }

      /// <summary>
      /// Set once in the constructor; the private setters keep tests from replacing these
      /// instances.
      /// </summary>
      public ISettings Settings { get; private set; }
      public IRecovery Recovery { get; private set; }
      public ISession Session { get; private set; }

      public string DataFolder { get; set; }
      public string TempFolder { get; set; }

      /// <summary>
      /// When Invoke is null, invokeMethod is never called, so the published call is skipped
      /// entirely. Otherwise a new wrapper and delegate are built on each call and handed to
      /// invokeMethod. Either way a completed task is returned.
      /// </summary>
      Task IHost.Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod)
      {
         if (Invoke != null)
         {
            invokeMethod(new InvokeWrapper<TPublishedMethodDelegate>(this).CreateDelegate());
         }

         return Task.FromResult(0);
      }

      /// <summary>
      /// Gated on Invoke like the synchronous overload. The callback's own task is returned, so
      /// completion follows whatever the callback does with the delegate's completed task.
      /// </summary>
      Task IHost.Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, Task> invokeMethod)
      {
         if (Invoke != null)
         {
            return invokeMethod(new AsyncInvokeWrapper<TPublishedMethodDelegate>(this).CreateDelegate());
         }

         return Task.FromResult(0);
      }

      /// <summary>
      /// Gated on InvokeWithResult. When it is null the callback is skipped and the result is
      /// default(TResult), such as 0 for int or null for a reference type.
      /// </summary>
      Task<TResult> IHost.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod)
      {
         if (InvokeWithResult != null)
         {
            return Task.FromResult(invokeMethod(new InvokeWrapper<TPublishedMethodDelegate>(this).CreateDelegate()));
         }

         return Task.FromResult(default(TResult));
      }

      Task<TResult> IHost.Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod)
      {
         if (InvokeWithResult != null)
         {
            return invokeMethod(new AsyncInvokeWrapper<TPublishedMethodDelegate>(this).CreateDelegate());
         }

         return Task.FromResult(default(TResult));
      }

      /// <summary>
      /// With no hook, the action runs at once on the calling thread. With a hook, the test decides
      /// whether and when to run it, but the returned task is completed either way.
      /// </summary>
      Task IHost.InvokeDomainLogic(Action action)
      {
         if (InvokeDomainLogic != null)
         {
            InvokeDomainLogic(action);
         }
         else
         {
            action();
         }

         return Task.FromResult(0);
      }

      /// <summary>
      /// The typed action is wrapped as a Func&lt;object&gt; so it can pass through the
      /// object-based hook, and the hook's result is cast back to T. A Func&lt;int&gt; returning 5
      /// goes out boxed and comes back as 5 if the hook returns what the wrapper produced.
      /// </summary>
      Task<T> IHost.InvokeDomainLogic<T>(Func<T> action)
      {
         if (InvokeDomainLogicWithResult != null)
         {
            return Task.FromResult((T)InvokeDomainLogicWithResult(() => action()));
         }
         else
         {
            return Task.FromResult(action());
         }
      }

      /// <summary>
      /// Like the members below, this does nothing when its hook is unassigned.
      /// </summary>
      void IHost.StartExternalService(RemoteObject service)
      {
         if (StartExternalService != null)
         {
            StartExternalService(service);
         }
      }

      void IHost.StartExternalProgram(string path, params string[] extraCommandLineArguments)
      {
         if (StartExternalProgram != null)
         {
            StartExternalProgram(path, extraCommandLineArguments);
         }
      }

      void IHost.Shutdown()
      {
         if (Shutdown != null)
         {
            Shutdown();
         }
      }

      void IHost.Restart()
      {
         if (Restart != null)
         {
            Restart();
         }
      }

      #endregion
   }

   /// <summary>
   /// Forwards each diagnostics call to the matching delegate field with its format and arguments
   /// unformatted, and drops the call when the field is null.
   /// </summary>
   public class HostDiagnostics : IHostDiagnostics
   {
      public Action<string, object[]> Error;
      public Action<string, object[]> Warning;
      public Action<string, object[]> Information;
      public Action<string, object[]> MeasurePerformance;

      void IHostDiagnostics.Error(string format, params object[] args)
      {
         if (Error != null) Error(format, args);
      }

      void IHostDiagnostics.Warning(string format, params object[] args)
      {
         if (Warning != null) Warning(format, args);
      }

      void IHostDiagnostics.Information(string format, params object[] args)
      {
         if (Information != null) Information(format, args);
      }

      /// <summary>
      /// The hook is called once, when the measurement starts. Disposable.None is returned whether
      /// or not a hook is set.
      /// </summary>
      IDisposable IHostDiagnostics.MeasurePerformance(string format, params object[] args)
      {
         if (MeasurePerformance != null) MeasurePerformance(format, args);
         return Disposable.None;
      }
   }
}
