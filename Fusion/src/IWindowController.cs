/*
 * Controls a shown window: IsOpen is read-only and position and size are read-write Doubles, none
 * with a threading attribute, while Activate, BringToTop, UpdateLayout and both Close overloads,
 * one taking a dialog result Object, are UI-thread only.
 */
using System;

namespace Fusion {
    public interface IWindowController {
        Boolean IsOpen { get; }
        Double Left { get; set; }
        Double Top { get; set; }
        Double Width { get; set; }
        Double Height { get; set; }

        [Threading( "This method can be used only from the UI thread.")]
        void Activate();
        [Threading( "This method can be used only from the UI thread.")]
        void BringToTop();
        [Threading( "This method can be used only from the UI thread.")]
        void Close();
        [Threading( "This method can be used only from the UI thread.")]
        void Close( System.Object dialogResult);
        [Threading( "This method can be used only from the UI thread.")]
        void UpdateLayout();
    }
}
