/*
 * The start of a Fusion program: Main hands an App to App.Start, which opens the stores, runs the
 * domain logic thread beside the WPF run loop and calls OnStartup. OnStartup loads the built-in
 * features, and the main window is the "App.MainWindow" view that StartApp publishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fusion.Start {

public static class Program {

    [STAThread]
    public static void Main() {
        App.Start(new StartApp());
    }
}

public sealed class StartApp : App {

    [PublishedView("App.MainWindow", ViewType = typeof(MainView), Documentation = "The main window")]
    public ViewModel CreateMainWindow(object parameter) {
        return new MainViewModel();
    }
}

public sealed class MainViewModel : WindowViewModel {

    public string Title {
        get { return App.Name; }
    }
}

public sealed class MainView : UserControl {

    public MainView() {
        var text = new TextBlock { Margin = new Thickness(24) };
        text.SetBinding(TextBlock.TextProperty, "Title");
        Content = text;
    }
}

}
