/*
 * Declares callbacks that report a view model's named command as it executes, finishes, lacks a
 * handler or throws an unhandled exception.
 */
namespace Fusion
{
    public interface ICommandObserver
    {
        #region Methods

        void HandlerMissing(ViewModel viewModel, string commandName);

        void Executing(ViewModel viewModel, string commandName, object parameter);

        void Executed(ViewModel viewModel, string commandName, object parameter);

        void UnhandledException(ViewModel viewModel, string commandName, System.Exception exception);

        #endregion
    }
}
