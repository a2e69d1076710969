/*
 * Moves a WPF window back onto the nearest display when none of it overlaps any display's work
 * area. EnableOffScreenProtection attaches the handlers and checks once. Moves and resizes restart
 * a per-window DispatcherTimer kept in Timers, so the check waits until the window has been still
 * for UpdateDelay. Becoming visible triggers a check at once. Closing the window detaches the
 * handlers and stops and drops its timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Fusion.Utils
{
    internal static class WindowHelper
    {
        private static readonly TimeSpan UpdateDelay = TimeSpan.FromMilliseconds(500);
        private static readonly Dictionary<Window, DispatcherTimer> Timers = new Dictionary<Window, DispatcherTimer>();
        private static Version cachedVersionInfo;

        internal static void CheckOffScreen(Window window)
        {
            // The OS version is read once and cached; when its major number is above 6 the check
            // does nothing.
            if ((cachedVersionInfo ?? (cachedVersionInfo = VersionHelper.GetOperatingSystemVersion())).Major > 6)
            {
                return;
            }
            if (null == window)
            {
                return;
            }
            // Hidden, minimized and maximized windows are left alone; RestoreBounds below is the
            // normal-state rectangle.
            if (false == window.IsVisible || window.WindowState != WindowState.Normal)
            {
                return;
            }
            var displays = Display.AllDisplays;
            var bounds = window.RestoreBounds;
            // The window is moved only when it touches no work area at all; a window partly on any
            // display stays where it is.
            if (displays.All(display => !display.WorkArea.IntersectsWith(bounds)))
            {
                var display = displays.MinBy(candidate => RectToRectDistance(bounds, candidate.WorkArea));
                var left = bounds.Left;
                var top = bounds.Top;
                // Each edge is clamped on its own, and the right and bottom tests run last, so
                // they win when the window is larger than the work area. For bounds with Left
                // -1500 and width 800 on a work area from 0 to 1920, left becomes 0.
                if (bounds.Left <= display.WorkArea.Left)
                {
                    left = display.WorkArea.Left;
                }
                if (bounds.Right >= display.WorkArea.Right)
                {
                    left = display.WorkArea.Right - bounds.Width;
                }
                if (bounds.Top <= display.WorkArea.Top)
                {
                    top = display.WorkArea.Top;
                }
                if (bounds.Bottom >= display.WorkArea.Bottom)
                {
                    top = display.WorkArea.Bottom - bounds.Height;
                }
                window.Left = left;
                window.Top = top;
            }
        }

        internal static void EnableOffScreenProtection(Window window)
        {
            if (null == window)
            {
                return;
            }
            SubscribeEvents(window);
            CheckOffScreen(window);
        }

        private static void SubscribeEvents(Window window)
        {
            if (null == window)
            {
                return;
            }
            // Detaching first means a second EnableOffScreenProtection call does not attach every
            // handler twice.
            UnsubscribeEvents(window);
            window.Closed += OnWindowClosed;
            window.IsVisibleChanged += OnWindowIsVisibleChanged;
            window.LocationChanged += OnWindowLocationChanged;
            window.SizeChanged += OnWindowSizeChanged;
        }

        private static void UnsubscribeEvents(Window window)
        {
            if (null == window)
            {
                return;
            }
            window.Closed -= OnWindowClosed;
            window.IsVisibleChanged -= OnWindowIsVisibleChanged;
            window.LocationChanged -= OnWindowLocationChanged;
            window.SizeChanged -= OnWindowSizeChanged;
        }

        private static void OnWindowSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            ScheduleOffScreenCheck(sender as Window);
        }

        private static void OnWindowLocationChanged(object sender, EventArgs eventArgs)
        {
            ScheduleOffScreenCheck(sender as Window);
        }

        private static void OnWindowClosed(object sender, EventArgs eventArgs)
        {
            UnsubscribeEvents(sender as Window);
            DispatcherTimer timer;
            if (Timers.TryRemove(sender as Window, out timer))
            {
                timer.Stop();
            }
        }

        private static void OnWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if ((bool)dependencyPropertyChangedEventArgs.NewValue)
            {
                CheckOffScreen((Window)sender);
            }
        }

        private static void ScheduleOffScreenCheck(Window window)
        {
            if (null == window)
            {
                return;
            }
            DispatcherTimer timer;
            // There is one timer per window, created on first use. Stopping and restarting it on
            // each event pushes the check to UpdateDelay after the last move or resize. Tick does
            // not stop the timer, so checks repeat at that interval until the window closes.
            if (false == Timers.TryGetValue(window, out timer))
            {
                timer = new DispatcherTimer
                {
                    Interval = UpdateDelay
                };
                timer.Tick += (sender, args) => CheckOffScreen(window);
                Timers[window] = timer;
            }
            timer.Stop();
            timer.Start();
        }

        private static double Distance(Point point1, Point point2)
        {
            var xDif = point2.X - point1.X;
            var yDif = point2.Y - point1.Y;
            return Math.Sqrt((xDif * xDif) + (yDif * yDif));
        }

        private static double RectToRectDistance(Rect rect1, Rect rect2)
        {
            // Each flag says rect2 lies wholly beyond one side of rect1; with WPF's downward Y,
            // bottom means rect2 is above and top means below. Two flags together give the
            // corner-to-corner gap, one flag gives the straight gap, and none gives 0. For rect1
            // (0,0,100,100) and rect2 starting at (200,300), right and top hold, giving the
            // distance from (100,100) to (200,300), about 223.6.
            var left = rect2.Right < rect1.Left;
            var right = rect1.Right < rect2.Left;
            var bottom = rect2.Bottom < rect1.Top;
            var top = rect1.Bottom < rect2.Top;
            if (top && left)
            {
                return Distance(rect1.BottomLeft, rect2.TopRight);
            }
            if (left && bottom)
            {
                return Distance(rect1.TopLeft, rect2.BottomRight);
            }
            if (bottom && right)
            {
                return Distance(rect1.TopRight, rect2.BottomLeft);
            }
            if (right && top)
            {
                return Distance(rect1.BottomRight, rect2.TopLeft);
            }
            if (left)
            {
                return rect1.Left - rect2.Right;
            }
            if (right)
            {
                return rect2.Left - rect1.Right;
            }
            if (bottom)
            {
                return rect1.Top - rect2.Bottom;
            }
            if (top)
            {
                return rect2.Top - rect1.Bottom;
            }
            return 0;
        }
    }
}
