/*
 * Lets a popup be closed; Close must run on the UI thread.
 */
namespace Fusion {
    public interface IPopupController {
        [Threading( "This method can be used only from the UI thread.")]
        void Close();
    }
}
