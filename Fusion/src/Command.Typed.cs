/*
 * Typed command: adapts typed delegates so that only parameters of type T run the action or reach
 * the check.
 */
using System;

namespace Fusion {

public class Command<T> : Command {

    public Command(Action<T> execute) : this(execute, null) {}

    public Command(Action<T> execute, Func<T, bool> canExecute) : base(Convert(execute), Convert(canExecute)) {
    }

    private static Action<object> Convert(Action<T> execute) {
        if (execute != null) {
            // Parameters that are not T, null included even for reference types, are ignored and
            // the action does not run.
            return parameter => {
                if (parameter is T) {
                    execute((T)parameter);
                }
            };
        }
        return null;
    }

    private static Func<object, bool> Convert(Func<T, bool> canExecute) {
        if (canExecute != null) {
            return parameter => {
                // With a check given, a non-T or null parameter disables the command; without one,
                // CanExecute stays true while Execute skips it.
                return parameter is T && canExecute((T)parameter);
            };
        }
        return null;
    }
}

}
