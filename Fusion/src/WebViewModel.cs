/*
 * View model of a UI.WebView page. WebView sets itself as the controller, asks Navigating whether a
 * navigation may go on, calls Navigated once a page has loaded, and then evaluates the script that
 * GenerateScriptInterface returns: a function Fusion.Name for each public method that a subclass
 * declares. The page calls such a function (or Fusion.invoke('Name', ...)), which reaches
 * window.external.InvokeMethod and then Dispatch as a JSON array of strings: the method token and
 * the arguments. Dispatch converts the arguments to the method's parameter types and calls it; when
 * the page passed a callback, the result is handed back through Fusion.respond(token, result).
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace Fusion {
public abstract class WebViewModel : ViewModel {

    private IWebViewController webView;

    public IWebViewController WebView {
        get { return webView; }
        set { SetValue(ref webView, value); }
    }

    /// <summary>
    /// Returns false to cancel the navigation to <paramref name="uri" />.
    /// </summary>
    public virtual bool Navigating(string uri) {
        return true;
    }

    public virtual void Navigated(string uri) {
    }

    public virtual string GenerateScriptInterface() {
        var script = new StringBuilder();
        foreach (var name in GetScriptMethods().Select(method => method.Name).Distinct()) {
            script.AppendFormat(CultureInfo.InvariantCulture,
                "Fusion[{0}] = function() {{ Fusion.invoke.apply(Fusion, [{0}].concat(Array.prototype.slice.call(arguments))); }};\n",
                JsonConvert.SerializeObject(name));
        }
        return script.ToString();
    }

    public virtual void Dispatch(string[] message) {
        if (message == null || message.Length == 0) {
            return;
        }
        bool hasCallback;
        var name = UI.WebView.SplitToken(message[0], out hasCallback);
        var arguments = message.Skip(1).ToArray();
        var method = GetScriptMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments.Length);
        if (method == null) {
            Trace.TraceError("{0} has no script method {1} taking {2} arguments.", GetType(), name, arguments.Length);
            return;
        }
        var parameters = method.GetParameters();
        var values = new object[arguments.Length];
        for (var i = 0; i < arguments.Length; i++) {
            values[i] = ConvertArgument(arguments[i], parameters[i].ParameterType);
        }
        var result = method.Invoke(this, values);
        if (hasCallback && webView != null) {
            webView.Evaluate("Fusion.respond({0}, {1});".FormatInvariant(JsonConvert.SerializeObject(message[0]), JsonConvert.SerializeObject(result)));
        }
    }

    private MethodInfo[] GetScriptMethods() {
        // Only what the subclasses declare, not their overrides of WebViewModel, ViewModel or above.
        return GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(method => !method.IsSpecialName && method.GetBaseDefinition().DeclaringType.IsSubclassOf(typeof(WebViewModel)))
            .ToArray();
    }

    private static object ConvertArgument(string argument, Type type) {
        if (argument == null || type == typeof(string) || type == typeof(object)) {
            return argument;
        }
        var converter = TypeDescriptor.GetConverter(type);
        return converter.CanConvertFrom(typeof(string))
            ? converter.ConvertFromInvariantString(argument)
            : JsonConvert.DeserializeObject(argument, type);
    }
}

}
