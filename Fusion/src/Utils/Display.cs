/*
 * The displays attached to this machine, each with its work area (the screen without task bars) in
 * device-independent units, the units of a WPF window's position and size.
 */
using System.Linq;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace Fusion.Utils
{
    internal sealed class Display
    {
        private Display(Rect workArea)
        {
            WorkArea = workArea;
        }

        public Rect WorkArea { get; private set; }

        public static Display[] AllDisplays
        {
            get
            {
                // Screens give pixels; the primary screen's work area in both units gives the scale.
                var primary = WinForms.Screen.PrimaryScreen.WorkingArea;
                var scaleX = primary.Width > 0 ? SystemParameters.WorkArea.Width / primary.Width : 1.0;
                var scaleY = primary.Height > 0 ? SystemParameters.WorkArea.Height / primary.Height : 1.0;
                return WinForms.Screen.AllScreens
                    .Select(screen => new Display(new Rect(
                        screen.WorkingArea.Left * scaleX,
                        screen.WorkingArea.Top * scaleY,
                        screen.WorkingArea.Width * scaleX,
                        screen.WorkingArea.Height * scaleY)))
                    .ToArray();
            }
        }
    }
}
