using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fusion.UI
{
    [TemplatePart(Name = PartWebBrowser, Type = typeof(WebBrowser))]
    public sealed class ExtendedWebBrowser : Control
    {
        public const string PartWebBrowser = "PART_WebBrowser";

        public static readonly DependencyProperty HomeProperty;

        public static readonly DependencyProperty SourceProperty;

        public static readonly DependencyProperty SuppressErrorsProperty;

        private WebBrowser webBrowser;

        /// <summary>
        /// Initializes the <see cref="ExtendedWebBrowser"/> class.
        /// </summary>
        static ExtendedWebBrowser()
        {
            HomeProperty =
                DependencyProperty.Register("Home", typeof(string), typeof(ExtendedWebBrowser),
                    new PropertyMetadata(string.Empty));

            SourceProperty =
                DependencyProperty.Register("Source", typeof(string), typeof(ExtendedWebBrowser),
                    new PropertyMetadata(string.Empty, null, SourcePropertyChanged));

            SuppressErrorsProperty =
                DependencyProperty.Register("SuppressErrors", typeof(bool), typeof(ExtendedWebBrowser),
                    new PropertyMetadata(true, SuppressErrorsPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtendedWebBrowser),
                new FrameworkPropertyMetadata(typeof(ExtendedWebBrowser)));
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Home
        {
            get { return (string)GetValue(HomeProperty); }
            set { SetValue(HomeProperty, value); }
        }

        public bool SuppressErrors
        {
            get { return (bool)GetValue(SuppressErrorsProperty); }
            set { SetValue(SuppressErrorsProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code
        /// or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method
        /// is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.TemplatedPart<WebBrowser>(PartWebBrowser, part =>
            {
                webBrowser = part;

                this.OnCommand(NavigationCommands.BrowseBack, _ => webBrowser.GoBack(), _ => webBrowser.CanGoBack);
                this.OnCommand(NavigationCommands.BrowseForward, _ => webBrowser.GoForward(), _ => webBrowser.CanGoForward);
                this.OnCommand(NavigationCommands.Refresh, _ => webBrowser.Refresh());
                this.OnCommand(NavigationCommands.BrowseHome, _ => Navigate(Home));

                ToggleSilentJsErrors();

                if (!string.IsNullOrWhiteSpace(Source))
                {
                    Navigate(Source);

                    return;
                }

                if (!string.IsNullOrWhiteSpace(Home))
                {
                    Navigate(Home);
                }
            });
        }

        /// <summary>
        /// Called when [suppress errors].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void SuppressErrorsPropertyChanged(DependencyObject element,
                                                          DependencyPropertyChangedEventArgs e)
        {
            var extendedWebBrowser = element as ExtendedWebBrowser;

            if (extendedWebBrowser != null)
            {
                extendedWebBrowser.ToggleSilentJsErrors();
            }
        }

        /// <summary>
        /// Called when [source changed].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="baseValue">The base value.</param>
        private static object SourcePropertyChanged(DependencyObject element, object baseValue)
        {
            var extendedWebBrowser = element as ExtendedWebBrowser;

            if (extendedWebBrowser != null)
            {
                extendedWebBrowser.Navigate(baseValue as string);
            }

            return baseValue;
        }

        /// <summary>
        /// Toggles the silent js errors.
        /// </summary>
        private void ToggleSilentJsErrors()
        {
            if (webBrowser != null)
            {
                webBrowser.SuppressScriptErrors(SuppressErrors);
            }
        }

        /// <summary>
        /// Navigates the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        private void Navigate(string url)
        {
            if (webBrowser != null && (!string.IsNullOrEmpty(url)))
            {
                webBrowser.Source = new Uri(url);
            }
        }
    }
}
