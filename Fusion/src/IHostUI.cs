/*
 * Declares the host's user interface services: message, progress, file, folder and credential
 * dialogs, window and dialog display, resources, localization, help, shortcuts and display modes.
 * Every member carries a Threading attribute restricting it to the UI thread, except GetResource
 * and GetLocalizedText, which are marked usable from any thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fusion {
    /// <summary>
    /// ISettings exposes a LocalizationMode property of this type; Normal is zero and so the
    /// default value.
    /// </summary>
    public enum LocalizationMode {
        Normal,
        Keys,
        Brackets,
        ShortString,
        LongStrings,
        UnicodeTest,
    }

    public interface IHostUI {
        /// <summary>
        /// Every parameter after text is optional and null by default, so ShowMessageDialog(text)
        /// alone is a valid call; buttons is an array while defaultButton and cancelButton are
        /// single Strings.
        /// </summary>
        [Threading( "This method can be used only from the UI thread.")]
        String                  ShowMessageDialog( String text, String caption = null, String icon = null, String[] buttons = null, String defaultButton = null, String cancelButton = null);
        /// <summary>
        /// The work is passed as an Action taking a Progress object, and the call itself must start
        /// on the UI thread.
        /// </summary>
        [Threading( "This method can be used only from the UI thread.")]
        Boolean                 ShowProgressDialog( Action<Progress> backgroundOperation);
        [Threading( "This method can be used only from the UI thread.")]
        void                    ShowDiagnosticWindow();
        [Threading( "This property can be used only from the UI thread.")]
        IHelpProvider           Help { get; set; }
        /// <summary>
        /// Resources is UI-thread only, so code on other threads should go through GetResource,
        /// which is marked usable from any thread.
        /// </summary>
        [Threading( "This property can be used only from the UI thread.")]
        IDictionary             Resources { get; }
        [Threading( "This property can be used only from the UI thread.")]
        IEnumerable<PublishedViewInfo> PublishedViews { get; }
        [Threading( "This property can be used only from the UI thread.")]
        Boolean                 FullScreenMode { get; set; }
        [Threading( "This property can be used only from the UI thread.")]
        Boolean                 TabletMode { get; set; }
        [Threading( "This method can be used only from the UI thread.")]
        void                    RegisterKeyboardShortcut( String gesture, Action action);
        /// <summary>
        /// ShowWindow returns an IWindowController whose own methods are also UI-thread only;
        /// ShowDialog instead returns an Object.
        /// </summary>
        [Threading( "This method can be used only from the UI thread.")]
        IWindowController       ShowWindow( String viewName, Object parameter);
        [Threading( "This method can be used only from the UI thread.")]
        Object                  ShowDialog( String viewName, Object parameter);
        /// <summary>
        /// The two open-file overloads differ only by initialFileName; fileTypes is a params array,
        /// so file types can be listed directly after allowMultiple.
        /// </summary>
        [Threading( "This method can be used only from the UI thread.")]
        String[]                ShowOpenFilePickerDialog( String caption, String initialFolder, String[] customPlaces, Boolean allowMultiple,params FileType[] fileTypes);
        [Threading( "This method can be used only from the UI thread.")]
        String[]                ShowOpenFilePickerDialog( String caption, String initialFileName, String initialFolder, String[] customPlaces, Boolean allowMultiple,params FileType[] fileTypes);
        /// <summary>
        /// The save overloads mirror the open ones without allowMultiple and return one String.
        /// </summary>
        [Threading( "This method can be used only from the UI thread.")]
        String                  ShowSaveFilePickerDialog( String caption, String initialFolder, String[] customPlaces, params FileType[] fileTypes);
        [Threading( "This method can be used only from the UI thread.")]
        String                  ShowSaveFilePickerDialog( String caption, String initialFileName, String initialFolder, String[] customPlaces, params FileType[] fileTypes);
        [Threading( "This method can be used only from the UI thread.")]
        String                  ShowFolderPickerDialog( String caption, String initialFolder);
        [Threading( "This method can be used only from the UI thread.")]
        SessionCredential       ShowCredentialDialog( String text, String caption);
        [Threading( "This method can be used only from the UI thread.")]
        void                    RegisterCommandObserver( ICommandObserver commandObserver);
        [Threading( "This method can be used from any thread.")]
        Object                  GetResource( Object resourceKey);
        [Threading( "This method can be used from any thread.")]
        String                  GetLocalizedText( String resourceKey);
    }
}
