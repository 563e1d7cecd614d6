using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
	/// <summary>
	/// Extension class for MemberInfo, PropertyInfo, FieldInfo or Type classes.
	/// </summary>
	public static class TypeExtensions
	{
		#region MemberInfo

		/// <summary>
		/// Gets the first matching attribute in the list of attributes for a member.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="info">For internal use.</param>
		/// <returns></returns>
		public static T GetAttribute<T>(this MemberInfo info) where T : Attribute
		{
			T attribute = (T)info.GetCustomAttributes(typeof(T), true).FirstOrDefault();
			return attribute;
		}

		/// <summary>
		/// Gets the first attribute of type T in the array, or null.
		/// </summary>
		public static T GetAttribute<T>(this Attribute[] attributes) where T : Attribute
		{
			return attributes.FirstOrDefault(o => o.GetType() == typeof(T)) as T;
		}

		/// <summary>
		/// Gets all matching attributes in the list of attributes for a member.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="info">For internal use.</param>
		/// <returns></returns>
		public static IEnumerable<T> GetAttributes<T>(this MemberInfo info) where T : Attribute
		{
			return info.GetCustomAttributes(typeof(T), true).OfType<T>().AsEnumerable();
		}
		#endregion

		#region Type

		/// <summary>
		/// Gets the item type from a generic type.
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public static Type GetItemType(this Type source)
		{
			if (source.IsGenericType)
			{
				Type[] genericArguments = source.GetGenericArguments();
				if (genericArguments != null && genericArguments.Length > 0)
					return genericArguments[0];
			}

			return null;
		}

		/// <summary>
		/// Gets the property path information. For internal use.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public static PropertyInfo GetNestedProperty(this Type source, string propertyName)
		{
			PropertyInfo propertyInfo = null;

			bool first = true;
			bool second = false;
			string[] levels = propertyName.Split('.');
			propertyName = String.Empty;

			for (int i = 0; i < levels.Length; i++)
			{
				string level = levels[i];

				if (first)
				{
					first = false;
					second = true;
					propertyInfo = source.GetProperty(level);
				}
				else if (second)
				{
					propertyName = level;
					second = false;
				}
				else
				{
					propertyName = propertyName + "." + level;
				}
			}

			if (propertyInfo == null)
				return null;

			if (levels.Length == 1)
				return propertyInfo;

			return GetNestedProperty(propertyInfo.PropertyType, propertyName);
		}

		/// <summary>
		/// Gets the nested property type.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public static Type GetNestedPropertyType(this Type source, string propertyName)
		{
			PropertyInfo info = GetNestedProperty(source, propertyName);

			if (info != null)
				return info.PropertyType;

			return null;
		}
		#endregion
	}
}
