/*
 * Feeds a UITableView with form cells built from a FormDefinition. It shows one table section per
 * visible form section or, when a composite property is given, a single section listing that
 * property's visible non-button children. Row counts, cells, heights and selection all resolve
 * through GetViewAt, which maps an index path to a property's prebuilt View. When IsOS7 holds, an
 * active picker adds one extra row directly below its owning property, so counting and lookup both
 * shift around it. Scroll events reposition static overlay views and can hide the keyboard or a
 * picker.
 */
namespace Intersoft.Crosslight.iOS
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Foundation;
	using UIKit;
	using Intersoft.Crosslight.iOS.Views;
	using Intersoft.Crosslight;
	using Intersoft.Crosslight.Forms;

	public class FormTableSource : UITableViewSource
	{
		private const int spacerHeight = 110;
		private IDetailViewModel viewModel;
		private UITableViewController controller;
		private FormDefinition form;
		private IEnumerable<SectionDefinition> sections;
		private PropertyDefinition compositeProperty;
		private Action scrolledAction;

		public FormTableSource(UITableViewController controller, FormDefinition form, IDetailViewModel viewModel)
		{
			this.controller = controller;
			this.form = form;
			this.viewModel = viewModel;
			// Hidden sections are filtered here, but the query is lazy, so later IsVisible changes
			// still affect counts and lookups.
			this.sections = this.form.Sections.Where(o => o.IsVisible);
		}

		public FormTableSource(UITableViewController controller, FormDefinition form, PropertyDefinition compositeProperty, IDetailViewModel viewModel)
			: this(controller, form, viewModel)
		{
			this.compositeProperty = compositeProperty;
		}

		public Action ScrolledAction
		{
			get { return scrolledAction; }
			set { scrolledAction = value; }
		}

		bool IsOS7
		{
			get { return controller.IsOS7(); }
		}

		public override nint NumberOfSections(UITableView tableView)
		{
			var count = 0;
			if (compositeProperty == null)
			{
				count = sections.Count();
			}
			else
			{
				// Composite mode always renders exactly one section, whatever the form holds.
				count = 1;
			}
			return count;
		}

		public override nint RowsInSection(UITableView tableview, nint section)
		{
			bool hasActivePicker = HasActivePicker();
			int pickerCell = 0;

			if (hasActivePicker)
			{
				var propertyWithPicker = GetPropertyWithActivePicker();
				// The picker row is counted only in the section that contains the picker's owner
				// property.
				if (compositeProperty == null && sections.ElementAt((int)section) == propertyWithPicker.Section)
				{
					pickerCell = 1;
				}
				else if (compositeProperty != null && compositeProperty.Section == propertyWithPicker.Section)
				{
					pickerCell = 1;
				}
			}

			if (compositeProperty == null)
			{
				return sections.ElementAt((int)section).Properties.Where(o => o.IsVisible).Count() + pickerCell;
			}
			// Buttons are excluded here, and GetViewAt applies the same filter, which keeps row
			// indices aligned between counting and lookup.
			return this.compositeProperty.Properties.Where(o => o.IsVisible && o.EditorType != EditorType.Button).Count() + pickerCell;
		}

		public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
		{
			var component = GetViewAt(indexPath);
			return component as UITableViewCell;
		}

		public override string TitleForHeader(UITableView tableView, nint sectionIndex)
		{
			SectionDefinition section = null;
			if (compositeProperty == null)
				section = sections.ElementAt((int)sectionIndex);
			else if (compositeProperty != null)
				section = compositeProperty.Section;
			if (section != null)
				return GetString(section.Header, section.HeaderKey);
			return string.Empty;
		}

		public override string TitleForFooter(UITableView tableView, nint sectionIndex)
		{
			SectionDefinition section = null;
			if (compositeProperty == null)
				section = sections.ElementAt((int)sectionIndex);
			else if (compositeProperty != null)
				section = compositeProperty.Section;
			if (section != null)
				return GetString(section.Footer, section.FooterKey);
			return string.Empty;
		}

		/// <summary>
		/// Lets the component refresh itself before the controller's shared cell appearance is
		/// applied.
		/// </summary>
		public override void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
		{
			(cell as IComponentView).WillDisplay();
			controller.ApplyTableCellAppearance(cell);
		}

		public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
		{
			GetViewAt(indexPath).Activate();
		}

		public override nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
		{
			return (nfloat)GetViewAt(indexPath).GetHeight();
		}

		public override void Scrolled(UIScrollView scrollView)
		{
			// Only scroll views flagged with HasStaticViewProperty have their IStaticView subviews
			// adjusted to the current ContentOffset.
			var hasStaticView = scrollView.GetPropertyValue<bool>(UIProperties.HasStaticViewProperty);
			if (hasStaticView)
			{
				var staticViews = scrollView.Subviews.Where(o => o is IStaticView).OfType<IStaticView>();
				if (staticViews.Count() > 0)
					foreach (var staticView in staticViews)
					{
						staticView.AdjustFrame(scrollView.ContentOffset);
					}
			}
			if (ScrolledAction != null)
			{
				ScrolledAction();
			}
		}

		public override void DraggingStarted(UIScrollView scrollView)
		{
			var formController = controller as IFormViewController;
			if (formController != null)
			{
				if (formController.HideKeyboardOnScroll)
				{
					UIView firstResponder = controller.View.GetFirstResponder();
					if (firstResponder != null)
					{
						firstResponder.ResignFirstResponder();
					}
				}
				// Without IsOS7, GetPropertyWithActivePicker returns null and no inline picker row
				// exists, so an active picker is hidden instead when dragging starts.
				if (!IsOS7)
				{
					if (formController.ActivePicker != null)
					{
						formController.ActivePicker.Hide(true, PickerHideInitiator.Scrolling);
					}
				}
			}
		}

		/// <summary>
		/// Example: the owner property sits at visible row 2 and its picker is open. Row 3 returns
		/// the picker's CellView, row 4 maps to visible property index 3, and rows 0 to 2 map
		/// directly.
		/// </summary>
		internal IComponentView GetViewAt(NSIndexPath indexPath)
		{
			var propertyWithActivePicker = GetPropertyWithActivePicker();
			int pickerRows = 0;
			if (propertyWithActivePicker != null)
			{
				if (indexPath.Section == (propertyWithActivePicker.GetVisibleIndexPath().Section))
				{
					if (indexPath.Row == (propertyWithActivePicker.GetVisibleIndexPath().Row + 1))
					{
						return (propertyWithActivePicker.View as FormViewCell).Picker.CellView;
					}
					else if (indexPath.Row > (propertyWithActivePicker.GetVisibleIndexPath().Row + 1))
					{
						pickerRows -= 1;
					}
				}
			}
			if (compositeProperty == null)
				return sections.ElementAt((int)indexPath.Section).Properties.Where(o => o.IsVisible).ElementAt((int)indexPath.Row + pickerRows).View;
			return this.compositeProperty.Properties.Where(o => o.IsVisible && o.EditorType != EditorType.Button).ElementAt((int)indexPath.Row + pickerRows).View;
		}

		/// <summary>
		/// A non-empty resource key takes precedence over the literal text. If the view model does
		/// not support localization, the key itself is shown.
		/// </summary>
		private string GetString(string value, string resourceKey)
		{
			if (string.IsNullOrEmpty(resourceKey))
				return value;
			return GetResourceString(resourceKey);
		}

		private string GetResourceString(string key)
		{
			if ((viewModel as ISupportLocalization) != null)
			{
				return (viewModel as ISupportLocalization).Resources.GetString(key);
			}
			return key;
		}

		private UITableViewCell GetPickerTableCell(IPicker picker)
		{
			var pickerCell = new UITableViewCell();
			return pickerCell;
		}

		private bool HasActivePicker()
		{
			return (GetPropertyWithActivePicker() != null);
		}

		/// <summary>
		/// Reports a picker only when IsOS7 holds and only once the picker's CellView exists; this
		/// is what makes the inline picker row appear.
		/// </summary>
		private PropertyDefinition GetPropertyWithActivePicker()
		{
			var controller = this.controller as IFormViewController;
			if (IsOS7)
			{
				if (controller.ActivePicker != null && controller.ActivePicker.CellView != null)
				{
					return controller.ActivePicker.OwnerProperty;
				}
			}
			return null;
		}
	}
}
