/*
 * Maps editor identifiers to the table cell that renders each form property on iOS.
 * ComponentViewBuilder creates the default FormViewCell for property definitions. Each subclass
 * overrides only Build and EditorIdentifier, giving a different cell under a different identifier.
 * The Date, DateTime and Time builders all produce a DateViewCell. Every builder passes the view
 * host on as a UITableViewController, so a host of any other type reaches the cell as null.
 */
namespace Intersoft.Crosslight.iOS
{
	using System;
	using Foundation;
	using UIKit;
	using Intersoft.Crosslight.Forms;
	using Intersoft.Crosslight.iOS.Views;

	public class ComponentViewBuilder : IViewBuilder
	{
		/// <summary>
		/// Declares these builders as handling property-level components; no subclass overrides
		/// this.
		/// </summary>
		public virtual ComponentType ComponentType
		{
			get { return ComponentType.Property; }
		}

		public virtual IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new FormViewCell(viewHost as UITableViewController, property);
		}

		public virtual string EditorIdentifier
		{
			get { return "Default"; }
		}

		/// <summary>
		/// Non-generic entry point used through IViewBuilder. The definition is cast directly, so
		/// anything other than a PropertyDefinition throws InvalidCastException. A built view that
		/// is not a T comes back as null instead of failing.
		/// </summary>
		T IViewBuilder.Build<T>(object viewHost, ComponentDefinitionBase definition)
		{
			return Build(viewHost, (PropertyDefinition)definition) as T;
		}
	}

	public class ListViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new ListViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "ListView"; }
		}
	}

	public class SwitchViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new SwitchViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Switch"; }
		}
	}

	public class TextViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new TextViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "TextView"; }
		}
	}

	public class DateViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new DateViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Date"; }
		}
	}

	public class DateTimeViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new DateViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "DateTime"; }
		}
	}

	public class TimeViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new DateViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Time"; }
		}
	}

	public class ButtonViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new ButtonViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Button"; }
		}
	}


}
