/*
 * Stand-in for the GPU layer's view, the WPF element that the renderer draws into, which cannot be
 * had: the renderer is not rebuilt here and the view draws nothing. It calls the hooks a subclass
 * overrides as the real view would: Initialize once it is loaded; Draw when a redraw is requested,
 * with FrameWidth and FrameHeight set to its size; and for the mouse, a left click selects, a left
 * drag rotates, a right drag pans and the wheel zooms (the first call of each gesture gives its
 * start point, the later ones the movement since then, or the zoom factor).
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Fusion.Graphics.GPU {

public abstract class View : FrameworkElement {
    private const float ZoomStep = 1.1f;

    private Point? start;
    private bool   dragging;
    private bool   initialized;

    protected View() {
        Loaded += (s, e) => {
            if (!initialized) {
                initialized = true;
                Initialize();
            }
        };
    }

    /// <summary>
    /// The size in pixels of the frame being drawn, or of the last one drawn.
    /// </summary>
    public static float FrameWidth  { get; private set; }
    public static float FrameHeight { get; private set; }

    protected virtual void Initialize() {
    }

    protected abstract void Draw();

    protected void Fill(RGBA color, bool depth) {
    }

    protected void RequestRedraw() {
        InvalidateVisual();
    }

    protected virtual void OnSelect(Float2 point) { }
    protected virtual void OnPanning(Float2 point) { }
    protected virtual void OnPanning(Float2 point, Float2 delta) { }
    protected virtual void OnRotating(Float2 point) { }
    protected virtual void OnRotating(Float2 point, Float2 delta) { }
    protected virtual void OnZooming(Float2 point) { }
    protected virtual void OnZooming(Float2 point, float delta) { }

    protected override void OnRender(DrawingContext drawingContext) {
        FrameWidth  = (float)ActualWidth;
        FrameHeight = (float)ActualHeight;
        Draw();
    }

    protected override void OnMouseDown(MouseButtonEventArgs e) {
        if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right) {
            start    = e.GetPosition(this);
            dragging = false;
            CaptureMouse();
        }
    }

    protected override void OnMouseMove(MouseEventArgs e) {
        if (start == null) {
            return;
        }
        var point = ToFloat2(start.Value);
        bool left = e.LeftButton == MouseButtonState.Pressed;
        if (!dragging) {
            dragging = true;
            if (left) {
                OnRotating(point);
            } else {
                OnPanning(point);
            }
        }
        var position = e.GetPosition(this);
        var delta    = new Float2 { X = (float)(position.X - start.Value.X), Y = (float)(position.Y - start.Value.Y) };
        if (left) {
            OnRotating(point, delta);
        } else {
            OnPanning(point, delta);
        }
    }

    protected override void OnMouseUp(MouseButtonEventArgs e) {
        if (start == null) {
            return;
        }
        if (!dragging && e.ChangedButton == MouseButton.Left) {
            OnSelect(ToFloat2(start.Value));
        }
        start = null;
        ReleaseMouseCapture();
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e) {
        var point = ToFloat2(e.GetPosition(this));
        OnZooming(point);
        OnZooming(point, e.Delta > 0 ? ZoomStep : 1 / ZoomStep);
    }

    private static Float2 ToFloat2(Point point) {
        return new Float2 { X = (float)point.X, Y = (float)point.Y };
    }
}

}
