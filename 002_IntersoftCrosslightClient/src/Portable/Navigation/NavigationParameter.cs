using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
	/// <summary>
	/// Represents the navigation parameter to include during navigation events.
	/// </summary>
	public class NavigationParameter
	{
		private object commandId;
		private object data;
		private NavigationMode navigationMode;
		private NavigationTargetKind navigationTargetKind;
		private bool animated;
		private bool reuseExistingTarget;
		private bool preferPopover;
		private bool ensureNavigationContext;
		private ModalTransitionStyle modalTransitionStyle;
		private ModalPresentationStyle modalPresentationStyle;

		private Dictionary<string, object> flags;

		/// <summary>
		/// Creates a new instance of the <see cref="NavigationParameter"/>.
		/// </summary>
		public NavigationParameter()
		{
			this.NavigationMode = NavigationMode.Push;
			this.ModalTransitionStyle = ModalTransitionStyle.Default;
			this.Animated = true;
			this.ModalPresentationStyle = ModalPresentationStyle.Default;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="NavigationParameter"/> class with the
		/// given mode.
		/// </summary>
		/// <param name="mode"></param>
		public NavigationParameter(NavigationMode mode) : this()
		{
			this.NavigationMode = mode;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="NavigationParameter"/> class with the
		/// given mode and data.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="data"></param>
		public NavigationParameter(NavigationMode mode, object data) : this(mode)
		{
			this.Data = data;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="NavigationParameter"/> class with the
		/// given data.
		/// </summary>
		/// <param name="data"></param>
		public NavigationParameter(object data)
			: this()
		{
			this.Data = data;
		}

		/// <summary>
		/// Gets or sets the command Id representing the logical navigation flow identifier.
		/// </summary>
		public object CommandId
		{
			get { return this.commandId; }
			set { this.commandId = value; }
		}

		/// <summary>
		/// Gets or sets data to be delivered to the target view when it gets displayed.
		/// </summary>
		public object Data
		{
			get { return this.data; }
			set { this.data = value; }
		}

		/// <summary>
		/// Gets or sets the mode of navigation.
		/// </summary>
		public NavigationMode NavigationMode
		{
			get { return this.navigationMode; }
			set { this.navigationMode = value; }
		}

		/// <summary>
		/// Gets or sets the target hosting scenario, which will override regular navigation logic and
		/// prefer a concrete form of displaying the target.
		/// </summary>
		public NavigationTargetKind NavigationTargetKind
		{
			get { return this.navigationTargetKind; }
			set { this.navigationTargetKind = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to animate the navigation.
		/// </summary>
		public bool Animated
		{
			get { return this.animated; }
			set { this.animated = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to re-use the existing view when applicable.
		/// </summary>
		public bool ReuseExistingTarget
		{
			get { return this.reuseExistingTarget; }
			set { this.reuseExistingTarget = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to prefer a popover style navigation when
		/// applicable.
		/// </summary>
		public bool PreferPopover
		{
			get { return this.preferPopover; }
			set { this.preferPopover = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to ensure navigation context is available
		/// during navigation.
		/// </summary>
		public bool EnsureNavigationContext
		{
			get { return this.ensureNavigationContext; }
			set { this.ensureNavigationContext = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ModalTransitionStyle"/> for modal navigation events.
		/// </summary>
		public ModalTransitionStyle ModalTransitionStyle
		{
			get { return this.modalTransitionStyle; }
			set { this.modalTransitionStyle = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ModalPresentationStyle"/> for modal navigation events.
		/// </summary>
		public ModalPresentationStyle ModalPresentationStyle
		{
			get { return this.modalPresentationStyle; }
			set { this.modalPresentationStyle = value; }
		}

		/// <summary>
		/// Gets a key/value dictionary representing additional platform-spcific options during
		/// navigation.
		/// </summary>
		public Dictionary<string, object> Flags
		{
			get { return this.flags; }
			private set { this.flags = value; }
		}
		/// <summary>
		/// Sets a key-value flag pair necessary for platform-specific navigation implementation.
		/// Be sure to read the XDeviceApplication class used on a concrete implementation of the app
		/// to know what flags are available for a concrete platform.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void AddPlatformFlag(string key, object value)
		{
			if (Flags == null)
				Flags = new Dictionary<string, object>();
			if (Flags.ContainsKey(key))
				Flags[key] = value;
			else
				Flags.Add(key, value);
		}

		/// <summary>
		/// Crosslight internal use: Get a previously added platform flag by key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		internal object GetFlag(string key)
		{
			if (Flags != null)
			{
				if (Flags.ContainsKey(key))
					return Flags[key];
			}
			return null;
		}

		private Action<IViewContext> configureTargetAction;
		internal Action<IViewContext> ConfigureTargetAction
		{
			get { return this.configureTargetAction; }
			set { this.configureTargetAction = value; }
		}

		internal NavigationParameter Clone()
		{
			return (NavigationParameter)MemberwiseClone();
		}
	}
}
