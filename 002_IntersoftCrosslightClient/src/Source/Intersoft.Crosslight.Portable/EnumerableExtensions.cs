using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
	/// <summary>
	/// Provides extended functionality to <see cref="System.Collections.IEnumerable"/> interface,
	/// primarily for creating index path.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Converts a generic sequence to an observable collection.
		/// </summary>
		/// <typeparam name="T">The type of element in the sequence.</typeparam>
		/// <param name="obj">The object instance associated with this extension.</param>
		/// <returns>An observable collection.</returns>
		public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> obj)
		{
			if (obj is ObservableCollection<T>)
				return (obj as ObservableCollection<T>);

			if (obj != null)
				return new ObservableCollection<T>(obj);

			return null;
		}

		/// <summary>
		/// Searches for the specified object and returns the index of the first occurrence within the entire <paramref name="obj"/>.
		/// </summary>
		/// <typeparam name="T">The type of element in the sequence.</typeparam>
		/// <param name="obj">The object instance associated with this extension.</param>
		/// <param name="value">The object to locate in the enumerator.</param>
		/// <returns>
		///     The zero-based index of the first occurrence of value within the entire <paramref name="obj"/>, if found; otherwise, –1.
		/// </returns>
		public static int IndexOf<T>(this IEnumerable<T> obj, T value)
		{
			return obj.IndexOf(value, null);
		}

		/// <summary>
		/// Searches for the specified object and returns the index of the first occurrence within the entire <paramref name="obj"/>.
		/// If <paramref name="comparer"/> is provided then the <paramref name="comparer"/> function is used to determine equality.
		/// </summary>
		/// <typeparam name="T">The type of element in the sequence.</typeparam>
		/// <param name="obj">The object instance associated with this extension.</param>
		/// <param name="value">The object to locate in the enumerator.</param>
		/// <param name="comparer">The comparer function.</param>
		/// <returns>
		///     The zero-based index of the first occurrence of value within the entire <paramref name="obj"/>, if found; otherwise, –1.
		/// </returns>
		public static int IndexOf<T>(this IEnumerable<T> obj, T value, IEqualityComparer<T> comparer)
		{
			int result = -1;

			if (comparer == null)
				comparer = EqualityComparer<T>.Default;

			int index = 0;
			foreach (var item in obj)
			{
				if (comparer.Equals(item, value))
				{
					result = index;
					break;
				}
				index++;
			}

			return result;
		}

		/// <summary>
		/// Updates the hierarchy index path for a specific item.
		/// </summary>
		/// <param name="obj">The object instance associated with this extension.</param>
		/// <param name="item">The object to locate and update the index path as key.</param>
		public static void UpdateIndexPath(this IEnumerable obj, object item)
		{
			int sectionIndex = 0;

			foreach (IGroupItem group in obj)
			{
				if (group.Items.Contains(item))
				{
					ManagedPropertyBag.SetValue(
						item,
						"IndexPath", 
						new int[] { group.Items.IndexOf(item), sectionIndex, group.Items.Count }
					);
				}
				sectionIndex++;
			}
		}

		public static void UpdateIndexPath(this IEnumerable obj)
		{
			int sectionIndex = 0;

			foreach (IGroupItem group in obj)
			{
				int index = 0;
				foreach (var item in group.Items)
				{
					ManagedPropertyBag.SetValue(
						item,
						"IndexPath", 
						new int[] { index, sectionIndex, group.Items.Count }
					);
					index++; 
				}

				sectionIndex++;
			}
		}

		/// <summary>
		/// Gets the index path for specified item.
		/// </summary>
		/// <param name="obj">The object instance associated with this extension.</param>
		/// <param name="item">The object to locate and update the index path as key.</param>
		/// <returns>
		/// An index path that relates to hierarchy index path of specified item, if found; otherwise, <c>null</c>
		/// .
		/// </returns>
		public static IndexPath GetIndexPath(this IEnumerable obj, object item)
		{
			var ip = ManagedPropertyBag.GetValue(item, "IndexPath") as int[];

			if (ip != null)
			{
				var result = IndexPath.FromRowSection(ip[0], ip[1]);
				result.IsLastItem = (ip[2] == 1);
				return result;
			}

			return null;
		}
	}
}
