using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using WinForms = System.Windows.Forms;
using WPF = System.Windows;
using System.Windows.Threading;


namespace Fusion
{
	public static partial class Extensions
	{
		private const double DefaultDpi = 96;

		private static class Win32
		{
			#region Methods
			[DllImport("user32.dll")]
			public static extern bool SetForegroundWindow(IntPtr handle);

			[DllImport("user32.dll")]
			public static extern bool GetCursorPos(out POINT lpPoint);

			[DllImport("user32.dll")]
			public static extern IntPtr GetForegroundWindow();

			[DllImport("user32.dll")]
			public static extern uint GetWindowThreadProcessId(
				IntPtr hWnd,
				IntPtr ProcessId);

			[DllImport("user32.dll")]
			public static extern bool AttachThreadInput(
				uint idAttach,
				uint idAttachTo,
				bool fAttach);

			[DllImport("user32.dll")]
			public static extern bool SetWindowPos(
				IntPtr hWnd,
				IntPtr hWndInsertAfter,
				int X,
				int Y,
				int cx,
				int cy,
				uint uFlags);
			#endregion

			public struct POINT
			{
				public int X;
				public int Y;
			}
		}
		#region - PROGRESS BAR -
		#endregion

		#region - BITMAP -
		public static Bitmap ToBitmap(this byte[] array)
		{
			var ms = new MemoryStream(array);
			return new Bitmap(ms);
		}
		#endregion

		#region - Type Signatures -
		private static readonly ConcurrentDictionary<Tuple<MethodInfo, bool, bool>, string> MethodSignatures = new ConcurrentDictionary<Tuple<MethodInfo, bool, bool>, string>();
		private static readonly ConcurrentDictionary<Tuple<Type, bool, bool>, string> DelegateSignatures = new ConcurrentDictionary<Tuple<Type, bool, bool>, string>();

		/// <summary>
		///   Gets a lowercase literal description of the method signature.
		/// </summary>
		/// <example>
		///   Output format is "{access} {type} {name}({arg1Type} {arg1Name}, {arg2Type} {arg2Name})".
		///   <code>public void MyMethod(int one, int two)</code>
		/// </example>
		public static string GetSignature(this MethodInfo method, bool ignoreAccessModifier = false, bool ignoreStaticModifier = false)
		{
			return MethodSignatures.GetOrAdd(Tuple.Create(method, ignoreAccessModifier, ignoreStaticModifier), key => GetSignatureForMethod(key.Item1, key.Item1.Name, key.Item2, key.Item3));
		}

		/// <summary>
		///   Gets a lowercase literal description of the delegate method signature.
		/// </summary>
		/// <example>
		///   Output format is "{access} {type} {name}({arg1Type} {arg1Name}, {arg2Type} {arg2Name})".
		///   <code>public void MyMethod(int one, int two)</code>
		/// </example>
		public static string GetSignature(this Type delegateType, bool ignoreAccessModifier = false, bool ignoreStaticModifier = false)
		{
			return DelegateSignatures.GetOrAdd(Tuple.Create(delegateType, ignoreAccessModifier, ignoreStaticModifier), key => GetSignatureForMethod(key.Item1.GetMethod("Invoke"), key.Item1.Name, key.Item2, key.Item3));
		}

		private static string GetSignatureForMethod(MethodInfo method, string name, bool ignoreAccessModifier, bool ignoreStaticModifier)
		{
			var builder = new StringBuilder();
			if (!ignoreAccessModifier)
			{
				builder.Append(GetSignatureAccessModifier(method)).Append(" ");
			}
			if (!ignoreStaticModifier && method.IsStatic)
			{
				builder.Append("static ");
			}
			builder.Append(GetSignatureForType(method.ReturnType));
			builder.Append(" ");
			builder.Append(name);
			if (method.IsGenericMethod)
			{
				builder.Append("<{0}>".FormatInvariant(String.Join(", ", method.GetGenericArguments().Select(a => GetSignatureForType(a)))));
			}
			builder.Append("(");
			if (method.IsDefined(typeof(ExtensionAttribute)))
			{
				builder.Append("this ");
			}
			builder.Append("{0})".FormatInvariant(String.Join(", ", method.GetParameters().Select(p => GetSignatureForParameter(p)))));
			return builder.ToString();
		}

		private static string GetSignatureAccessModifier(MethodInfo method)
		{
			switch (method.Attributes & MethodAttributes.MemberAccessMask)
			{
				case MethodAttributes.Public:
					return "public";
				case MethodAttributes.Family:
					return "protected";
				case MethodAttributes.FamORAssem:
					return "protected internal";
				case MethodAttributes.Assembly:
					return "internal";
				default:
					return "private";
			}
		}

		private static string GetSignatureForParameter(ParameterInfo parameter)
		{
			var description = String.Empty;
			if (parameter.IsOut)
			{
				description = "out {0} {1}";
			}
			else if (parameter.ParameterType.IsByRef)
			{
				description = "ref {0} {1}";
			}
			else
			{
				description = "{0} {1}";
			}
			return description.FormatInvariant(GetSignatureForType(parameter.ParameterType), parameter.Name);
		}

		private static string GetSignatureForType(Type type)
		{
			// Nullable<System.Boolean> -> bool?
			var nullableForPrimitive = Nullable.GetUnderlyingType(type);
			if (nullableForPrimitive != null)
			{
				return GetSignatureForType(nullableForPrimitive) + "?";
			}
			if (type.IsGenericType)
			{
				// IList`1 -> IList<T>
				var typeDefinition = type.Name.Split('`').First();
				return "{0}<{1}>".FormatInvariant(typeDefinition, String.Join(", ", type.GetGenericArguments().Select(a => GetSignatureForType(a))));
			}
			if (type.IsArray)
			{
				return GetSignatureForType(type.GetElementType()) + "[]";
			}
			switch (type.Name.TrimEnd('&')) // ignore managed references
			{
				case "Void":    return "void";
				case "Boolean": return "bool";
				case "Byte":    return "byte";
				case "SByte":   return "sbyte";
				case "Char":    return "char";
				case "Int16":   return "short";
				case "Int32":   return "int";
				case "Int64":   return "long";
				case "UInt16":  return "ushort";
				case "UInt32":  return "uint";
				case "UInt64":  return "ulong";
				case "Single":  return "float";
				case "Double":  return "double";
				case "Decimal": return "decimal";
				case "String":  return "string";
				case "Object":  return "object";
			}
			return !String.IsNullOrWhiteSpace(type.FullName) ? type.FullName : type.Name;
		}
		#endregion
		#region - FileDialog -
		public static void SetFilter(this FileDialog dialog, params FileType[] fileTypes)
		{
			if (fileTypes == null)
			{
				throw new ArgumentNullException("fileTypes");
			}
			if (fileTypes.Length > 0)
			{
				var filter = new StringBuilder();
				for (var i = 0; i < fileTypes.Length; i++)
				{
					if (i > 0)
					{
						filter.Append("|");
					}
					var fileType = fileTypes[i];
					filter.Append(fileType.Description).Append("|");
					if (fileType.Extensions.Length > 0)
					{
						for (var x = 0; x < fileType.Extensions.Length; x++)
						{
							if (x > 0)
							{
								filter.Append(";");
							}
							var extension = fileType.Extensions[x];
							filter.Append("*.").Append(extension);
						}
					}
					else
					{
						filter.Append("*.*");
					}
				}
				dialog.Filter = filter.ToString();
				dialog.DefaultExt = fileTypes[0].Extensions.FirstOrDefault() ?? dialog.DefaultExt;
			}
		}
		#endregion
		#region - INPUT -
		/// <summary>
		///   Gets and Sets whether a <see cref="DependencyObject"/> is currently being updated.
		/// </summary>
		private static readonly DependencyProperty RecursiveUpdateLockProperty =
			DependencyProperty.RegisterAttached(
				"RecursiveUpdateLock",
				typeof(object),
				typeof(Extensions),
				new PropertyMetadata(null));
		#endregion

		#region - RECURSION -
		/// <summary>
		///   Updates the specified <see cref="DependencyObject"/> only if it is not already
		///   being updated.
		/// </summary>
		public static bool RecursiveUpdate(this DependencyObject dependencyObject, Action recursiveUpdate)
		{
			if (dependencyObject.GetValue(RecursiveUpdateLockProperty) != null)
			{
				return false;
			}
			try
			{
				dependencyObject.SetValue(RecursiveUpdateLockProperty, "Locked");
				recursiveUpdate();
				return true;
			}
			finally
			{
				dependencyObject.ClearValue(RecursiveUpdateLockProperty);
			}
		}
		#endregion
		#region - WINDOW MANAGEMENT -
		public static void GlobalActivate(this Window w)
		{
			//Get the process ID for this window's thread
			var interopHelper = new WindowInteropHelper(w);
			var thisWindowThreadId = Win32.GetWindowThreadProcessId(interopHelper.Handle, IntPtr.Zero);
			var currentForegroundWindowThreadId = Win32.GetWindowThreadProcessId(Win32.GetForegroundWindow(), IntPtr.Zero);

			//Attach this window's thread to the current window's thread
			Win32.AttachThreadInput(currentForegroundWindowThreadId, thisWindowThreadId, true);

			//Set the window position
			Win32.SetWindowPos(interopHelper.Handle, new IntPtr(HWND_TOP), 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

			//Detach the window thread from the current window's thread
			Win32.AttachThreadInput(currentForegroundWindowThreadId, thisWindowThreadId, false);

			//Show and activate the window
			if (w.WindowState == WindowState.Minimized)
			{
				w.WindowState = WindowState.Normal;
			}
			w.Show();
			w.Activate();
		}

		private const uint HWND_TOP = 0;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_SHOWWINDOW = 0x0040;

		public static void SuppressScriptErrors(this WebBrowser webBrowser, bool suppress)
		{
			var field =
				typeof(WebBrowser).GetField(
					"_axIWebBrowser2",
					BindingFlags.Instance | BindingFlags.NonPublic);
				if (field != null)
				{
					var axIWebBrowser2 = field.GetValue(webBrowser);
					if (axIWebBrowser2 != null)
					{
						axIWebBrowser2.GetType().InvokeMember(
						"Silent",
							BindingFlags.SetProperty,
							null,
							axIWebBrowser2,
							new object[] { suppress });
				}
			}
		}

		public static Window FindWindow(this Application application, Func<Window, bool> where)
		{
			if (where == null)
			{
				throw new ArgumentNullException("match");
			}
			return application.Windows.OfType<Window>().FirstOrDefault(w => where(w));
		}

		public static TWindow FindWindow<TWindow>(this Application application, Func<TWindow, bool> where)
			where TWindow : Window
		{
			if (where == null)
			{
				throw new ArgumentNullException("match");
			}
			return application.Windows.OfType<TWindow>().FirstOrDefault(w => where(w));
		}
		#endregion
		#region - ELEMENTS - FrameworkElement
		public static TElement FindName<TElement>(this FrameworkElement element, string name)
			where TElement : DependencyObject
		{
			return element.FindName(name) as TElement;
		}

		public static void SimulateClick(this ButtonBase button)
		{
			button.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { });
		}

		public static int GetDepth(this TreeViewItem element)
		{
			var depth = 0;
			while (element != null)
			{
				var parent = element.FindParent();
				if (parent == null)
				{
					return 0;
				}
				while (parent != null && !(parent is TreeViewItem || parent is TreeView))
				{
					parent = parent.FindParent();
				}
				element = parent as TreeViewItem;
				if (element != null)
				{
					depth++;
				}
			}
			return depth;
		}
		#endregion
		#region - ELEMENTS - DependencyObject
		#region - Logical -
		public static DependencyObject FindLogicalParent(this DependencyObject element)
		{
			return LogicalTreeHelper.GetParent(element);
		}

		public static TElement FindLogicalParent<TElement>(this DependencyObject element)
			where TElement : DependencyObject
		{
			for (var parent = element; parent != null; parent = parent.FindLogicalParent())
			{
				if (parent is TElement)
				{
					return parent as TElement;
				}
			}
			return null;
		}

		public static TElement FindLogicalParent<TElement>(this DependencyObject element, Func<TElement, bool> where)
			where TElement : DependencyObject
		{
			for (var parent = element; parent != null; parent = parent.FindLogicalParent())
			{
				if (parent is TElement && where(parent as TElement))
				{
					return parent as TElement;
				}
			}
			return null;
		}

		#endregion
		#region - Cookies -

		public static IEnumerable<System.Net.Cookie> GetCookies(this System.Net.CookieContainer cookieContainer)
		{
			var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField;
			var arguments = new object[] { };

			HashSet<System.Net.Cookie> cookies = new HashSet<System.Net.Cookie> ();
			// 1) get the hashtable that holds the cookies
			var domains = (Hashtable)cookieContainer.GetType().InvokeMember("m_domainTable", flags, null, cookieContainer, arguments);

			// 2) iterate through the hashtable and get CookieCollection for each domainName
			foreach (var domainName in domains.Keys)
			{
				var domainKey = (string)domainName;

				// the hashtable collection may include entries that starts with "." or do not start with "."
				// we need to cater for both types of entries
				var domain = domainKey[0] == '.' ? domainKey.Substring(1) : domainKey;

				// 3) each domain entry holds a SortedList in m_list whose keys are the cookie paths
				foreach (string path in ((SortedList)domains[domainName].GetType().InvokeMember("m_list", flags, null, domains[domainName], arguments)).Keys)
				{

					// get the Cookies in the CookieCollection
					var pathCookies = cookieContainer.GetCookies(new Uri("https://" + domain + path));

					foreach (System.Net.Cookie cookie in pathCookies)
					{
						cookies.Add(cookie);
					}
				}
			}

			return cookies;
		}



		#endregion

		#region - Visual -

		public static TElement FindChild<TElement>(this DependencyObject element)
			where TElement : DependencyObject
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(element, i);

				if (child != null && child is TElement)
					return (TElement)child;
				else
				{
					TElement childOfChild = FindChild<TElement>(child);

					if (childOfChild != null)
						return childOfChild;
				}
			}

			return null;
		}

		public static TElement FindChild<TElement>(this Application application)
			where TElement : DependencyObject
		{
			foreach (Window window in application.Windows)
			{
				TElement result = FindChild<TElement>(window);

				if (result != null)
					return result;
			}

			return null;
		}

		public static TElement FindChild<TElement>(this DependencyObject element, Func<TElement, bool> where)
			where TElement : DependencyObject
		{
			if (where == null)
			{
				throw new ArgumentNullException("match");
			}
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				var child = VisualTreeHelper.GetChild(element, i);
				if (child != null && child is TElement && where(child as TElement))
				{
					return (TElement)child;
				}
				var childOfChild = child.FindChild(where);
				if (childOfChild != null)
				{
					return childOfChild;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the first visual child in any of the application's windows that satisfies a condition.
		/// </summary>
		/// <typeparam name="TElement">The element type.</typeparam>
		/// <param name="application">The application whose windows are searched.</param>
		/// <param name="where">The condition the element must satisfy.</param>
		public static TElement FindChild<TElement>(this Application application, Func<TElement, bool> where)
			where TElement : DependencyObject
		{
			if (where == null)
			{
				throw new ArgumentNullException("match");
			}
			foreach (Window window in application.Windows)
			{
				TElement result = FindChild(window, where);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		public static DependencyObject FindParent(this DependencyObject element)
		{
			if (element == null)
			{
				return null;
			}
			if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
			{
				// Prefer visual tree to improve performance.
				return VisualTreeHelper.GetParent(element);
			}
			// Fall back on logical tree.
			return LogicalTreeHelper.GetParent(element);
		}

		public static TElement FindParent<TElement>(this DependencyObject element)
			where TElement : DependencyObject
		{
			for (var parent = element; parent != null; parent = parent.FindParent())
			{
				if (parent is TElement)
				{
					return parent as TElement;
				}
			}
			return null;
		}

		public static TElement FindParent<TElement>(this DependencyObject element, Func<TElement, bool> where)
			where TElement : DependencyObject
		{
			for (var parent = element; parent != null; parent = parent.FindParent())
			{
				if (parent is TElement && where(parent as TElement))
				{
					return parent as TElement;
				}
			}
			return null;
		}

		public static Popup FindParentPopup(this DependencyObject element)
		{
			for (var parent = element; parent != null; parent = parent.FindParent())
			{
				if (parent.GetType().Name == "PopupRoot")
				{
					return parent.FindLogicalParent() as Popup;
				}
			}
			return null;
		}
		#endregion
		#region - POPUPS -
		public static void Activate(this Popup popup)
		{
			if (popup.Child != null)
			{
				var source = (HwndSource)PresentationSource.FromVisual(popup.Child);
				if (source != null)
				{
					Win32.SetForegroundWindow(source.Handle);
				}
			}
		}
		#endregion
		#endregion
		#region - COOKIES - CookieContainer
		public static void CopyToSession(CookieContainer cookieContainer, Func<System.Net.Cookie, bool> where = null)
		{
			foreach (System.Net.Cookie cookie in cookieContainer.GetCookies())
			{
					if (where == null || where(cookie))
					{
						try
						{
							System.Windows.Application.SetCookie(new Uri("https://" + cookie.Domain), cookie.ToString());
						}
						catch (Exception ex)
						{
							Trace.TraceError(ex.ToString () );
						}
					}				
			}
		}
		#endregion
		#region - VISUAL -
		public static WPF.Point GetMousePosition(this Visual visual)
		{
			Win32.POINT point;
			Win32.GetCursorPos(out point);
			return visual.PointFromScreen(new WPF.Point(point.X, point.Y));
		}

		public static WPF.Point GetMousePositionInScreenCoordinates(this Visual visual)
		{
			Win32.POINT point;
			Win32.GetCursorPos(out point);

			var source = PresentationSource.FromVisual(visual);
			var scaleX = DefaultDpi * source.CompositionTarget.TransformToDevice.M11;
			var scaleY = DefaultDpi * source.CompositionTarget.TransformToDevice.M22;
			return new WPF.Point((point.X * DefaultDpi) / scaleX, (point.Y * DefaultDpi) / scaleY);
		}

		/// <summary>
		///   Gets the horizontal and vertical ratio of device pixels to device-independent units
		///   for the specified <see cref="Visual"/>.
		/// </summary>
		public static WPF.Size GetPixelScaleFactors(this Visual visual)
		{
			var origin = visual.PointToScreen(new WPF.Point(0, 0));
			var corner = visual.PointToScreen(new WPF.Point(DefaultDpi, DefaultDpi));
			return new WPF.Size((corner.X - origin.X) / DefaultDpi, (corner.Y - origin.Y) / DefaultDpi);
		}
		#endregion
		#region - ElementHost -
		#endregion
		#region - WINDOW -
		public static void SizeToContentWorkaround(this Window window)
		{
			if (window.SizeToContent != SizeToContent.Manual)
			{
				window.Show();
				window.Hide();
				window.InvalidateArrange();
				window.UpdateLayout();
			}
		}
		#endregion
		#region - RESOURCES -
		/// <summary>
		///   Loads a <see cref="ResourceDictionary"/> compiled into the specified assembly.
		///   Returns <see langword="null"/> if it cannot be loaded.
		/// </summary>
		/// <param name="assembly">The assembly holding the resource.</param>
		/// <param name="resourcePath">The path of the resource inside the assembly.</param>
		public static ResourceDictionary GetResourceDictionary(this Assembly assembly, string resourcePath)
		{
			if (resourcePath == null)
			{
				throw new ArgumentNullException("resourcePath");
			}
			try
			{
				var uri = new Uri("/{0};component/{1}".FormatInvariant(assembly.GetName().Name, resourcePath.Replace('\\', '/').TrimStart('/')), UriKind.Relative);
				return Application.LoadComponent(uri) as ResourceDictionary;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Failed to load '{0}' from assembly '{1}'. {2}", resourcePath, assembly.GetName().Name, ex);
			}
			return null;
		}
		#endregion
		#region - COMMANDS -

		/// <summary>
		///   Adds a command handler to a <see cref="UIElement"/>.
		/// </summary>
		public static CommandBinding OnCommand(this UIElement element, RoutedCommand command, Action<object> executed, Func<object, bool> canExecute = null)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (executed == null)
			{
				throw new ArgumentNullException("executed");
			}
			var binding = (canExecute == null)
				? new CommandBinding(command, (s, e) => executed(e.Parameter))
				: new CommandBinding(command, (s, e) => executed(e.Parameter), (s, e) => e.CanExecute = canExecute(e.Parameter));
			element.CommandBindings.Add(binding);
			return binding;
		}
		#endregion
		#region - Keyboard -
		/// <summary>
		/// Check that a key is pressed, and optionally that modifier keys are pressed.
		/// </summary>
		/// <param name="key">The main key to check for.</param>
		/// <param name="modifierKeys">The modifier keys (e.g. Alt, Control) to check for.</param>
		public static bool Match(this KeyEventArgs keyEventArgs, Key key, ModifierKeys modifierKeys = ModifierKeys.None)
		{
			// A modifier key checked on its own is also expected among the pressed modifiers
			switch (key)
			{
				case Key.LeftCtrl:
				case Key.RightCtrl:
					modifierKeys |= ModifierKeys.Control;
					break;
				case Key.LeftAlt:
				case Key.RightAlt:
					modifierKeys |= ModifierKeys.Alt;
					break;
				case Key.LeftShift:
				case Key.RightShift:
					modifierKeys |= ModifierKeys.Shift;
					break;
			}
			// Perform match with pressed keys
			var mainKeyMatched = (keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key) == key;
			var modifierKeysMatched = Keyboard.Modifiers == modifierKeys;
			return mainKeyMatched && modifierKeysMatched;
		}
		#endregion

		#region - IDictionary -
		/// <summary>
		///   Returns the value associated with the specified key, or adds a new key/value pair
		///   if it did not existed and returns the value.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
		{
			if (valueFactory == null)
			{
				throw new ArgumentNullException("valueFactory");
			}
			TValue value;
			if (!dictionary.TryGetValue(key, out value))
			{
				dictionary.Add(key, value = valueFactory(key));
			}
			return value;
		}
		#endregion
		#region - IEnumerable<T> -
		/// <summary>
		///   Returns the element of the sequence with the largest key.
		/// </summary>
		public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
		{
			return source.MaxBy(selector, null);
		}

		/// <summary>
		///   Returns the element of the sequence with the largest key, using the specified
		///   comparer.
		/// </summary>
		public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (selector == null)
			{
				throw new ArgumentNullException("selector");
			}
			comparer = comparer ?? Comparer<TKey>.Default;
			using (var enumerator = source.GetEnumerator())
			{
				if (!enumerator.MoveNext())
				{
					throw new InvalidOperationException("Sequence contains no elements");
				}
				var best = enumerator.Current;
				var bestKey = selector(best);
				while (enumerator.MoveNext())
				{
					var candidate = enumerator.Current;
					var candidateKey = selector(candidate);
					if (comparer.Compare(candidateKey, bestKey) > 0)
					{
						best = candidate;
						bestKey = candidateKey;
					}
				}
				return best;
			}
		}

		/// <summary>
		///   Returns the element of the sequence with the smallest key.
		/// </summary>
		public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
		{
			return source.MinBy(selector, null);
		}

		/// <summary>
		///   Returns the element of the sequence with the smallest key, using the specified
		///   comparer.
		/// </summary>
		public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (selector == null)
			{
				throw new ArgumentNullException("selector");
			}
			comparer = comparer ?? Comparer<TKey>.Default;
			using (var enumerator = source.GetEnumerator())
			{
				if (!enumerator.MoveNext())
				{
					throw new InvalidOperationException("Sequence contains no elements");
				}
				var best = enumerator.Current;
				var bestKey = selector(best);
				while (enumerator.MoveNext())
				{
					var candidate = enumerator.Current;
					var candidateKey = selector(candidate);
					if (comparer.Compare(candidateKey, bestKey) < 0)
					{
						best = candidate;
						bestKey = candidateKey;
					}
				}
				return best;
			}
		}
		#endregion

		#region - List -
		///<summary>
		///  Searches for a matching list item, and if none is found returns the generated value
		///  for the specified parameter.
		///</summary>
		public static TElement GetValue<TElement>(this IList<TElement> list, int index, Func<int, TElement> valueFactory)
		{
			if (valueFactory == null)
			{
				throw new ArgumentNullException("valueFactory");
			}
			if (index >= 0 && index < list.Count)
			{
				return list[index];
			}
			return valueFactory(index);
		}
		#endregion
		#region - IDictionary<TKey, TValue> -
		/// <summary>
		///   Searches for a matching dictionary key, and if none is found returns the generated
		///   value for the specified parameter.
		/// </summary>
		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
		{
			if (valueFactory == null)
			{
				throw new ArgumentNullException("valueFactory");
			}
			TValue value;
			if (key == null || !dictionary.TryGetValue(key, out value))
			{
				value = valueFactory(key);
			}
			return value;
		}

		/// <summary>
		///   Searches for a matching list item, and if none is found returns the default value
		///   for the type.
		/// </summary>
		public static TElement GetValueOrDefault<TElement>(this IList<TElement> list, int index)
		{
			return (index >= 0 && index < list.Count) ? list[index] : default(TElement);
		}

		/// <summary>
		///   Searches for a matching list item, and if none is found returns the specified
		///   default value.
		/// </summary>
		public static TElement GetValueOrDefault<TElement>(this IList<TElement> list, int index, TElement defaultValue)
		{
			return (index >= 0 && index < list.Count) ? list[index] : defaultValue;
		}
		#endregion

		#region - IDictionary<TKey, TValue> -
		/// <summary>
		///   Searches for a matching dictionary key, and if none is found returns the default
		///   value for the type.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			return key != null && dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}

		/// <summary>
		///   Searches for a matching dictionary key, and if none is found returns the specified
		///   default value.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			TValue value;
			return key != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}
		#endregion

		#region - IList<T> -
		/// <summary>
		///   Inserts the specified item immediately after another in a list.
		/// </summary>
		public static bool InsertAfter<T>(this IList<T> list, T item, T after)
		{
			var index = list.IndexOf(after);
			if (index >= 0)
			{
				list.Insert(index + 1, item);
				return true;
			}
			return false;
		}

		/// <summary>
		///   Inserts the specified item immediately before another in a list.
		/// </summary>
		public static bool InsertBefore<T>(this IList<T> list, T item, T before)
		{
			var index = list.IndexOf(before);
			if (index >= 0)
			{
				list.Insert(index, item);
				return true;
			}
			return false;
		}
		#endregion
		#region - string -
		public static string GetMD5Hash(this string text)
		{
			return Encoding.UTF8.GetBytes(text).GetMD5Hash();
		}

		public static string GetMD5Hash(this byte[] array)
		{
			using (var hasher = MD5.Create())
			{
				var data = hasher.ComputeHash(array);
				var builder = new StringBuilder();
				for (var i = 0; i < data.Length; i++)
				{
					builder.Append(data[i].ToString("x2"));
				}
				return builder.ToString();
			}
		}

		public static string GetMD5Hash(this Stream stream)
		{
			using (var hasher = MD5.Create())
			{
				var data = hasher.ComputeHash(stream);
				var builder = new StringBuilder();
				for (var i = 0; i < data.Length; i++)
				{
					builder.Append(data[i].ToString("x2"));
				}
				return builder.ToString();
			}
		}

		public static string GetMD5Hash(this System.Drawing.Bitmap bitmap)
		{
			var bd = bitmap.LockBits(
				new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
				System.Drawing.Imaging.ImageLockMode.ReadOnly,
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			try
			{
				var bytes = new byte[bd.Height * bd.Stride];
				Marshal.Copy(bd.Scan0, bytes, 0, bytes.Length);
				return bytes.GetMD5Hash();
			}
			finally
			{
				bitmap.UnlockBits(bd);
			}
		}
		#endregion
		#region - Stack<T> -
		public static void Discard<T>(this Stack<T> stack, int count)
		{
			while (count > 0 && stack.Count > 0)
			{
				stack.Pop();
				count--;
			}
		}

		public static void Keep<T>(this Stack<T> stack, int count)
		{
			if (count <= 0)
			{
				stack.Clear();
			}
			else if (stack.Count > count)
			{
				var items = new Stack<T>();
				while (stack.Count > 0 && items.Count < count)
				{
					items.Push(stack.Pop());
				}
				stack.Clear();
				while (items.Count > 0)
				{
					stack.Push(items.Pop());
				}
			}
		}
		#endregion
		#region - Bits -

		/// <summary>
		///   Determines whether two single-precision floating-point numbers are near, using a
		///   units in the last place (ULP) representational error threshold.
		/// </summary>
		/// <param name="allowedErrorInUnitsInLastPlace">The allowed error.</param>
		/// <remarks>
		///   <see href="http://www.gamedev.net/topic/571444-comparing-real-numbers/#entry4663533"
		////>
		/// </remarks>
		public static bool Near(this float value1, float value2, int allowedErrorInUnitsInLastPlace = 10)
		{
			var firstBits = new SingleBits(value1).Bits;
			if (firstBits < 0)
			{
				firstBits = Int32.MinValue - firstBits;
			}
			var secondBits = new SingleBits(value2).Bits;
			if (secondBits < 0)
			{
				secondBits = Int32.MinValue - secondBits;
			}
			var difference = firstBits - secondBits;
			return difference > Int32.MinValue && Math.Abs(difference) < allowedErrorInUnitsInLastPlace;
		}

		[StructLayout(LayoutKind.Explicit, Size = 4)]
		private struct SingleBits
		{
			#region - Fields -
			[FieldOffset(0)]
			public Single Value;
			[FieldOffset(0)]
			public Int32 Bits;
			#endregion

			#region - Constructors -
			public SingleBits(float value)
				: this()
			{
				Value = value;
			}
			#endregion
		}

		/// <summary>
		///   Determines whether two double-precision floating-point numbers are near, using a
		///   units in the last place (ULP) representational error threshold.
		/// </summary>
		/// <param name="allowedErrorInUnitsInLastPlace">The allowed error.</param>
		/// <remarks>
		///   <see href="http://www.gamedev.net/topic/571444-comparing-real-numbers/#entry4663533"
		////>
		/// </remarks>
		public static bool Near(this double value1, double value2, int allowedErrorInUnitsInLastPlace = 10)
		{
			var firstBits = new DoubleBits(value1).Bits;
			if (firstBits < 0)
			{
				firstBits = Int64.MinValue - firstBits;
			}
			var secondBits = new DoubleBits(value2).Bits;
			if (secondBits < 0)
			{
				secondBits = Int64.MinValue - secondBits;
			}
			var difference = firstBits - secondBits;
			return difference > Int64.MinValue && Math.Abs(difference) < allowedErrorInUnitsInLastPlace;
		}

		[StructLayout(LayoutKind.Explicit, Size = 8)]
		private struct DoubleBits
		{
			#region - Fields -
			[FieldOffset(0)]
			public Double Value;
			[FieldOffset(0)]
			public Int64 Bits;
			#endregion

			#region - Constructors -
			public DoubleBits(double value)
				: this()
			{
				Value = value;
			}
			#endregion
		}
		#endregion

		#region - Events -
		/// <summary>
		///   Raises a new event.
		/// </summary>
		public static void Raise(this EventHandler eventHandler, object sender)
		{
			eventHandler.Raise(sender, EventArgs.Empty);
		}

		/// <summary>
		///   Raises a new event.
		/// </summary>
		public static void Raise(this EventHandler eventHandler, object sender, EventArgs eventArgs)
		{
			if (eventHandler != null)
			{
				eventHandler(sender, eventArgs);
			}
		}

		/// <summary>
		///   Raises a new event.
		/// </summary>
		public static void Raise<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs eventArgs)
		{
			if (eventHandler != null)
			{
				eventHandler(sender, eventArgs);
			}
		}

		/// <summary>
		///   Raises a new event.
		/// </summary>
		public static void Raise<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, Func<TEventArgs> eventArgsFactory)
			where TEventArgs : EventArgs
		{
			if (eventArgsFactory == null)
			{
				throw new ArgumentNullException("eventArgsFactory");
			}
			if (eventHandler != null)
			{
				eventHandler(sender, eventArgsFactory());
			}
		}
		#endregion
		#region - Exceptions -

		/// <summary>
		///   Preserves the stack trace of the specified <see cref="Exception"/>.
		/// </summary>
		public static Exception PreserveStackTrace(this Exception exception)
		{
			var cd = new StreamingContext(StreamingContextStates.CrossAppDomain);
			var om = new ObjectManager(null, cd);
			var si = new SerializationInfo(exception.GetType(), new FormatterConverter());

			exception.GetObjectData(si, cd);
			om.RegisterObject(exception, 1, si); // registration doesn't actually do fixup
			om.DoFixups(); // ObjectManager calls SerializationEvents and calls ctor

			return exception;
		}
		#endregion
		#region - PropertyChanged -
		private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> PropertyChangedEventArgs =
			new ConcurrentDictionary<string, PropertyChangedEventArgs>();

		/// <summary>
		///   Raises a new event for the specified property name.
		/// </summary>
		public static void Raise(this PropertyChangedEventHandler eventHandler, object sender, string propertyName)
		{
			propertyName = propertyName ?? String.Empty;
			if (eventHandler != null)
			{
				eventHandler(sender, PropertyChangedEventArgs.GetOrAdd(propertyName, name => new PropertyChangedEventArgs(name)));
			}
		}
		#endregion
		#region - CollectionChanged -
		private static readonly NotifyCollectionChangedEventArgs Reset =
			new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

		/// <summary>
		///   Raises a new event indicating that a collection should be reloaded.
		/// </summary>
		public static void Raise(this NotifyCollectionChangedEventHandler eventHandler, object sender)
		{
			if (eventHandler != null)
			{
				eventHandler(sender, Reset);
			}
		}
		#endregion
		#region - BinaryReader -
		#region - Integers -
		public static Short2 ReadShort2(this BinaryReader reader)
		{
			return new Short2 { X = reader.ReadInt16(), Y = reader.ReadInt16() };
		}

		public static Short3 ReadShort3(this BinaryReader reader)
		{
			return new Short3 { X = reader.ReadInt16(), Y = reader.ReadInt16(), Z = reader.ReadInt16() };
		}

		public static Short4 ReadShort4(this BinaryReader reader)
		{
			return new Short4 { X = reader.ReadInt16(), Y = reader.ReadInt16(), Z = reader.ReadInt16(), W = reader.ReadInt16() };
		}

		public static UShort2 ReadUShort2(this BinaryReader reader)
		{
			return new UShort2 { X = reader.ReadUInt16(), Y = reader.ReadUInt16() };
		}

		public static UShort3 ReadUShort3(this BinaryReader reader)
		{
			return new UShort3 { X = reader.ReadUInt16(), Y = reader.ReadUInt16(), Z = reader.ReadUInt16() };
		}

		public static UShort4 ReadUShort4(this BinaryReader reader)
		{
			return new UShort4 { X = reader.ReadUInt16(), Y = reader.ReadUInt16(), Z = reader.ReadUInt16(), W = reader.ReadUInt16() };
		}

		public static Int2 ReadInt2(this BinaryReader reader)
		{
			return new Int2 { X = reader.ReadInt32(), Y = reader.ReadInt32() };
		}

		public static Int3 ReadInt3(this BinaryReader reader)
		{
			return new Int3 { X = reader.ReadInt32(), Y = reader.ReadInt32(), Z = reader.ReadInt32() };
		}

		public static Int4 ReadInt4(this BinaryReader reader)
		{
			return new Int4 { X = reader.ReadInt32(), Y = reader.ReadInt32(), Z = reader.ReadInt32(), W = reader.ReadInt32() };
		}
		#endregion
		#region - Floats -
		public static Float2 ReadFloat2(this BinaryReader reader)
		{
			return new Float2 { X = reader.ReadSingle(), Y = reader.ReadSingle() };
		}

		public static Float3 ReadFloat3(this BinaryReader reader)
		{
			return new Float3 { X = reader.ReadSingle(), Y = reader.ReadSingle(), Z = reader.ReadSingle() };
		}

		public static Float4 ReadFloat4(this BinaryReader reader)
		{
			return new Float4 { X = reader.ReadSingle(), Y = reader.ReadSingle(), Z = reader.ReadSingle(), W = reader.ReadSingle() };
		}
		#endregion
		#region - Doubles -
		public static Double2 ReadDouble2(this BinaryReader reader)
		{
			return new Double2 { X = reader.ReadDouble(), Y = reader.ReadDouble() };
		}

		public static Double3 ReadDouble3(this BinaryReader reader)
		{
			return new Double3 { X = reader.ReadDouble(), Y = reader.ReadDouble(), Z = reader.ReadDouble() };
		}

		public static Double4 ReadDouble4(this BinaryReader reader)
		{
			return new Double4 { X = reader.ReadDouble(), Y = reader.ReadDouble(), Z = reader.ReadDouble(), W = reader.ReadDouble() };
		}
		#endregion
		#region - Other -
		/// <summary>
		///   Reads a 4x4 single-precision floating-point matrix.
		/// </summary>
		public static Float4x4 ReadFloat4x4(this BinaryReader reader)
		{
			return new Float4x4
			{
				M11 = reader.ReadSingle(),
				M21 = reader.ReadSingle(),
				M31 = reader.ReadSingle(),
				M41 = reader.ReadSingle(),
				M12 = reader.ReadSingle(),
				M22 = reader.ReadSingle(),
				M32 = reader.ReadSingle(),
				M42 = reader.ReadSingle(),
				M13 = reader.ReadSingle(),
				M23 = reader.ReadSingle(),
				M33 = reader.ReadSingle(),
				M43 = reader.ReadSingle(),
				M14 = reader.ReadSingle(),
				M24 = reader.ReadSingle(),
				M34 = reader.ReadSingle(),
				M44 = reader.ReadSingle(),
			};
		}

		public static Guid ReadGuid(this BinaryReader reader)
		{
			return new Guid(reader.ReadBytes(16));
		}

		public static FourCC ReadFourCC(this BinaryReader reader)
		{
			return new FourCC { B1 = reader.ReadByte(), B2 = reader.ReadByte(), B3 = reader.ReadByte(), B4 = reader.ReadByte() };
		}

		public static RGBA ReadRGBA(this BinaryReader reader)
		{
			return new RGBA { R = reader.ReadByte(), G = reader.ReadByte(), B = reader.ReadByte(), A = reader.ReadByte() };
		}

		public static Angle ReadAngle(this BinaryReader reader)
		{
			return Angle.FromRadians(reader.ReadDouble());
		}

		public static Area ReadArea(this BinaryReader reader)
		{
			return new Area(reader.ReadDouble());
		}

		public static Length ReadLength(this BinaryReader reader)
		{
			return new Length(reader.ReadDouble());
		}

		public static Mass ReadMass(this BinaryReader reader)
		{
			return new Mass(reader.ReadDouble());
		}

		public static Volume ReadVolume(this BinaryReader reader)
		{
			return new Volume(reader.ReadDouble());
		}
		#endregion
		#region - Packed -

		/// <summary>
		///   Reads a packed 32-bit integer. Stored in zig-zag encoding form for more compact
		///   8-bit storage of small 32-bit integers (half of steam cloud storage is 32-bit
		///   integers).
		/// </summary>
		/// <param name="reader">The reader.</param>
		public static int ReadPackedInt32(this BinaryReader reader)
		{
			long value = 0;
			for (var i = 0; i < sizeof(int) + 1; i++)
			{
				var b = reader.ReadByte();
				value |= (long)(b & 0x7F) << (i * 7);
				if ((b & 0x80) == 0)
				{
					break;
				}
			}
			if ((value & 1) == 1)
			{
				value = -(value >> 1);
			}
			else
			{
				value = value >> 1;
			}
			return (int)value;
		}
		#endregion
		#endregion
		#region - COLLECTION -
		public static T[] RemoveAll<T>(this ICollection<T> collection)
		{
			var items = collection.ToArray();
			collection.Clear();
			return items;
		}
		#endregion
		#region - CONTROL -
		public static void TemplatedPart<TPart>(this Control control, string partName, Action<TPart> withPart)
			where TPart : class
		{
			if (partName == null)
			{
				throw new ArgumentNullException("partName");
			}
			if (withPart == null)
			{
				throw new ArgumentNullException("withPart");
			}
			if (control.Template != null)
			{
				var part = control.Template.FindName(partName, control) as TPart;
				if (part != null)
				{
					withPart(part);
				}
			}
		}
		#endregion
		#region - BitArray -
		public static BitArray ToBitArray(this byte[] array)
		{
			return new BitArray(array);
		}

		public static byte[] ToByteArray(this BitArray bitArray)
		{
			var array = new byte[(bitArray.Length + 7) / 8]; // rounds up
			bitArray.CopyTo(array, 0);
			return array;
		}
		#endregion
		#region - Byte[] -
		public static byte[] ToByteArray(this Bitmap bitmap)
		{
			using (var source = new MemoryStream())
			{
				bitmap.Save(source, ImageFormat.Png);
				return source.ToArray();
			}
		}
		#endregion
		#region - HashSet<T> -

		/// <summary>
		///   Returns a <see cref="HashSet{T}"/> containing the elements of the specified
		///   <see cref="IEnumerable{T}"/>.
		/// </summary>
		public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
		{
			return new HashSet<T>(source);
		}

		/// <summary>
		///   Returns a <see cref="HashSet{T}"/> containing the elements of the specified
		///   <see cref="IEnumerable{T}"/> using the specified <see
		///   cref="IEqualityComparer{T}"/>.
		/// </summary>
		public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
		{
			return new HashSet<T>(source, comparer);
		}
		#endregion
		#region - String -
		/// <summary>
		///   Formats a string using the invariant culture.
		/// </summary>
		/// <param name="format">The composite format string.</param>
		/// <param name="data">The objects to format.</param>
		/// <returns>The formatted text.</returns>
		public static string FormatInvariant(this string format, params object[] data)
		{
			return String.Format(CultureInfo.InvariantCulture, format, data);
		}

		/// <summary>
		///   Returns a substring that is the specified number of characters removed from the end
		///   of the current string.
		/// </summary>
		/// <param name="text">The current string.</param>
		/// <param name="characters">The number of characters to remove from the current string.</param>
		/// <returns>The text with characters removed from the end.</returns>
		public static string TrimEnd(this string text, int characters)
		{
			if (characters < 0)
			{
				throw new ArgumentOutOfRangeException("characters", "Must be greater or equal to zero.");
			}
			return text.Substring(0, Math.Max(0, text.Length - characters));
		}

		/// <summary>
		///   Returns a substring that is the specified number of characters removed from the
		///   start of the current string.
		/// </summary>
		/// <param name="text">The current string.</param>
		/// <param name="characters">The number of characters to remove from the current string.</param>
		/// <returns>The text with characters removed from the start.</returns>
		public static string TrimStart(this string text, int characters)
		{
			if (characters < 0)
			{
				throw new ArgumentOutOfRangeException("characters", "Must be greater or equal to zero.");
			}
			return text.Substring(Math.Min(characters, text.Length));
		}
		#endregion
		# region - String Parsing -
		/// <summary>
		///   Converts a string to a <see cref="Boolean"/>. Returns <see langword="null"/> if the
		///   string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <returns>
		///   The string as a <see cref="Boolean"/> value or <see langword="null"/> if the string
		///   does not represent a valid value.
		/// </returns>
		public static bool? ParseAsBoolean(this string text)
		{
			bool value;
			return text != null && Boolean.TryParse(text, out value) ? value : (bool?)null;
		}

		/// <summary>
		///   Converts a string to a <see cref="Boolean"/>. Returns the specified default value
		///   if the string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="defaultValue">The value to use if the string is not convertible.</param>
		/// <returns>
		///   The string as a <see cref="Boolean"/> value or <paramref name="defaultValue"/> if
		///   the string does not represent a valid value.
		/// </returns>
		public static bool ParseAsBoolean(this string text, bool defaultValue)
		{
			bool value;
			return text != null && Boolean.TryParse(text, out value) ? value : defaultValue;
		}

		/// <summary>
		///   Converts a string to an <see cref="Int32"/>. Returns <see langword="null"/> if the
		///   string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="numberStyle">
		///   One or more enumeration values that indicate the style elements that can be present
		///   in <paramref name="text"/>. A typical value to specify is <see
		///   cref="NumberStyles.Integer"/>.
		/// </param>
		/// <param name="formatProvider">
		///   An object that supplies culture-specific formatting information about <paramref
		///   name="text"/>.
		/// </param>
		/// <returns>
		///   The string as an <see cref="Int32"/> value or <see langword="null"/> if the string
		///   does not represent a valid value.
		/// </returns>
		public static int? ParseAsInt32(this string text, NumberStyles numberStyle = NumberStyles.Integer, IFormatProvider formatProvider = null)
		{
			int value;
			return text != null && Int32.TryParse(text, numberStyle, formatProvider, out value) ? value : (int?)null;
		}

		/// <summary>
		///   Converts a string to an <see cref="Int32"/>. Returns the specified default value if
		///   the string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="defaultValue">The value to use if the string is not convertible.</param>
		/// <param name="numberStyle">
		///   One or more enumeration values that indicate the style elements that can be present
		///   in <paramref name="text"/>. A typical value to specify is <see
		///   cref="NumberStyles.Integer"/>.
		/// </param>
		/// <param name="formatProvider">
		///   An object that supplies culture-specific formatting information about <paramref
		///   name="text"/>.
		/// </param>
		/// <returns>
		///   The string as an <see cref="Int32"/> value or <paramref name="defaultValue"/> if the
		///   string does not represent a valid value.
		/// </returns>
		public static int ParseAsInt32(this string text, int defaultValue, NumberStyles numberStyle = NumberStyles.Integer, IFormatProvider formatProvider = null)
		{
			int value;
			return text != null && Int32.TryParse(text, numberStyle, formatProvider, out value) ? value : defaultValue;
		}

		/// <summary>
		///   Converts a string to a <see cref="Double"/>. Returns <see langword="null"/> if the
		///   string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="numberStyle">
		///   One or more enumeration values that indicate the style elements that can be present
		///   in <paramref name="text"/>. A typical value to specify is <see
		///   cref="NumberStyles.Float"/>.
		/// </param>
		/// <param name="formatProvider">
		///   An object that supplies culture-specific formatting information about <paramref
		///   name="text"/>.
		/// </param>
		/// <returns>
		///   The string as a <see cref="Double"/> value or <see langword="null"/> if the string
		///   does not represent a valid value.
		/// </returns>
		public static double? ParseAsDouble(this string text, NumberStyles numberStyle = NumberStyles.Float, IFormatProvider formatProvider = null)
		{
			double value;
			return text != null && Double.TryParse(text, numberStyle, formatProvider, out value) ? value : (double?)null;
		}

		/// <summary>
		///   Converts a string to a <see cref="Double"/>. Returns the specified default value if
		///   the string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="defaultValue">The value to use if the string is not convertible.</param>
		/// <param name="numberStyle">
		///   One or more enumeration values that indicate the style elements that can be present
		///   in <paramref name="text"/>. A typical value to specify is <see
		///   cref="NumberStyles.Float"/>.
		/// </param>
		/// <param name="formatProvider">
		///   An object that supplies culture-specific formatting information about <paramref
		///   name="text"/>.
		/// </param>
		/// <returns>
		///   The string as a <see cref="Double"/> value or <paramref name="defaultValue"/> if the
		///   string does not represent a valid value.
		/// </returns>
		public static double ParseAsDouble(this string text, double defaultValue, NumberStyles numberStyle = NumberStyles.Float, IFormatProvider formatProvider = null)
		{
			double value;
			return text != null && Double.TryParse(text, numberStyle, formatProvider, out value) ? value : defaultValue;
		}

		/// <summary>
		///   Converts a string to a <see cref="Enum"/>. Returns <see langword="null"/> if the
		///   string does not represent a valid value.
		/// </summary>
		/// <param name="text">The string to convert.</param>
		/// <param name="ignoreCase">
		///   <see langword="true"/> to ignore case; <see langword="false"/> to regard case.
		/// </param>
		/// <returns>
		///   The string as a <see cref="Enum"/> value or <see langword="null"/> if the string
		///   does not represent a valid value.
		/// </returns>
		public static TEnum? ParseAsEnum<TEnum>(this string text, bool ignoreCase = false)
			where TEnum : struct
		{
			TEnum value;
			return text != null && Enum.TryParse(text, ignoreCase, out value) ? value : (TEnum?)null;
		}

		/// <summary>
		///   Gets the corresponding object of an Enum type <typeparamref name="TEnum"/> from a
		///   specified string. Returns specified default value if the string does not represent
		///   a valid value.
		/// </summary>
		/// <param name="text">The text to parse as an enum object.</param>
		/// <param name="defaultValue">The value to use if the string is not convertible.</param>
		/// <param name="ignoreCase">
		///   <see langword="true"/> to ignore case; <see langword="false"/> to regard case.
		/// </param>
		/// <returns>
		///   The string as a <see cref="Enum"/> value or <paramref name="defaultValue"/> if the
		///   string does not represent a valid value.
		/// </returns>
		public static TEnum ParseAsEnum<TEnum>(this string text, TEnum defaultValue, bool ignoreCase = false)
			where TEnum : struct
		{
			TEnum value;
			return text != null && Enum.TryParse(text, ignoreCase, out value) ? value : defaultValue;
		}
		#endregion

		#region - Methods -
		#region - IDictionary -
		public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			if (key != null && !dictionary.IsReadOnly && !dictionary.ContainsKey(key))
			{
				dictionary.Add(key, value);
				return true;
			}
			return false;
		}

		public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
		{
			if (key != null && !dictionary.IsReadOnly && !dictionary.ContainsKey(key))
			{
				dictionary.Add(key, valueFactory(key));
				return true;
			}
			return false;
		}

		public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue removedValue)
		{
			if (key != null && !dictionary.IsReadOnly && dictionary.TryGetValue(key, out removedValue))
			{
				return dictionary.Remove(key);
			}
			removedValue = default(TValue);
			return false;
		}

		public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			if (key != null && !dictionary.IsReadOnly && dictionary.ContainsKey(key))
			{
				dictionary[key] = value;
				return true;
			}
			return false;
		}

		public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value, out TValue replaced)
		{
			if (key != null && !dictionary.IsReadOnly && dictionary.TryGetValue(key, out replaced))
			{
				dictionary[key] = value;
				return true;
			}
			replaced = default(TValue);
			return false;
		}

		public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue, TValue> updateValue)
		{
			TValue value;
			if (key != null && !dictionary.IsReadOnly && dictionary.TryGetValue(key, out value))
			{
				dictionary[key] = updateValue(key, value);
				return true;
			}
			return false;
		}

		/// <summary>
		///   Returns the same <see cref="IDictionary{TKey, TValue}"/> after executing the
		///   specified <see cref="Action{T}"/> on the value associated with the specified key.
		/// </summary>
		public static IDictionary<TKey, TValue> WithValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Action<TValue> withValue)
		{
			if (withValue == null)
			{
				throw new ArgumentNullException("withValue");
			}
			TValue value;
			if (dictionary.TryGetValue(key, out value))
			{
				withValue(value);
			}
			return dictionary;
		}
		#endregion
		#region - BinaryWriter -
		#region - Integers -
		public static void Write(this BinaryWriter writer, Short2 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void Write(this BinaryWriter writer, Short3 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
		}

		public static void Write(this BinaryWriter writer, Short4 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
			writer.Write(value.W);
		}

		public static void Write(this BinaryWriter writer, UShort2 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void Write(this BinaryWriter writer, UShort3 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
		}

		public static void Write(this BinaryWriter writer, UShort4 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
			writer.Write(value.W);
		}

		public static void Write(this BinaryWriter writer, Int2 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void Write(this BinaryWriter writer, Int3 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
		}

		public static void Write(this BinaryWriter writer, Int4 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
			writer.Write(value.W);
		}
		#endregion
		#region - Floats -
		public static void Write(this BinaryWriter writer, Float2 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void Write(this BinaryWriter writer, Float3 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
		}

		public static void Write(this BinaryWriter writer, Float4 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
			writer.Write(value.W);
		}
		#endregion
		#region - Doubles -
		public static void Write(this BinaryWriter writer, Double2 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		public static void Write(this BinaryWriter writer, Double3 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
		}

		public static void Write(this BinaryWriter writer, Double4 value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Z);
			writer.Write(value.W);
		}
		#endregion
		#region - Other -
		public static void Write(this BinaryWriter writer, Float4x4 value)
		{
			writer.Write(value.M11);
			writer.Write(value.M21);
			writer.Write(value.M31);
			writer.Write(value.M41);
			writer.Write(value.M12);
			writer.Write(value.M22);
			writer.Write(value.M32);
			writer.Write(value.M42);
			writer.Write(value.M13);
			writer.Write(value.M23);
			writer.Write(value.M33);
			writer.Write(value.M43);
			writer.Write(value.M14);
			writer.Write(value.M24);
			writer.Write(value.M34);
			writer.Write(value.M44);
		}

		public static void Write(this BinaryWriter writer, Guid value)
		{
			writer.Write(value.ToByteArray());
		}

		public static void Write(this BinaryWriter writer, FourCC value)
		{
			writer.Write(value.B1);
			writer.Write(value.B2);
			writer.Write(value.B3);
			writer.Write(value.B4);
		}

		public static void Write(this BinaryWriter writer, RGBA value)
		{
			writer.Write(value.R);
			writer.Write(value.G);
			writer.Write(value.B);
			writer.Write(value.A);
		}

		public static void Write(this BinaryWriter writer, Angle value)
		{
			writer.Write(value.Radians);
		}

		public static void Write(this BinaryWriter writer, Area value)
		{
			writer.Write(value.SquareMillimeters);
		}

		public static void Write(this BinaryWriter writer, Length value)
		{
			writer.Write(value.Millimeters);
		}

		public static void Write(this BinaryWriter writer, Mass value)
		{
			writer.Write(value.Kilograms);
		}

		public static void Write(this BinaryWriter writer, Volume value)
		{
			writer.Write(value.CubicMillimeters);
		}
		#endregion
		#region - Packed -

		/// <summary>
		///   Writes a packed 32-bit integer. Stored in zig-zag encoding form for more compact
		///   8-bit storage of small 32-bit integers (half of steam cloud storage is 32-bit
		///   integers).
		/// </summary>
		public static void WritePackedInt32(this BinaryWriter writer, int value)
		{
			long x = value;
			if (x < 0)
			{
				x = ((-x) << 1) | 1;
			}
			else
			{
				x = x << 1;
			}
			for (var i = 0; i < sizeof(int) + 1; i++)
			{
				var b = (byte)(x & 0x7F);
				x >>= 7;
				if (x != 0)
				{
					b |= 0x80;
				}
				writer.Write(b);
				if (x == 0)
				{
					break;
				}
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
