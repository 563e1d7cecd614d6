using System;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// Defines data for a navigate action to be invoked.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class NavigateActionAttribute : Attribute
	{
		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		public NavigateActionAttribute(Type targetType)
		{
			TargetType = targetType;
		}

		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		public NavigateActionAttribute(Type targetType, string navigationIdentifier)
			: this(targetType)
		{
			TargetNavigationIdentifier = navigationIdentifier;
		}

		Type _targetType;
		string _targetNavigationIdentifier;
		NavigationTargetKind _navigationTargetKind;
		NavigationMode _navigationMode;
		string _extendedProperties;

		/// <summary>
		/// Specifies the data type of the action navigation target.
		/// </summary>
		public Type TargetType
		{
			get { return _targetType; }
			set { _targetType = value; }
		}

		/// <summary>
		/// Specifies the identifier of the target navigation.
		/// </summary>
		public string TargetNavigationIdentifier
		{
			get { return _targetNavigationIdentifier; }
			set { _targetNavigationIdentifier = value; }
		}

		/// <summary>
		/// Specifies the type of target for the navigation.
		/// </summary>
		public NavigationTargetKind NavigationTargetKind
		{
			get { return _navigationTargetKind; }
			set { _navigationTargetKind = value; }
		}

		/// <summary>
		/// Specifies the navigation mode.
		/// </summary>
		public NavigationMode NavigationMode
		{
			get { return _navigationMode; }
			set { _navigationMode = value; }
		}

		/// <summary>
		/// The extended properties string.
		/// </summary>
		public string ExtendedProperties
		{
			get { return _extendedProperties; }
			set { _extendedProperties = value; }
		}
	}
}
