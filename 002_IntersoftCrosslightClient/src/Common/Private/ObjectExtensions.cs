/*
 * Reads a named public property of any object through compiled expression-tree getters. The
 * getters are cached in propCache by runtime type and member name, so reflection and compilation
 * happen once per pair. GetValue checks the name against the type's public properties, builds the
 * getter with GetPropAccessor and stores it under a Key. GetIndexerAccessor builds a similar
 * getter that calls an indexer with a fixed string argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;

namespace Intersoft.Crosslight
{
	public static partial class ObjectExtensions
	{
		private static Func<object, object> GetIndexerAccessor(Type t, PropertyInfo p, string name)
		{
			var oParam = Expression.Parameter(typeof(object));
			Expression[] indParams = { Expression.Constant(name) };
			// Builds o => (object)((T)o)[name], so value-type results come back boxed.
			var getter = Expression.Lambda<Func<object, object>>(
				Expression.Convert(
					Expression.Property(
						Expression.Convert(
							oParam,
							t),
						p,
						indParams),
					typeof(object)),
				oParam);
			return getter.Compile();
		}

		private static Func<object, object> GetPropAccessor(Type t, string name)
		{
			var oParam = Expression.Parameter(typeof(object));
			ParameterExpression[] indParams = { oParam };
			var prop = Expression.Lambda<Func<object, object>>(
				Expression.Convert(
					Expression.PropertyOrField(
						Expression.Convert(
							oParam,
							t),
						name),
					typeof(object)),
				indParams);
			return prop.Compile();
		}

		#region Dictionary Wrapper
		/// <summary>
		/// Cache key pairing a runtime type with a member name; two keys are equal only when both
		/// parts match.
		/// </summary>
		internal struct Key
		{
			Type t;
			string member;

			internal Key(Type t, string member)
			{
				this.t = t;
				this.member = member;
			}

			public override int GetHashCode()
			{
				return t.GetHashCode() ^ member.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (obj != null &&
					GetHashCode() == obj.GetHashCode())
				{
					var key = (Key)obj;
					return t == key.t && member == key.member;
				}
				return false;
			}
		}

		static Dictionary<Key, Func<object, object>> propCache = new Dictionary<Key, Func<object, object>>();
		#endregion

		internal static object GetValue(object o, string name)
		{
			if (o == null)
				return null;
			Type t = o.GetType();
			Func<object, object> propAccess;
			Key k = new Key(t, name);
			// On a miss, the type's public properties are scanned for an exact, case-sensitive
			// name match before a getter is compiled.
			if (!propCache.TryGetValue(k, out propAccess))
			{
				var props = t.GetProperties();

				for (int i = 0; i < props.Length; ++i)
				{
					var p = props[i];
					if (p.Name == name)
					{
						propAccess = GetPropAccessor(t, name);
						break;
					}
				}

				// Still null only when no property matched; the throw skips the store, so a failed
				// name is scanned again on every call.
				if (propAccess == null)
				{
					throw new InvalidOperationException(
						string.Format("Member '{0}' does not exists in {1}", name, t.FullName));
				}

				propCache[k] = propAccess;
			}

			return propAccess(o);
		}
	}
}
