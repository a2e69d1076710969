using System;
using System.Linq;
using System.Threading.Tasks;

namespace Fusion
{
    public interface IHost
    {
        //
        // DANGER!!! If you change any of the member signatures in this interface you will break compatibility with features plugins

        #region Properties

        [Threading("This property can be used from any thread.")]
        IHostDiagnostics Diagnostics { get; }
        [Threading("This property can be used from any thread.")]
        IHostUI UI { get; }
        [Threading("This property can be used from any thread.")]
        IHostUser User { get; }
        [Threading("This property can be used from any thread.")]
        ISettings Settings { get; }
        [Threading("This property can be used from any thread.")]
        IRecovery Recovery { get; }
        [Threading("This property can be used from any thread.")]
        ISession Session { get; }

        /// <summary>
        /// Gets the full path of the folder where local data are stored and can be recovered from.
        /// </summary>
        [Threading("This property can be used from any thread.")]
        string DataFolder { get; }

        /// <summary>
        /// Gets the full path of the folder where temporary files are stored.
        /// </summary>
        [Threading("This property can be used from any thread.")]
        string TempFolder { get; }

        #endregion

        #region Methods

        [Threading("This method can be used from any thread.")]
        Task InvokeDomainLogic(Action action);

        [Threading("This method can be used from any thread.")]
        Task<T> InvokeDomainLogic<T>(Func<T> action);

        [Threading("This method can be used from any thread.")]
        Task Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod) where TPublishedMethodDelegate : class;

        [Threading("This method can be used from any thread.")]
        Task Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, Task> invokeMethod) where TPublishedMethodDelegate : class;

        [Threading("This method can be used from any thread.")]
        Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod) where TPublishedMethodDelegate : class;

        [Threading("This method can be used from any thread.")]
        Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod) where TPublishedMethodDelegate : class;

        /// <summary>
        /// Starts a remote service process.
        /// </summary>
        /// <param name="service">A remote object to start.</param>
        [Threading("This method can be used from any thread.")]
        void StartExternalService(RemoteObject service);

        /// <summary>
        /// Starts an external program in a child process of the host process.
        /// </summary>
        [Threading("This method can be used from any thread.")]
        void StartExternalProgram(string path, params string[] extraCommandLineArguments);

        /// <summary>
        /// Shuts down the host process.
        /// </summary>
        [Threading("This method can be used from any thread.")]
        void Shutdown();

        /// <summary>
        /// Restarts the host process.
        /// </summary>
        [Threading("This method can be used from any thread.")]
        void Restart();

        #endregion
    }
}
