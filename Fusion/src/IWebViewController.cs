/*
 * Controls a web view: navigate to a URI, load HTML or a file, evaluate script, and move back or
 * forward.
 */
using System;

namespace Fusion {
    public interface IWebViewController {
        Boolean CanGoBack { get; }
        Boolean CanGoForward { get; }
        String Source { get; }
        void Evaluate( String script);
        void GoBack();
        void GoForward();
        void Navigate( String uri);
        void LoadHtml( String html);
        void LoadFile( String path);
    }
}
