/*
 * A folder picker: shows the system's folder browser with Title as its description, starting at
 * SelectedFolder, and on OK leaves the chosen folder in SelectedFolder.
 */
namespace Fusion.UI
{
    using System.Windows;
    using System.Windows.Interop;
    using WinForms = System.Windows.Forms;

    public sealed class OpenFolderDialog
    {
        public string Title { get; set; }

        public string SelectedFolder { get; set; }

        /// <summary>
        /// Shows the dialog, owned by <paramref name="owner" /> when it is given.
        /// </summary>
        /// <returns>true when a folder was chosen; otherwise, false.</returns>
        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new WinForms.FolderBrowserDialog { Description = this.Title, SelectedPath = this.SelectedFolder ?? string.Empty })
            {
                var result = (owner != null)
                    ? dialog.ShowDialog(new Win32Window(new WindowInteropHelper(owner).Handle))
                    : dialog.ShowDialog();

                if (result != WinForms.DialogResult.OK)
                {
                    return false;
                }

                this.SelectedFolder = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class Win32Window : WinForms.IWin32Window
        {
            public Win32Window(System.IntPtr handle)
            {
                this.Handle = handle;
            }

            public System.IntPtr Handle { get; private set; }
        }
    }
}
