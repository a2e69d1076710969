/*
 * Lets a view's XAML name a command of its view model: HandlerCommand.Name set on a button, menu
 * item or hyperlink gives it a command that, when run, asks the element's inherited CommandHandler
 * for the command of that name (CommandHandler.GetCommand) and executes it with the parameter, so
 * the view-model method runs inside OnExecute and the handler's hooks are called.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fusion {
public static class HandlerCommand {

    public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(HandlerCommand), new PropertyMetadata(null, OnNameChanged));

    public static string GetName(DependencyObject element) {
        return (string)element.GetValue(NameProperty);
    }

    public static void SetName(DependencyObject element, string name) {
        element.SetValue(NameProperty, name);
    }

    private static void OnNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
        // The handler is looked up when the command runs, as a view gets its handler after its
        // elements are created; with no handler the command does nothing.
        element.SetValue(ButtonBase.CommandProperty, new Command(parameter => {
            var commandHandler = CommandHandler.GetCommandHandler(element);
            var command = commandHandler != null ? commandHandler.GetCommand((string)e.NewValue) : null;
            if (command != null) {
                command.Execute(parameter);
            }
        }));
    }
}

}
