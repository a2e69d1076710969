using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using Fusion;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Net.Http;
using WinForms = System.Windows.Forms;
using WPF = System.Windows;
using System.Xml.Serialization;


namespace Fusion
{
	public static partial class Extensions
	{
		#region - COLLECTION - Deprecated
		/// <summary>
		///   Adds a range of items to the specified target.
		/// </summary>
		public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			var list = target as List<T>;
			if (list != null)
			{
				list.AddRange(source);
			}
			else
			{
				foreach (var item in source)
				{
					target.Add(item);
				}
			}
		}
		#endregion
		#region - READONLY - Deprecated

		/// <summary>
		///   Returns a read-only wrapper for the specified collection.
		/// </summary>
		public static ReadOnlyCollection<T> AsReadOnly<T>(this IList<T> collection)
		{
			return new ReadOnlyCollection<T>(collection);
		}

		/// <summary>
		///   Returns a read-only wrapper for the specified collection.
		/// </summary>
		public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> collection)
		{
			return new ReadOnlyObservableCollection<T>(collection);
		}

		/// <summary>
		///   Returns a read-only wrapper for the specified collection.
		/// </summary>
		public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> instance)
		{
			return new ReadOnlyDictionary<TKey, TValue>(instance);
		}

		/// <summary>
		///   Returns a read-only wrapper for the specified collection.
		/// </summary>
		public static ReadOnlySet<T> AsReadOnly<T>(this ISet<T> instance)
		{
			return new ReadOnlySet<T>(instance);
		}
		#endregion
		#region - TUPLE -
		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1>(this IEnumerable<Tuple<T1>> sequence, Action<T1> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2>(this IEnumerable<Tuple<T1, T2>> sequence, Action<T1, T2> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2, T3>(this IEnumerable<Tuple<T1, T2, T3>> sequence, Action<T1, T2, T3> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2, T3, T4>(this IEnumerable<Tuple<T1, T2, T3, T4>> sequence, Action<T1, T2, T3, T4> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3, value.Item4);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2, T3, T4, T5>(this IEnumerable<Tuple<T1, T2, T3, T4, T5>> sequence, Action<T1, T2, T3, T4, T5> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2, T3, T4, T5, T6>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6>> sequence, Action<T1, T2, T3, T4, T5, T6> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5, value.Item6);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence.
		/// </summary>
		public static void ForEach<T1, T2, T3, T4, T5, T6, T7>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6, T7>> sequence, Action<T1, T2, T3, T4, T5, T6, T7> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5, value.Item6, value.Item7);
			}
		}

		/// <summary>
		///   Performs the specified action on the items of each tuple in the sequence, passing
		///   the rest item as the last argument.
		/// </summary>
		public static void ForEach<T1, T2, T3, T4, T5, T6, T7, T8>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6, T7, T8>> sequence, Action<T1, T2, T3, T4, T5, T6, T7, T8> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5, value.Item6, value.Item7, value.Rest);
			}
		}
		#endregion

		#region - METHODS -
		#region - Delegate -
		/// <summary>
		///   Performs the specified action on each element of an <see cref="IEnumerable{T}"/>.
		/// </summary>
		/// <param name="sequence"></param>
		/// <param name="action"></param>
		public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var value in sequence)
			{
				action(value);
			}
		}

		/// <summary>
		///   Performs the specified action on the key and value of each pair in the sequence.
		/// </summary>
		public static void ForEach<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> sequence, Action<TKey, TValue> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var pair in sequence)
			{
				action(pair.Key, pair.Value);
			}
		}
		#endregion
		#endregion
	}
}
