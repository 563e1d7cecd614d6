/*
 * Adds more editor builders on the same pattern as ComponentViewBuilder. Each overrides Build to
 * wrap the property in its own table cell, with the host passed as a UITableViewController, and
 * overrides EditorIdentifier to name the editor it serves.
 */
namespace Intersoft.Crosslight.iOS
{
	using Foundation;
	using UIKit;
	using Intersoft.Crosslight.Forms;
	using Intersoft.Crosslight.iOS.Views;

	/// <summary>
	/// Inherits ComponentType.Property and the explicit IViewBuilder.Build from the base, so only
	/// the cell type and the identifier differ between these builders.
	/// </summary>
	public class SliderViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new SliderViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Slider"; }
		}
	}

	public class SegmentedViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new SegmentedViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Segmented"; }
		}
	}

	/// <summary>
	/// FormTableSource takes the inline picker row from the owning FormViewCell's Picker, not from
	/// a cell built here.
	/// </summary>
	public class PickerViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new PickerViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "Picker"; }
		}
	}

	public class WebViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new ButtonViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "WebView"; }
		}
	}

	public class NumericStepperViewBuilder : ComponentViewBuilder
	{
		public override IComponentView Build(object viewHost, PropertyDefinition property)
		{
			return new NumericStepperViewCell(viewHost as UITableViewController, property);
		}

		public override string EditorIdentifier
		{
			get { return "NumericStepper"; }
		}
	}
}
