/*
 * Turns public view-model methods into commands found by name at run time. A handler wraps one
 * ViewModel and is attached to a WPF element through an inherited property, so descendants see the
 * same handler. GetCommand looks for a method marked with CommandHandlerAttribute whose shape it
 * can bind and returns a Command that routes every run through OnExecute, which calls the
 * OnExecuting, OnException and OnExecuted hooks around the method. Subclasses override those hooks
 * and OnHandlerMissing to add behavior.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Fusion {
public class CommandHandler {

    /// <summary>
    /// Registered with Inherits, so a value set on a container reaches the elements inside it
    /// unless one sets its own.
    /// </summary>
    public static readonly DependencyProperty CommandHandlerProperty = DependencyProperty.RegisterAttached("CommandHandler", typeof(CommandHandler), typeof(CommandHandler), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public CommandHandler(ViewModel target) {
        if (target == null) {
            throw new ArgumentNullException("target");
        }
        Target = target;
    }

    public ViewModel Target { get; private set; }

    public static CommandHandler GetCommandHandler(DependencyObject element) {
        return (CommandHandler)element.GetValue(CommandHandlerProperty);
    }

    public static void SetCommandHandler(DependencyObject element, CommandHandler commandHandler) {
        element.SetValue(CommandHandlerProperty, commandHandler);
    }

    public ICommand GetCommand(string commandName) {
        // Candidates must be public instance methods with exactly this name and the attribute, and
        // must bind to a supported delegate; among overloads that pass, the first GetMethods
        // returns is used.
        var handlerMethod = Target
            .GetType()
            .GetMethods(BindingFlags.Instance|BindingFlags.Public)
            .Where(method => method.Name == commandName)
            .Select(method => new {
                method = method,
                attribute = method.GetCustomAttribute<CommandHandlerAttribute>()
            })
            .Where(a => a.attribute != null)
            .Select(a => new { 
                candidate = a,
                action = CreateDelegate(a.method)
            })
            .Where(a => a.action != null)
            .Select(a => new {
                action = a.action,
                attribute = a.candidate.attribute
            })
            .FirstOrDefault();

        if (handlerMethod != null) {
            // Each call builds a new Command with no can-execute check, so the command is always
            // enabled.
            return new Command(parameter => OnExecute(commandName, parameter, handlerMethod.action, handlerMethod.attribute));
        }
        // A missing or unbindable handler only triggers this hook and yields null; the base hook
        // does nothing.
        OnHandlerMissing(commandName);
        return null;
    }

    protected virtual void OnHandlerMissing(string commandName) {
    }

    /// <summary>
    /// The attribute is handed to overrides; the base implementation does not read it.
    /// </summary>
    protected virtual void OnExecute(string commandName, object parameter, Action<object> handlerMethod, CommandHandlerAttribute attribute) {
        OnExecuting(commandName, parameter);
        try {
            // If the handler throws, OnException decides: true swallows the exception, false (the
            // default) rethrows it with its stack trace intact.
            handlerMethod(parameter);
        } catch (Exception exception) {
            if (!OnException(commandName, parameter, exception)) {
                throw;
            }
        } finally {
            // Runs whether the handler succeeds, its exception is swallowed, or it rethrows.
            OnExecuted(commandName, parameter);
        }
    }

    protected virtual void OnExecuting(string commandName, object parameter) {
    }

    protected virtual void OnExecuted(string commandName, object parameter) {
    }

    protected virtual bool OnException(string commandName, object parameter, Exception exception) {
        return false;
    }

    private Action<object> CreateDelegate(MethodInfo method) {
        // Only void and exactly Task return types are bound, each with zero or one parameter;
        // Task<T>, other return types or more parameters give null, and the method is skipped.
        var parameterCount = method.GetParameters().Length;
        if (method.ReturnType == typeof(void)) {
            if (parameterCount == 0) {
                var commandHandler = CreateDelegate<Action>(method);
                if (commandHandler != null) {
                    // Wrapping drops the command parameter for parameterless methods.
                    return parameter => commandHandler();
                }
            } else if (parameterCount == 1) {
                var commandHandler = CreateDelegate<Action<object>>(method);
                if (commandHandler != null) {
                    // A one-parameter method binds only if Action<object> fits it, in practice an
                    // object parameter; otherwise binding returned null.
                    return commandHandler;
                }
            }
        } else if (method.ReturnType == typeof(Task)) {
            if (parameterCount == 0) {
                var commandHandler = CreateDelegate<Func<Task>>(method);
                if (commandHandler != null) {
                    // The returned Task is not awaited: OnExecuted follows as soon as the method
                    // returns, and only exceptions thrown before the Task is returned reach
                    // OnException.
                    return parameter => commandHandler();
                }
            } else if (parameterCount == 1) {
                var commandHandler = CreateDelegate<Func<object, Task>>(method);
                if (commandHandler != null) {
                    return parameter => commandHandler(parameter);
                }
            }
        }
        return null;
    }

    private TDelegate CreateDelegate<TDelegate>(MethodInfo method) where TDelegate : class {
        // Passing false makes a signature mismatch return null instead of throwing, which lets
        // CreateDelegate fall through to its other cases.
        return Delegate.CreateDelegate(typeof(TDelegate), Target, method, false) as TDelegate;
    }
}

}
