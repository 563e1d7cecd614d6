/*
 * Describes a member by name and type, taken either from explicit values or from a PropertyInfo,
 * whichever constructor was used.
 */
using System;
using System.Reflection;

namespace Intersoft.Crosslight.Mobile
{
	internal class ObjectInfo
	{
		private string name;
		private Type propertyType;
		private PropertyInfo propertyInfo;

		public ObjectInfo(string name, Type propertyType)
		{
			this.name = name;
			this.propertyType = propertyType;
		}

		public ObjectInfo(PropertyInfo propertyInfo)
		{
			this.propertyInfo = propertyInfo;
		}

		public PropertyInfo PropertyInfo
		{
			get { return this.propertyInfo; }
		}

		public string Name
		{
			get
			{
				return propertyInfo != null ?
					propertyInfo.Name :
					name;
			}
		}

		public Type PropertyType
		{
			get
			{
				// Prefers the explicit type and returns null when neither source supplies one.
				return propertyType != null ?
					propertyType :
					propertyInfo != null ? propertyInfo.PropertyType : null;
			}
		}
	}
}
