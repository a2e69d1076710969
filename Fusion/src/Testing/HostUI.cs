/*
 * Stands in for the App's UI services in tests: a test assigns delegates to the public fields to
 * script answers or record calls, and the explicit IHostUI members forward to them. Without a
 * delegate, a message, window, dialog, save, folder or credential call gives null, a progress
 * dialog gives false and an open picker gives an empty array. The shorter picker overloads pass a
 * null initial file name to the longer ones, so one delegate serves both. GetLocalizedText goes
 * through GetResource, so both read the same Resources dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Testing
{
   /// <summary>
   /// UI services of the testing host. Each method calls the delegate of its name when one is
   /// set, and otherwise does nothing and returns the default; resources are looked up in
   /// Resources.
   /// </summary>
   public class HostUI : IHostUI
   {
      /// <summary>
      /// Each field shares its name with an IHostUI member; that works only because those members
      /// are implemented explicitly, so callers through IHostUI reach the methods below and the
      /// test reaches the fields.
      /// </summary>
      public Func<string, string, string, string[], string, string, string> ShowMessageDialog;
      /// <summary>
      /// The delegate receives the operation itself; it runs only if the test calls it with a
      /// Progress.
      /// </summary>
      public Func<Action<Progress>, bool> ShowProgressDialog;
      public Action ShowDiagnosticWindow;
      public Action<string, Action> RegisterKeyboardShortcut;
      public Func<string, object, IWindowController> ShowWindow;
      public Func<string, object, object> ShowDialog;
      public Func<string, string, string, string[], bool, FileType[], string[]> ShowOpenFilePickerDialog;
      public Func<string, string, string, string[], FileType[], string> ShowSaveFilePickerDialog;
      public Func<string, string, string> ShowFolderPickerDialog;
      public Func<string, string, SessionCredential> ShowCredentialDialog;
      public Action<ICommandObserver> RegisterCommandObserver;

      public HostUI()
      {
         // A Hashtable gives null for a missing key instead of throwing, which lets GetResource
         // report a missing resource as null.
         Resources = new Hashtable();
         PublishedViews = Enumerable.Empty<PublishedViewInfo>();
      }

      public IHelpProvider Help { get; set; }
      public IDictionary Resources { get; set; }
      public IEnumerable<PublishedViewInfo> PublishedViews { get; set; }
      public bool FullScreenMode { get; set; }
      public bool TabletMode { get; set; }

      string IHostUI.ShowMessageDialog(string text, string caption, string icon, string[] buttons, string defaultButton, string cancelButton)
      {
         return ShowMessageDialog != null ? ShowMessageDialog(text, caption, icon, buttons, defaultButton, cancelButton) : null;
      }

      bool IHostUI.ShowProgressDialog(Action<Progress> backgroundOperation)
      {
         // Without a delegate the operation never runs and the call reports false.
         return ShowProgressDialog != null && ShowProgressDialog(backgroundOperation);
      }

      void IHostUI.ShowDiagnosticWindow()
      {
         if (ShowDiagnosticWindow != null) ShowDiagnosticWindow();
      }

      void IHostUI.RegisterKeyboardShortcut(string gesture, Action action)
      {
         if (RegisterKeyboardShortcut != null) RegisterKeyboardShortcut(gesture, action);
      }

      IWindowController IHostUI.ShowWindow(string viewName, object parameter)
      {
         return ShowWindow != null ? ShowWindow(viewName, parameter) : null;
      }

      object IHostUI.ShowDialog(string viewName, object parameter)
      {
         return ShowDialog != null ? ShowDialog(viewName, parameter) : null;
      }

      string[] IHostUI.ShowOpenFilePickerDialog(string caption, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes)
      {
         // The cast is needed to reach the explicit overload; the null initial file name is all
         // that distinguishes it.
         return ((IHostUI)this).ShowOpenFilePickerDialog(caption, null, initialFolder, customPlaces, allowMultiple, fileTypes);
      }

      string[] IHostUI.ShowOpenFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes)
      {
         // An empty array rather than null, so callers can iterate the result without a check.
         return ShowOpenFilePickerDialog != null ? ShowOpenFilePickerDialog(caption, initialFileName, initialFolder, customPlaces, allowMultiple, fileTypes) : new string[0];
      }

      string IHostUI.ShowSaveFilePickerDialog(string caption, string initialFolder, string[] customPlaces, params FileType[] fileTypes)
      {
         return ((IHostUI)this).ShowSaveFilePickerDialog(caption, null, initialFolder, customPlaces, fileTypes);
      }

      string IHostUI.ShowSaveFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, params FileType[] fileTypes)
      {
         return ShowSaveFilePickerDialog != null ? ShowSaveFilePickerDialog(caption, initialFileName, initialFolder, customPlaces, fileTypes) : null;
      }

      string IHostUI.ShowFolderPickerDialog(string caption, string initialFolder)
      {
         return ShowFolderPickerDialog != null ? ShowFolderPickerDialog(caption, initialFolder) : null;
      }

      SessionCredential IHostUI.ShowCredentialDialog(string text, string caption)
      {
         return ShowCredentialDialog != null ? ShowCredentialDialog(text, caption) : null;
      }

      void IHostUI.RegisterCommandObserver(ICommandObserver commandObserver)
      {
         if (RegisterCommandObserver != null) RegisterCommandObserver(commandObserver);
      }

      object IHostUI.GetResource(object resourceKey)
      {
         // A test may set Resources to null, and a null key is refused here because a Hashtable
         // throws ArgumentNullException for one.
         return Resources != null && resourceKey != null ? Resources[resourceKey] : null;
      }

      string IHostUI.GetLocalizedText(string resourceKey)
      {
         // As in the App, a missing or non-string resource gives the key itself.
         return ((IHostUI)this).GetResource(resourceKey) as string ?? resourceKey;
      }
   }
}
