/*
 * Binds an execute delegate and an optional can-execute check to WPF's ICommand; parameterless
 * forms are wrapped to ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace Fusion {

public class Command : ICommand {

    private readonly Action<object> execute;
    private readonly Func<object, bool> canExecute;

    public Command(Action execute) : this(execute, null) {}

    public Command(Action execute, Func<bool> canExecute) {
        // A null action leaves execute null, so CanExecute returns false and Execute does nothing.
        if (execute != null) {
            this.execute = parameter => execute();
        }
        if (canExecute != null) {
            this.canExecute = parameter => canExecute();
        }
    }

    public Command(Action<object> execute) : this(execute, null) {}

    public Command(Action<object> execute, Func<object, bool> canExecute) {
        this.execute    = execute;
        this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter) {
        if (execute != null) {
            execute(parameter);
        }
    }

    public bool CanExecute(object parameter) {
        // With no check, any command that has an action is executable.
        return execute != null && (canExecute == null || canExecute(parameter));
    }

    public void ChangeCanExecute() {
        // Call after conditions change so bound controls query CanExecute again.
        CanExecuteChanged.Raise(this);
    }
}

}
