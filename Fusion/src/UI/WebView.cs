/*
 * Hosts a WPF WebBrowser as the single child of a custom element and connects page scripts to a
 * WebViewModel taken from DataContext. Script calls arrive as JSON string arrays through a
 * COM-visible adapter set as ObjectForScripting, and are dispatched to the view model. After each
 * page load, a generated global Fusion object and then the view model's own script are evaluated
 * in the page. The view model can cancel navigation, and the element measures and arranges itself
 * exactly as its browser.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Newtonsoft.Json;

namespace Fusion.UI
{
   public class WebView : FrameworkElement, IWebViewController
   {
      /// <summary>
      /// The message is the JSON.stringify(args) text sent by the script interface; for example,
      /// ["save@3","a"] becomes a two-element array.
      /// </summary>
      internal static string[] SplitMessage(string message)
      {
         return JsonConvert.DeserializeObject<string[]>(message);
      }

      /// <summary>
      /// Strips the callback suffix added by Fusion.invoke, splitting at the first '@': "save@3"
      /// yields "save" with hasCallback true. Because the index must be above 0, a token with no
      /// '@' or a leading '@' is returned unchanged with hasCallback false.
      /// </summary>
      internal static string SplitToken(string token, out bool hasCallback)
      {
         int tokenIndex = token.IndexOf('@');

         if (tokenIndex > 0)
         {
            hasCallback = true;
            return token.Substring(0, tokenIndex);
         }

         hasCallback = false;
         return token;
      }

      /// <summary>
      /// Braces are doubled for string.Format; {0} turns the arguments object into an array and {1}
      /// sends a string to the host. When there is more than one argument and the last is a
      /// function or undefined, invoke removes it, stores it under name@token, and advances the
      /// token. For example, with nextToken 1, Fusion.invoke('save', 'a', f) sends ["save@1","a"].
      /// A later respond('save@1', r) calls f(r) once and forgets it. A call with no arguments
      /// sends nothing.
      /// </summary>
      private static string GenerateScriptInterface(string argumentsToArrayFunction, string invokeFusionMethodFunction)
      {
         return string.Format(@"
var Fusion = new function() {{
    var nextToken = 1;
    var callback = {{ }};

    this.invoke = function() {{
        var args = {0}(arguments);

        if (args.length > 0) {{
            if (args.length > 1) {{
                var last = args[args.length - 1];

                if ((typeof last === 'function') || (typeof last === 'undefined')) {{
                    args[0] = args[0] + '@' + nextToken;
                    callback[args[0]] = args.pop();
                    nextToken++;
                }}
            }}

            {1}(JSON.stringify(args));
        }}
    }};

    this.respond = function(token, result) {{
        var received = callback[token];

        if (typeof received != 'undefined') {{
            delete callback[token];
            received(result);
        }}
    }};
}}",
            argumentsToArrayFunction, invokeFusionMethodFunction);
      }

      #region ScriptAdapter

      /// <summary>
      /// ComVisible is what lets page script reach InvokeMethod through window.external.
      /// </summary>
      [ComVisible(true)]
      public sealed class ScriptAdapter
      {
         private readonly WebViewModel viewModel;

         internal ScriptAdapter(WebViewModel viewModel)
         {
            this.viewModel = viewModel;
         }

         public void InvokeMethod(string message)
         {
            if (message != null)
            {
               viewModel.Dispatch(SplitMessage(message));
            }
         }
      }

      #endregion ScriptAdapter

      private readonly WebBrowser webBrowser = new WebBrowser();
      /// <summary>
      /// Built once for all instances; window.external.InvokeMethod reaches
      /// ScriptAdapter.InvokeMethod.
      /// </summary>
      private static readonly string scriptInterface = GenerateScriptInterface("Array.prototype.slice.call", "window.external.InvokeMethod");

      public WebView()
      {
         // The Uri may be null and is then passed as a null string. A false answer cancels the
         // navigation, and without a view model nothing is vetted.
         webBrowser.Navigating += delegate (object s, NavigatingCancelEventArgs e)
         {
            var viewModel = DataContext as WebViewModel;

            if (viewModel != null)
            {
               if (!viewModel.Navigating(e.Uri?.ToString()))
               {
                  e.Cancel = true;
               }
            }
         };
         webBrowser.LoadCompleted += delegate (object s, NavigationEventArgs e)
         {
            var viewModel = DataContext as WebViewModel;

            if (viewModel != null)
            {
               // Evaluated in this order so the view model's script runs with Fusion already
               // defined. Both are re-injected on every load because each new page starts without
               // them.
               Evaluate(scriptInterface);
               Evaluate(viewModel.GenerateScriptInterface());

               viewModel.Navigated(e.Uri?.ToString());
            }
         };
         webBrowser.Loaded += delegate
         {
            // The script interface calls JSON.stringify(). Here, we call eval using the webBrowser, which allows us
            // to determine whether JSON.stringify is actually defined.

            webBrowser.SuppressScriptErrors(true);

            try
            {
               webBrowser.InvokeScript("eval", "JSON.stringify(1)");
            }
            catch
            {
               Trace.TraceError("WebView HTML is missing the meta tag. Script interface will not work.");
            }
         };

         // Each change to a WebViewModel context installs a new adapter and gives the view model a
         // back-reference. Any other context leaves the previous adapter in place.
         DataContextChanged += delegate
         {
            var viewModel = DataContext as WebViewModel;

            if (viewModel != null)
            {
               webBrowser.ObjectForScripting = new ScriptAdapter(viewModel);
               viewModel.WebView = this;
            }
         };

         // The browser is both the logical child and the only visual child. VisualChildrenCount
         // and GetVisualChild depend on this one-child layout.
         AddLogicalChild(webBrowser);
         AddVisualChild(webBrowser);

         this.InvalidateMeasure();
      }

      public bool CanGoBack
      {
         get { return webBrowser.CanGoBack; }
      }

      public bool CanGoForward
      {
         get { return webBrowser.CanGoForward; }
      }

      public string Source
      {
         get { return webBrowser.Source?.ToString(); }
      }

      protected override int VisualChildrenCount
      {
         get { return 1; }
      }

      protected override System.Collections.IEnumerator LogicalChildren
      {
         get
         {
            yield return webBrowser;
         }
      }

      public void Evaluate(string script)
      {
         if (script == null) throw new ArgumentNullException(nameof(script));

         webBrowser.InvokeScript("eval", script);
      }

      public void GoBack()
      {
         webBrowser.GoBack();
      }

      public void GoForward()
      {
         webBrowser.GoForward();
      }

      public void Navigate(string uri)
      {
         if (uri == null) throw new ArgumentNullException(nameof(uri));

         webBrowser.Navigate(uri);
      }

      public void LoadHtml(string html)
      {
         if (html == null) throw new ArgumentNullException(nameof(html));

         webBrowser.NavigateToString(html);
      }

      public void LoadFile(string path)
      {
         if (path == null) throw new ArgumentNullException(nameof(path));

         // Relative paths are resolved against App.Folder. The file's text is then loaded as a
         // string rather than navigated to as a file location.
         if (!Path.IsPathRooted(path))
         {
            path = Path.Combine(App.Folder, path);
         }

         webBrowser.NavigateToString(File.ReadAllText(path));
      }

      protected override Visual GetVisualChild(int index)
      {
         return webBrowser;
      }

      /// <summary>
      /// The available size passes straight to the browser, and its desired size becomes this
      /// element's.
      /// </summary>
      protected override Size MeasureOverride(Size availableSize)
      {
         webBrowser.Measure(availableSize);
         return webBrowser.DesiredSize;
      }

      protected override Size ArrangeOverride(Size finalSize)
      {
         webBrowser.Arrange(new Rect(finalSize));
         return finalSize;
      }
   }
}
