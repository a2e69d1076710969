/*
 * The content of the diagnostic window: three tabs showing what the App keeps for diagnostics. The
 * published-method log is the App's live collection; the performance metrics are read again on
 * Refresh; the trace tab takes the entries buffered by the BufferedTraceListener once a second
 * while the view is loaded, and keeps them.
 */
namespace Fusion.UI
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;

    public sealed class DiagnosticView : UserControl
    {
        private readonly ListBox metrics = new ListBox();

        private readonly TextBox trace = new TextBox
        {
            IsReadOnly = true,
            FontFamily = new System.Windows.Media.FontFamily("Consolas"),
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
        };

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public DiagnosticView()
        {
            var log = new ListView { ItemsSource = App.Current.PublishedMethodLog };
            var columns = new GridView();
            columns.Columns.Add(new GridViewColumn { Header = "Time", DisplayMemberBinding = new Binding("Item1") { StringFormat = "HH:mm:ss.fff" } });
            columns.Columns.Add(new GridViewColumn { Header = "Source", DisplayMemberBinding = new Binding("Item2") });
            columns.Columns.Add(new GridViewColumn { Header = "Target", DisplayMemberBinding = new Binding("Item3") });
            columns.Columns.Add(new GridViewColumn { Header = "Method", DisplayMemberBinding = new Binding("Item4") });
            columns.Columns.Add(new GridViewColumn { Header = "Context", DisplayMemberBinding = new Binding("Item5") });
            log.View = columns;

            var refresh = new Button { Content = "Refresh", HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 0, 4) };
            refresh.Click += (s, e) => this.RefreshMetrics();
            var performance = new DockPanel();
            DockPanel.SetDock(refresh, Dock.Top);
            performance.Children.Add(refresh);
            performance.Children.Add(this.metrics);

            var tabs = new TabControl { Height = 480 };
            tabs.Items.Add(new TabItem { Header = "Published Methods", Content = log });
            tabs.Items.Add(new TabItem { Header = "Performance", Content = performance });
            tabs.Items.Add(new TabItem { Header = "Trace", Content = this.trace });
            this.Content = tabs;

            this.timer.Tick += (s, e) => this.TakeTrace();
            this.Loaded += (s, e) =>
            {
                this.RefreshMetrics();
                this.TakeTrace();
                this.timer.Start();
            };
            this.Unloaded += (s, e) => this.timer.Stop();
        }

        private void RefreshMetrics()
        {
            this.metrics.ItemsSource = App.Current.GetPerformanceMetrics()
                .OrderBy(metric => metric.Key, StringComparer.Ordinal)
                .Select(metric => metric.Key + ": " + metric.Value)
                .ToArray();
        }

        private void TakeTrace()
        {
            var listener = Trace.Listeners.OfType<BufferedTraceListener>().FirstOrDefault();
            if (listener != null)
            {
                foreach (var entry in listener.Take(listener.BufferSize))
                {
                    this.trace.AppendText(entry);
                }
            }
        }
    }
}
