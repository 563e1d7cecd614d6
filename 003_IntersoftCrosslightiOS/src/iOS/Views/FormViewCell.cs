/*
 * Renders one form property as a table cell and turns taps on that row into edits, navigation or
 * picker display. The constructor reads the property's attributes, builds the value binding and
 * margins, then calls ConfigureView. ConfigureView shows one of four things: a bound detail label,
 * a text field, a checkmark accessory, or an editor from CreateEditor. Activate and Deactivate
 * handle row selection by editor type and write toggle and switcher values back through the
 * binding. In boxed sections, ConfigureLayout builds an inner table of child property views and
 * sets the row height, and LayoutSubviews positions that table by its tag. Visibility and enabled
 * bindings are evaluated at the end of configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Input;
using CoreGraphics;
using Foundation;
using UIKit;
using System.Dynamic;
using Intersoft.Crosslight.Data;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.Mvvm;

namespace Intersoft.Crosslight.iOS.Views
{
	/// <summary>
	/// Cell for one PropertyDefinition. GetCellStyle runs inside the base constructor call to
	/// choose Value2 for Standard and Multiline styles, and Value1 for all others.
	/// </summary>
	public class FormViewCell : XLTableViewCell, IComponentView, IView, IServiceAccessor
	{
		/// <summary>
		/// Owning controller; ViewModel, ViewController and binding registration are all resolved
		/// through it.
		/// </summary>
		private UITableViewController tableViewController;
		private UITableView tableView;
		private PropertyDefinition property;

		private UIFont detailFont;
		private UIFont buttonFont;
		/// <summary>
		/// Set only for AlphaNumeric, Password and Numeric editors; stays null for every other
		/// editor type.
		/// </summary>
		private UITextField textField;
		/// <summary>
		/// Built once in the constructor from BindingAttribute; null when the property has no
		/// BindingAttribute.
		/// </summary>
		private BindingDescription valueBindingDescription;
		/// <summary>
		/// Built on first use in HandleVisibilityBinding and reused on later evaluations.
		/// </summary>
		private BindingDescription visibilityBindingDescription;
		/// <summary>
		/// Created lazily in ConfigureView, only for editor types that take neither the detail,
		/// text field nor checkmark path.
		/// </summary>
		private UIView editor;
		
		/// <summary>
		/// Created on the first Activate of a PickerControl editor; kept and reused afterwards.
		/// </summary>
		private IPicker picker;

		/// <summary>
		/// Height cache for GetEditorHeight; zero means nothing has been measured yet.
		/// </summary>
		private float calculatedRowHeight;

		#region Fields (FormAttributes)

		private DisplayAttribute displayAttribute;
		
		private EditorAttribute editorAttribute;
		
		private LayoutAttribute layoutAttribute;
		
		private BindingAttribute bindingAttribute;
		
		private BindableAttribute bindableAttribute;
		
		private StringInputAttribute stringInputAttribute;
		
		private SelectionInputAttribute selectionInputAttribute;

		private VisibilityBindingAttribute visibilityBindingAttribute;

		private EnabledBindingAttribute enabledBindingAttribute;

		/// <summary>
		/// True when the view controller's property bag holds any non-null IsInPopover value.
		/// </summary>
		private bool isInPopover;

		/// <summary>
		/// X is the horizontal inset and Y the top and bottom inset used by the Multiline layout
		/// and height math.
		/// </summary>
		private CGPoint defaultMargin;

		#endregion

		#region Constructors and Final Method

		/// <summary>
		/// Steps run in a fixed order: the controller is stored, attributes are read, the binding
		/// and margins are built, and ConfigureView runs last because it depends on all of these.
		/// Virtual members called from here run in derived overrides before the derived constructor
		/// body executes.
		/// </summary>
		public FormViewCell(UITableViewController controller, PropertyDefinition property)
			: base(controller, GetCellStyle(property), "Cell")
		{
			tableViewController = controller;
			tableView = tableViewController.TableView;
			this.property = property;

			// ViewController is derived from tableViewController, so this check must follow the
			// assignment above.
			if (ManagedPropertyBag.GetValue(ViewController, "IsInPopover") != null)
				IsInPopoverExplicit = true;
			
			// With no attributes, every attribute property stays null.
			if(property.Attributes != null)
			{
				DisplayAttribute = GetAttribute<DisplayAttribute>();
				EditorAttribute = GetAttribute<EditorAttribute>();
				LayoutAttribute = GetAttribute<LayoutAttribute>();

				BindableAttribute = GetAttribute<BindableAttribute>();
				StringInputAttribute = GetAttribute<StringInputAttribute>();
				SelectionInputAttribute = GetAttribute<SelectionInputAttribute>();
				
				BindingAttribute = GetAttribute<BindingAttribute>();
				VisibilityBindingAttribute = GetAttribute<VisibilityBindingAttribute>();
				EnabledBindingAttribute = GetAttribute<EnabledBindingAttribute>();
			}
			
			// The description is tied to the source that exists now: either ViewModel or its
			// current Item.
			if (BindingAttribute != null)
				valueBindingDescription = CreateBindingDescription(BindingAttribute);

			// An override of DefaultMargin that returns a non-empty point skips these defaults.
			// Multiline rows get an 8 pt top inset and every other style gets 11 pt.
			if (DefaultMargin.IsEmpty)
			{
				if (Property.Style == LayoutStyle.Multiline)
					DefaultMargin = new CGPoint(10, 8);
				else
					DefaultMargin = new CGPoint(10, 11);
			}

			ConfigureView();
		}

		#endregion

		#region Properties

		public virtual UIView Editor { get { return editor; } }
		
		public virtual IPicker Picker { get { return picker; } }
		
		public virtual bool IsPickerShown
		{
			// Reports false until the first activation has created a picker.
			get { return picker == null ? false : picker.IsShown; }
		}

		/// <summary>
		/// Lazily chosen: bold 15 pt for Standard and Multiline, regular 17 pt otherwise. Setting
		/// it to null restores the default on the next read.
		/// </summary>
		public virtual UIFont DefaultDetailFont 
		{
			get
			{
				if (detailFont == null)
				{
					switch (property.Style)
					{
						case LayoutStyle.Standard:
						case LayoutStyle.Multiline :
							detailFont = UIFont.BoldSystemFontOfSize(15);
							break;

						default:
							detailFont = UIFont.SystemFontOfSize(17);
							break;
					}
				}

				return detailFont;
			}
			set
			{
				detailFont = value;
			}
		}
		
		/// <summary>
		/// Lazily chosen: regular 15 pt on iOS 7, bold 15 pt on earlier systems.
		/// </summary>
		public virtual UIFont DefaultButtonFont
		{
			get
			{
				if (buttonFont == null) 
				{
					if (IsOS7)
						buttonFont = UIFont.SystemFontOfSize(15);
					else
						buttonFont = UIFont.BoldSystemFontOfSize (15);
				}

				return buttonFont;
			}
			set
			{
				buttonFont = value;
			}
		}

		public IDetailViewModel ViewModel
		{
			// Null when the controller's view model is not an IDetailViewModel. The cast throws if
			// the controller does not implement ISupportViewModel.
			get { return ((ISupportViewModel)tableViewController).ViewModel as IDetailViewModel; }
		}
		
		/// <summary>
		/// ViewController and FormViewController return the same cast; both are null when the
		/// controller is not an IFormViewController.
		/// </summary>
		public IFormViewController ViewController
		{
			get { return tableViewController as IFormViewController; }
		}
		
		public IFormViewController FormViewController
		{
			get 
			{
				return tableViewController as IFormViewController;
			}
		}
		
		#region Form Attributes

		protected DisplayAttribute DisplayAttribute
		{
			get { return displayAttribute; }
			set { displayAttribute = value; }
		}

		protected EditorAttribute EditorAttribute
		{
			get { return editorAttribute; }
			set { editorAttribute = value; }
		}

		protected LayoutAttribute LayoutAttribute
		{
			get { return layoutAttribute; }
			set { layoutAttribute = value; }
		}

		protected BindingAttribute BindingAttribute
		{
			get { return bindingAttribute; }
			set { bindingAttribute = value; }
		}

		protected BindableAttribute BindableAttribute
		{
			get { return bindableAttribute; }
			set { bindableAttribute = value; }
		}
		
		protected StringInputAttribute StringInputAttribute
		{
			get { return stringInputAttribute; }
			set { stringInputAttribute = value; }
		}
		
		protected SelectionInputAttribute SelectionInputAttribute
		{
			get { return selectionInputAttribute; }
			set { selectionInputAttribute = value; }
		}

		protected VisibilityBindingAttribute VisibilityBindingAttribute
		{
			get { return visibilityBindingAttribute; }
			set { visibilityBindingAttribute = value; }
		}

		protected EnabledBindingAttribute EnabledBindingAttribute
		{
			get { return enabledBindingAttribute; }
			set { enabledBindingAttribute = value; }
		}

		/// <summary>
		/// Can only be set from within this class, which the constructor does.
		/// </summary>
		protected bool IsInPopoverExplicit
		{
			get { return isInPopover; }
			private set { isInPopover = value; }
		}

		#endregion

		protected internal PropertyDefinition Property
		{
			get { return property; }
		}

		protected UITableView TableView { get { return tableView; } }

		public virtual BindingDescription ValueBinding
		{
			get { return valueBindingDescription; }
		}

		protected virtual LayoutAlignment EditorAlignment
		{
			get { return LayoutAlignment.Left; }
		}

		/// <summary>
		/// ContentControl adds the editor to ContentView, AccessoryControl puts it in
		/// AccessoryView, and PickerControl makes Activate show the picker from CreatePicker.
		/// </summary>
		public virtual EditorControlType EditorControlType { get { return EditorControlType.ContentControl; } }

		/// <summary>
		/// Lower bound on the label column in MeasureLabel. A value of 0 means no bound applies.
		/// </summary>
		protected virtual float MinLabelWidth
		{
			get 
			{
				switch (property.Style) 
				{
					case LayoutStyle.Standard:
						return 90f; 
						
					case LayoutStyle.Caption:
						return 60f;
						
					default:
						return 0f; 
				} 
			}
		}

		public virtual CGPoint DefaultMargin
		{
			get { return defaultMargin; }
			set { defaultMargin = value; }
		}

		/// <summary>
		/// Gap subtracted from the text field's width in CreateTextField.
		/// </summary>
		public virtual float DefaultTextSpacing { get { return 15; } }
		
		/// <summary>
		/// X offset of detail labels in LayoutSubviews; it is also added to the label column width
		/// in MeasureLabel.
		/// </summary>
		public virtual float LabelSpacing
		{
			get
			{
				return (Property.Style == LayoutStyle.Line) ? 15 : 25;
			}
		}

		public bool IsOS7 
		{ 
			get { return this.GetViewController().IsOS7(); } 
		}

		public bool IsOS8 
		{ 
			get { return this.GetViewController().IsOS8(); } 
		}

		public virtual UIColor DefaultDetailColor
		{
			get
			{
				return UIColor.DarkGray;
			}
		}

		IViewContext IView.GetViewContext()
		{
			return ViewController;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns -1 when no measured height applies; callers then fall back to property.Height or
		/// to measuring content. Only detail rows whose MaxNumberOfLines is not 1 are measured. A
		/// positive result is cached and returned on later calls.
		/// </summary>
		protected virtual float GetEditorHeight()
		{
			if (calculatedRowHeight > 0)
				return calculatedRowHeight;

			if (ShouldDisplayDetail())
			{
				if (DisplayAttribute.MaxNumberOfLines != 1)
				{
					// Forces label bounds to reflect the current text before they are read.
					LayoutIfNeeded();

					int defaultMargin = 8;

					// The detail label is checked first. For example, a 40 pt detail label gives
					// 40 + 16 = 56, which exceeds a 44 pt property height, so 56 is cached.
					if (DetailTextLabel.Bounds.Height + defaultMargin * 2 > property.Height)
					{
						calculatedRowHeight = (float)DetailTextLabel.Bounds.Height + defaultMargin * 2;
						return calculatedRowHeight;
					}

					if (TextLabel.Bounds.Height + defaultMargin * 2 > property.Height)
					{
						calculatedRowHeight = (float)TextLabel.Bounds.Height + defaultMargin * 2;
						return calculatedRowHeight;
					}
				}

				// Not cached, so the labels are measured again on the next call.
				return -1;
			}

			return -1;
		}
		
		/// <summary>
		/// For non-Multiline rows the result is the larger of property.Height and the editor
		/// height, so a -1 from GetEditorHeight yields property.Height.
		/// </summary>
		public virtual float GetHeight ()
		{
			float height = GetEditorHeight();

			if (Property.Style == LayoutStyle.Multiline)
			{
				if (height == -1)
				{
					// The last subview is the content shown under the caption. An empty label
					// still counts as one line, because it is measured with calculateEmptySpace.
					UIView lastView = ContentView.Subviews.Last();

					if (lastView is UILabel)
						height = (float)MeasureText(((UILabel)lastView).Text, true).Height;
					else
						height = (float)lastView.Bounds.Height;

					if (lastView is UILabel || lastView is UITextField)
						height -= 2;
				}

				// Top margin + caption height + RowDetailSpacing + content + bottom margin. For
				// example, 8 + 18 + 4 + 20 + 8 = 58. LayoutAttribute must be present for Multiline
				// rows.
				return (float)(DefaultMargin.Y + MeasureText(TextLabel.Text).Height + LayoutAttribute.RowDetailSpacing + height + DefaultMargin.Y);
			}

			return Math.Max(Property.Height, height);
		}

		/// <summary>
		/// ConfigureView turns off the selection highlight for every editor type not listed here.
		/// </summary>
		public virtual bool IsSelectable()
		{
			switch (property.EditorType)
			{
				case EditorType.Button:
				case EditorType.Toggle:
				case EditorType.Switcher:
				case EditorType.Date:
				case EditorType.Time:
				case EditorType.View:
				case EditorType.Location:
				case EditorType.Web:
				case EditorType.Combo:
					return true;
			}
		
			return false;
		}

		/// <summary>
		/// These types get a disclosure indicator and navigate to another view on Activate.
		/// </summary>
		public virtual bool IsNavigable()
		{
			switch (property.EditorType)
			{
				case EditorType.View:
				case EditorType.Web:
				case EditorType.Combo:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Matches the exact runtime type only, so subclasses of T are not found. When duplicates
		/// exist, the first one wins.
		/// </summary>
		public T GetAttribute<T>() where T : Attribute
		{
			if (property.Attributes != null)
				return property.Attributes.FirstOrDefault(o => o.GetType() == typeof(T)) as T;

			return null;
		}
		
		/// <summary>
		/// For a checked switcher this writes false through the binding. Activate calls this on
		/// sibling switchers so that only one stays selected.
		/// </summary>
		public virtual void Deactivate()
		{
			if (IsTextFieldBasedEditor())
				textField.ResignFirstResponder();
			else if (Property.EditorType == EditorType.Switcher && Accessory == UITableViewCellAccessory.Checkmark)
			{
				ViewModel.Item.SetPropertyPathValue(valueBindingDescription, false);
			}
		}

		/// <summary>
		/// Dispatches on editor type. Whatever branch runs, the property is recorded as the form's
		/// active property at the end.
		/// </summary>
		public virtual void Activate()
		{
			if (IsTextFieldBasedEditor())
				textField.BecomeFirstResponder();
			else if(Property.EditorType == EditorType.Toggle) 
			{
				// Toggles change only when bound two-way. The current accessory stands for the
				// current value: Checkmark writes false and None writes true.
				if(BindableAttribute.IsBindable && BindableAttribute.Direction == BindingDirection.TwoWay)
				{
					if(Accessory == UITableViewCellAccessory.Checkmark)
					{
                        ViewModel.Item.SetPropertyPathValue(valueBindingDescription, false);
					} 
					else if(Accessory == UITableViewCellAccessory.None)
					{
                        ViewModel.Item.SetPropertyPathValue(valueBindingDescription, true);
					}

					TableView.DeselectRow (IndexPathHelper.FromIndexPath (property.GetVisibleIndexPath ()), true);
				}
			}
			else if(Property.EditorType == EditorType.Switcher) 
			{
				// Switchers only ever write true. Tapping an already checked switcher leaves it
				// checked, while a newly checked one deactivates every other visible switcher in
				// the same section.
				if(BindableAttribute.IsBindable && BindableAttribute.Direction == BindingDirection.TwoWay)
				{
					if(Accessory == UITableViewCellAccessory.None)
					{
                        ViewModel.Item.SetPropertyPathValue(valueBindingDescription, true);

						foreach (var prop in Property.Section.Properties)
						{
							if (prop != Property && prop.EditorType == EditorType.Switcher && prop.IsVisible)
								prop.View.Deactivate();
						}
					} 
					
					TableView.DeselectRow(IndexPathHelper.FromIndexPath(property.GetVisibleIndexPath()), true);
				}
			}
			else if (Property.EditorType == EditorType.View)
			{
				// Opens a selection list as a dialog. Without ReuseExistingViewContext it is a
				// SelectionListViewModel; with it, the ListSourceType under the given navigation
				// identifier.
				INavigable navigable = (ViewModel as INavigable);

				if (navigable != null)
				{
					// The default instance is stored in the field, so later activations reuse it.
					if (SelectionInputAttribute == null)
						SelectionInputAttribute = new SelectionInputAttribute();

					if (!SelectionInputAttribute.ReuseExistingViewContext)
					{
						NavigationParameter navigationParameter = new NavigationParameter(Property);
						navigationParameter.NavigationTargetKind = NavigationTargetKind.Dialog;

						navigable.NavigationService.Navigate<SelectionListViewModel>(navigationParameter);
					}
					else
					{
						var target = new NavigationTarget(SelectionInputAttribute.ListSourceType, 
						                                  new NavigationParameter(Property));
						target.NavigationIdentifier = SelectionInputAttribute.NavigationTargetIdentifier;
						target.Parameter.NavigationTargetKind = NavigationTargetKind.Dialog;

						navigable.NavigationService.Navigate (target);
					}
				}
			}
			else if (Property.EditorType == EditorType.Web)
			{
				INavigable navigable = (ViewModel as INavigable);
				
				if (navigable != null)
				{
					// Passes the current string value of the binding as the navigation parameter.
					navigable.NavigationService.Navigate<WebViewModel>(
						new NavigationParameter(ViewModel.Item.GetPropertyPathValue<string>(valueBindingDescription)));
				}
			}
			else if (Property.EditorType == EditorType.Combo)
			{
				// The parameter is the selected-item binding's value when that attribute exists,
				// otherwise the property's own value. The target comes from
				// NavigateActionAttribute, or from a view model type registered as
				// IEditorViewModel for the property type. Nothing happens when neither is found.
				INavigable navigable = (ViewModel as INavigable);
				var navigateActionAttribute = GetAttribute<NavigateActionAttribute>();
				var selectedItemBindingAttribute = GetAttribute<SelectedItemBindingAttribute>();
				
				if (navigable != null)
				{
					NavigationTarget target = null;

					object navigationParameter = null;

					if (selectedItemBindingAttribute != null)
						navigationParameter = EvaluateValueBinding<object>(selectedItemBindingAttribute);
					else
						navigationParameter = ViewModel.Item.GetPropertyPathValue(Property.PropertyName);

	                if (navigateActionAttribute != null)
	                {
	                    target = new NavigationTarget(navigateActionAttribute.TargetType,
	                                                  navigateActionAttribute.TargetNavigationIdentifier,
	                                                  new NavigationParameter(navigationParameter));
	                    target.Parameter.NavigationTargetKind = navigateActionAttribute.NavigationTargetKind;
	                    target.Parameter.NavigationMode = navigateActionAttribute.NavigationMode;
	                    target.Parameter.EnsureNavigationContext = true;
	                }
					else
					{
						Type viewModelType = Intersoft.Crosslight.ApplicationManager.FindViewModelType(
							typeof(IEditorViewModel), Property.PropertyType);

						if (viewModelType != null)
							target = new NavigationTarget(viewModelType, new NavigationParameter(navigationParameter));
					}
					
					if (target != null)
						navigable.NavigationService.Navigate(target);
				}
			}
			else if (EditorControlType == EditorControlType.PickerControl)
			{
				// Created and subscribed only once, so the Shown and Hidden handlers are not
				// attached twice.
				if (picker == null)
				{
					picker = CreatePicker();

					// Registers the picker as the form's active one. On iOS 7 it also tints the
					// detail text and clears the row highlight.
					picker.Shown += delegate 
					{
						FormViewController.ActivePicker = picker;
						
						if (IsOS7)
						{
							DetailTextLabel.TextColor = DetailTextLabel.TintColor;
							
							TableView.DeselectRow(TableView.IndexPathForCell(this), true);
						}
					};

					// Clears the active picker, runs Deactivate, and restores the detail color on
					// iOS 7.
					picker.Hidden += delegate 
					{
						FormViewController.ActivePicker = null;

						Deactivate();

						if (IsOS7)
							DetailTextLabel.TextColor = DefaultDetailColor;
					};
				}
				
				// The default CreatePicker returns null, so PickerControl subclasses must override
				// it.
				if (picker == null)
					throw new Exception ("CreatePicker implementation is required for PickerControl editor type.");
		
				// Each activation toggles the picker between shown and hidden.
				if (!picker.IsShown)
					picker.Show(this);
				else
					picker.Hide(true, PickerHideInitiator.EndEditing);
				
				// Dismisses the keyboard of any text field in the table.
				TableView.EndEditing(true);
			}

			FormViewController.ActiveProperty = Property;
		}

		public virtual void InvalidateSize(bool isInitializing) { }

		public virtual void WillDisplay() { }
		
		/// <summary>
		/// Only Toggle and Switcher react; newValue must be a bool or the cast throws. True shows a
		/// checkmark and false clears it.
		/// </summary>
		public virtual void ValueChanged(Object newValue)
		{
			switch (Property.EditorType)
			{
				case EditorType.Toggle:
				case EditorType.Switcher:
					bool value = (bool)newValue;
					
					if (value)
						Accessory = UITableViewCellAccessory.Checkmark;
					else
						Accessory = UITableViewCellAccessory.None;
					break;
			}
		}

		public virtual bool IsTextFieldBasedEditor()
		{
			return IsTextFieldBasedEditor(property);
		}

		/// <summary>
		/// The cell's BindingAttribute chooses the source: the view model itself, or its Item. That
		/// attribute must be non-null here.
		/// </summary>
		public T EvaluateValueBinding<T>(BindingDescription valueBinding = null)
		{
			valueBinding = valueBinding ?? ValueBinding;

			if (BindingAttribute.SourceType == BindingSourceType.ViewModel)
				return ViewModel.GetPropertyPathValue<T>(valueBinding);

			return ViewModel.Item.GetPropertyPathValue<T>(valueBinding);
		}

		/// <summary>
		/// With no description given, one is built from the attribute with no source. When the
		/// source is the Item and Item is null, default(T) is returned, for example false for bool.
		/// </summary>
		public T EvaluateValueBinding<T>(BindingAttribute bindingAttribute, BindingDescription valueBinding = null)
		{
			valueBinding = valueBinding ?? bindingAttribute.ToBindingDescription(null);

			if (bindingAttribute.SourceType == BindingSourceType.ViewModel)
				return ViewModel.GetPropertyPathValue<T>(valueBinding);

			if(ViewModel.Item != null)
				return ViewModel.Item.GetPropertyPathValue<T>(valueBinding);

			return default(T);
		}

		protected virtual bool IsTextFieldBasedEditor(PropertyDefinition property)
		{
			switch (property.EditorType)
			{
				case EditorType.AlphaNumeric:
				case EditorType.Password:
				case EditorType.Numeric:
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// Entry editors count as text input for label measuring even though they get no text field
		/// here.
		/// </summary>
		protected virtual bool IsTextInput(PropertyDefinition property)
		{
			return IsTextFieldBasedEditor(property) || property.EditorType == EditorType.Entry;
		}

		internal bool IsTextFieldActive()
		{
			return textField != null && textField.IsFirstResponder;
		}

		/// <summary>
		/// A non-empty resource key always wins over the literal value.
		/// </summary>
		public virtual string GetString(string value, string resourceKey)
		{
			if (String.IsNullOrEmpty(resourceKey))
				return value;
			
			return GetResourceString(resourceKey);
		}
		
		protected string GetResourceString(string key)
		{
			// Without localization support, the key itself is returned as the text.
			ISupportLocalization resourceContainer = ViewModel as ISupportLocalization;

			if (resourceContainer != null)
				return resourceContainer.Resources.GetString(key);

			return key;
		}

		/// <summary>
		/// These editor types show their value in DetailTextLabel; all others remove it and build
		/// an editor.
		/// </summary>
		protected virtual bool ShouldDisplayDetail()
		{
			switch (property.EditorType)
			{
				case EditorType.Static:
				case EditorType.Date:
				case EditorType.Time:
				case EditorType.DateTime:
				case EditorType.View:
				case EditorType.Location:
				case EditorType.Web:
				case EditorType.Combo:
					return true;
			}

			return false;
		}

		#endregion

		#region iOSFormHelperMethods

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();

			switch (Property.Style)
			{
				// Inline rows place an optional image part on the left and the inner table (tag
				// 12) beside it.
				case LayoutStyle.Inline:
				{
					// margin is the inner table's top: -8 before iOS 7 and 8 on iOS 7. xOffset
					// starts at 4.
					nfloat margin = -8, xOffset = 4f, yOffset = 0f;
					nfloat contentWidth = Bounds.Width;
					
					PropertyDefinition lastTextInput = null;

					if (IsOS7)
						margin = 8;

					foreach (PropertyDefinition prop in Property.Properties)
					{
						if (prop.EditorType == EditorType.Image)
						{
							ICompositePart part = (ICompositePart)prop.View;

							if (part != null)
							{
								var view = part.GetView();

								nfloat partX = 0, partY = 4;

								// The table starts right of the image. For example, a 40 pt image
								// gives 48; on iOS 7 the image moves to x 12 and the offset
								// becomes 60.
								xOffset = view.Frame.Width + 8;

								if (IsOS7)
								{
									partY = 8;
									partX = 12;

									xOffset += 12;
								}

								part.LayoutView(new CGRect(partX, partY, view.Frame.Width, view.Frame.Height));

							}

							continue;
						}

						lastTextInput = prop;

						// Heights of non-image children add up. For example, two 44 pt rows give
						// 88, and the frame height becomes 100.
						yOffset += (nfloat)prop.View.GetHeight();
					}

					if (IsOS7 && lastTextInput != null && lastTextInput.Style != LayoutStyle.Inline)
					{
						UITableViewCell  cell = (UITableViewCell) lastTextInput.View;

						// A left inset of the full width hides the last inner row's separator on
						// iOS 7.
						cell.SeparatorInset = new UIEdgeInsets(0, contentWidth, 0, 0);
					}

					if (this.GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Tablet)
					{
						xOffset += (nfloat)Math.Floor(LeftBorderThickness / 2f);

						margin -= (nfloat)Math.Floor(LeftBorderThickness / 2f);

						// On iOS 7 the width shrinks by both borders plus 10; otherwise by both
						// borders minus 10. For example, 10 pt borders on iOS 7 remove 30.
						contentWidth -= (nfloat)(LeftBorderThickness + RightBorderThickness - (IsOS7 ? -10 : 10));

						yOffset += 20;

						// Narrow tablet layouts keep the table no higher than -8.
						if(contentWidth < (nfloat) 600 && margin < (nfloat) (-8))
							margin = (nfloat) (-8);
					}

					// Finds the inner table that ConfigureLayout tagged 12; its width leaves 10 pt
					// on the right.
					UIView contentView = ContentView.ViewWithTag(12);

					contentView.Frame = new CGRect(xOffset, margin, contentWidth - xOffset - 10, yOffset + 12);
				}
					break;

				default:

					if (Property.Section.Style == SectionLayoutStyle.Boxed)
					{
						// On tablets the boxed content view is stretched to the full cell width
						// and the background follows it.
						if (this.GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Tablet && 
							BackgroundView != null)
						{
							ContentView.Frame = new CGRect(0, ContentView.Frame.Top, Frame.Width, ContentView.Frame.Height);

							BackgroundView.Frame = ContentView.Frame;
						}
						
						if (Property.EditorType == EditorType.View && DetailTextLabel != null)
						{
							DetailTextLabel.Frame = new CGRect(LabelSpacing, DefaultMargin.Y, ContentView.Bounds.Width - 20,
							                                   TextLabel.Bounds.Height);
						}
					}
					else if (Property.Style == LayoutStyle.Multiline)
					{
						UIView lastView = ContentView.Subviews.Last();
						
						// The caption sits at the top margin; the last subview goes below it,
						// separated by RowDetailSpacing.
						TextLabel.Frame = new CGRect(DefaultMargin.X, DefaultMargin.Y, ContentView.Bounds.Width - 20, TextLabel.Bounds.Height);

						// Only the caption exists, so there is nothing to place under it.
						if (lastView == TextLabel)
							return;
						
						nfloat height = lastView.Bounds.Height;
						
						// A positive intrinsic height is preferred over the current bounds.
						if (lastView.IntrinsicContentSize.Height > 0)
						{
							height = lastView.IntrinsicContentSize.Height;
						}
						
						lastView.Frame = new CGRect(DefaultMargin.X, DefaultMargin.Y + TextLabel.Bounds.Height + (float)LayoutAttribute.RowDetailSpacing, 
						                            ContentView.Bounds.Width - 20, height);
					}

					else if (Property.Style == LayoutStyle.Line)
					{
						if (Property.EditorType == EditorType.View && DetailTextLabel != null)
						{
							DetailTextLabel.Frame = new CGRect(LabelSpacing, DefaultMargin.Y, 
							                                   ContentView.Bounds.Width - 20, TextLabel.Bounds.Height);
						}
					}
					
					break;
			}
		}

		private float TopBorderThickness
		{
			get
			{
				var location = ContentView.Frame.Location;

				return (float)location.Y;
			}
		}

		/// <summary>
		/// Border thicknesses are the ContentView's insets inside the cell frame.
		/// </summary>
		private float LeftBorderThickness
		{
			get
			{
				var location = ContentView.Frame.Location;

				return (float)location.X;
			}
		}

		private float RightBorderThickness
		{
			get
			{
				var location = ContentView.Frame.Location;
				var size = Frame.Size;

				// Right border = cell width − (content x + content width). For example, 768 − (45
				// + 678) = 45.
				return (float)(size.Width - (ContentView.Frame.Size.Width + location.X));
			}
		}

		private float BorderThickness { get { return LeftBorderThickness + RightBorderThickness; } }

		/// <summary>
		/// Acts only for boxed sections with child properties. It builds the inner table and child
		/// views and then sets property.Height from them.
		/// </summary>
		protected virtual void ConfigureLayout()
		{
			switch (Property.Section.Style)
			{
				case SectionLayoutStyle.Boxed:

					if (Property.Properties == null)
						return;

					if (property.Style == LayoutStyle.Inline)
					{
						// Inline rows get a clear background and no selection highlight.
						UIView view = new UIView(Bounds);

						UIColor color = UIColor.Clear;

						view.BackgroundColor = color;

						BackgroundView = view;

						SelectionStyle = UITableViewCellSelectionStyle.None;
					}

					float bgHeight = 0;
					
					float innerTableHeight = 0;
					
					UITableView innerTableView;

					// A grouped inner table before iOS 7, a plain one on iOS 7.
					if (!IsOS7)
						innerTableView = new UITableView(new CGRect(0, 0, 0, 0), UITableViewStyle.Grouped);
					else
						innerTableView = new UITableView(new CGRect(0, 0, 0, 0), UITableViewStyle.Plain);
					
					innerTableView.BackgroundView = null;
					innerTableView.ScrollEnabled = false;
					
					innerTableView.BackgroundColor = UIColor.Clear;
					// The inner table renders the child properties of this property.
					innerTableView.Source = new FormTableSource(tableViewController, property.Form, property, ViewModel);
					
					innerTableView.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;

					// Tag 12 lets LayoutSubviews find this table again.
					innerTableView.Tag = 12;
					
					foreach (PropertyDefinition prop in Property.Properties)
					{
						// Image children become composite parts added directly to ContentView with
						// tag 11. Each adds its height plus 8 pt padding to bgHeight.
						if (prop.EditorType == EditorType.Image)
						{ 

							BuildCompositeView(prop);

							ICompositePart composite = prop.View as ICompositePart;

							var view1 = composite.GetView();

							float padding = 4;
							
							if (view1 != null)
							{
								view1.Tag = 11;

								bgHeight = Math.Max((float)view1.Frame.Height + (padding * 2), bgHeight);
							}
								
							ContentView.Add(view1);

							continue;
						}
						
						// Other children are built by the form builder service, and their heights
						// are summed for the inner table.
						IViewBuilder builder = GetService<IFormBuilderService>().GetViewBuilder(prop);
						
						prop.View = builder.Build<IComponentView>(tableViewController, prop);

						innerTableHeight += prop.View.GetHeight();
					}

					if (innerTableHeight > 0 && IsOS7)
						innerTableHeight = innerTableHeight + 14;

					ContentView.Add(innerTableView);

					UIView imageView = ContentView.ViewWithTag(11);

					// The table was added after the image, so the image is brought back on top.
					if (imageView != null) 
						ContentView.BringSubviewToFront (imageView);

					if (IsOS7)
					{
						List<SectionDefinition> sections = property.Form.Sections;
						
						// When this is the first visible section of a grouped outer table on iOS
						// 7, the outer table's top inset is pulled up by 36.
						if (sections.FirstOrDefault(o => o.IsVisible) == property.Section)
						{
							if (((ITableViewController)tableViewController).TableViewStyle == UITableViewStyle.Grouped)
							{
								TableView.ContentInset = new UIEdgeInsets (-36, 0, 0, 0);
							}
						}
					}

					// The row takes the taller of image and inner rows. For example, an image of
					// 60 + 8 = 68 against rows of 88 + 14 = 102 gives 102.
					property.Height = Math.Max(bgHeight, innerTableHeight);
					
					break;

				default:
					break;
			}
		}

		protected virtual void BuildCompositeView(PropertyDefinition property)
		{
			// An existing view is kept; only Image properties get a part.
			if (property.View != null)
				return;

			if (property.EditorType == EditorType.Image)
			{
				property.View = new ImageCellPart(this, property);
			}
		}
		
		protected virtual void ConfigureView()
		{
			// Layout comes first so boxed rows have their inner table and height before the labels
			// are set.
			this.ConfigureLayout();

			TextLabel.BackgroundColor = UIColor.Clear;

			TextLabel.Text = GetString(property.Caption, property.CaptionKey);
			DetailTextLabel.BackgroundColor = UIColor.Clear;

			if (!String.IsNullOrEmpty(property.Image))
				ImageView.Image = UIImage.FromBundle(property.Image);
			
			if (IsOS7)
				DetailTextLabel.TextColor = DefaultDetailColor;

			if (property.Style == LayoutStyle.Line)
			{
				TextLabel.Hidden = true;
			}
			else if (property.Style == LayoutStyle.Multiline)
			{
				TextLabel.TextAlignment = UITextAlignment.Left;
				DetailTextLabel.Font = DefaultDetailFont;
			}

			if (!IsSelectable())
				SelectionStyle = UITableViewCellSelectionStyle.None;
			
			if (ShouldDisplayDetail())
			{
				string nullValueText = GetString(DisplayAttribute.NullValueText, DisplayAttribute.NullValueTextKey);

				// An initial value is shown as fixed text; otherwise the label is bound to the
				// value.
				if (property.InitialValue != null)
				{
					DetailTextLabel.Text = property.InitialValue.ToString();
				}
				else
				{
					ConfigureBinding(DetailTextLabel, BindableProperties.TextProperty);
				}

				// The null-value text fills the label only when it is still empty after the
				// initial value or binding.
				if (String.IsNullOrEmpty(DetailTextLabel.Text) && !String.IsNullOrEmpty(nullValueText))
					DetailTextLabel.Text = nullValueText;
				
				// Any value other than 1 enables wrapping, with that many lines; UILabel treats 0
				// as unlimited.
				if (DisplayAttribute.MaxNumberOfLines != 1)
				{
					DetailTextLabel.LineBreakMode = UILineBreakMode.TailTruncation;
					DetailTextLabel.Lines = DisplayAttribute.MaxNumberOfLines;
				}
				
				// Converted by enum name, so the LayoutAlignment name must also exist in
				// UITextAlignment or Enum.Parse throws.
				if (Property.DetailAlignment != LayoutAlignment.Default)
					DetailTextLabel.TextAlignment = (UITextAlignment)Enum.Parse(typeof(UITextAlignment), Property.DetailAlignment.ToString());

				if (IsNavigable())
					Accessory = UITableViewCellAccessory.DisclosureIndicator;

				// An empty Static value lets the caption itself wrap.
				if (property.EditorType == EditorType.Static && 
				    String.IsNullOrEmpty(DetailTextLabel.Text) && DisplayAttribute.MaxNumberOfLines != 1)
				{
					TextLabel.LineBreakMode = UILineBreakMode.TailTruncation;
					TextLabel.Lines = DisplayAttribute.MaxNumberOfLines;
				}
			}
			else
			{
				// Non-detail editors drop the detail label and use a text field, a checkmark, or a
				// custom editor.
				DetailTextLabel.RemoveFromSuperview();
				
				if (IsTextFieldBasedEditor())
				{
					textField = CreateTextField();
					
					ContentView.AddSubview(textField);
				}
				else if (Property.EditorType == EditorType.Toggle || Property.EditorType == EditorType.Switcher)
				{
					// The initial checkmark is read only when a property path and an Item exist.
					if (!String.IsNullOrEmpty(property.PropertyPath) && ViewModel.Item != null)
					{
						ValueChanged(ViewModel.Item.GetPropertyPathValue<bool>(valueBindingDescription));
					}
				}
				else
				{
					if (editor == null)
						editor = CreateEditor();

					if (editor != null)
					{
						if (EditorControlType == EditorControlType.ContentControl)
							ContentView.AddSubview(editor);
						else if (EditorControlType == EditorControlType.AccessoryControl)
							this.AccessoryView = editor;
					}
				}
			}
			
			// With isInitializing true, visibility only updates IsVisible and adds or removes no
			// rows.
			HandleVisibilityBinding(true);

			HandleEnabledBinding(true);
		}

		/// <summary>
		/// Computed once per section and cached, so every text input in a section shares the same
		/// label column. Returns [LabelSpacing + max(widest caption, MinLabelWidth), line height].
		/// </summary>
		protected virtual float[] MeasureLabel()
		{
			SectionDefinition section = property.Section;

			if (section.ResolvedLabelSize != null)
				return section.ResolvedLabelSize;
			
			// The negative start width lets any caption replace it.
			nfloat extraXOffset = IsOS7 ? (nfloat)(-8) : -15;
			
			CGSize labelSize = new CGSize(extraXOffset, tableView.GetStringSize("M", DefaultDetailFont).Height);
			
			foreach (PropertyDefinition prop in section.Properties)
			{
				if (!IsTextInput(prop))
					continue;

				string propCaption = GetString(prop.Caption, prop.CaptionKey);
				
				if (String.IsNullOrEmpty(propCaption) || prop.Style == LayoutStyle.Line)
					continue;
				
				CGSize stringSize = tableView.GetStringSize(propCaption, DefaultDetailFont);

				// Standard captions count as MinLabelWidth rather than their measured width. For
				// example, on a Standard cell the column is 25 + 90 = 115.
				if (prop.Style == LayoutStyle.Standard)
				{
					stringSize = new CGSize(MinLabelWidth, stringSize.Height);
				}

				if (stringSize.Width > labelSize.Width) 
					labelSize = stringSize;
			}
			
			section.ResolvedLabelSize = new [] { LabelSpacing + Math.Max((float)labelSize.Width, MinLabelWidth), (float)labelSize.Height };
			
			return section.ResolvedLabelSize;
		}

		protected virtual CGSize MeasureText(string text, bool calculateEmptySpace = false)
		{
			// Empty text measures zero, unless calculateEmptySpace is set; then it measures as one
			// "M" line.
			if (String.IsNullOrEmpty(text))
			{
				if (calculateEmptySpace)
					text = "M";
				else
					return new CGSize(0, 0);
			}
			
			return tableView.GetStringSize(text, DefaultDetailFont);
		}

		/// <summary>
		/// Maps StringInputAttribute settings onto UIKit traits by enum name. Without that
		/// attribute, nothing here is applied.
		/// </summary>
		protected virtual void ConfigureInputTraits(IUITextInputTraits textField)
		{
			StringInputAttribute stringInputAttribute = StringInputAttribute;

			if (stringInputAttribute == null)
				return;

			switch (StringInputAttribute.AutoCorrection)
			{
				case AutoCorrectionType.None:
					break;
				
				default:
					UITextAutocorrectionType autoCorrection = (UITextAutocorrectionType)
						Enum.Parse(typeof(UITextAutocorrectionType), StringInputAttribute.AutoCorrection.ToString());
					
					textField.AutocorrectionType = autoCorrection;
					break;
			}
			
			if (StringInputAttribute.ReturnKeyType != ReturnKeyType.Default)
			{
				UIReturnKeyType returnKeyType = (UIReturnKeyType) 
					Enum.Parse(typeof(UIReturnKeyType), StringInputAttribute.ReturnKeyType.ToString());
				
				textField.ReturnKeyType = returnKeyType;
			}
			
			if (StringInputAttribute.InputType != InputType.Default)
			{
				UIKeyboardType keyboardType = (UIKeyboardType)
					Enum.Parse(typeof(UIKeyboardType), StringInputAttribute.InputType.ToString());
				
				textField.KeyboardType = keyboardType;
			}

			// Numeric editors still on the default keyboard get one chosen by type. On phones: int
			// gets NumberPad, decimal DecimalPad, float NumbersAndPunctuation, and other types
			// keep the default. On other devices, any numeric type gets NumberPad.
			if (textField.KeyboardType == UIKeyboardType.Default && property.EditorType == EditorType.Numeric)
			{
				IApplicationContext context = this.GetService<IApplicationService>().GetContext();

				if (context.Device.Kind == DeviceKind.Phone)
				{
					if (property.PropertyType == typeof(int))
					{
						textField.KeyboardType = UIKeyboardType.NumberPad;
					}
					else if (property.PropertyType == typeof(decimal))
					{
						textField.KeyboardType = UIKeyboardType.DecimalPad;
					}
					else if (property.PropertyType == typeof(float))
					{
						textField.KeyboardType = UIKeyboardType.NumbersAndPunctuation;
					}
				}
				else
				{
					if (FormDefinition.IsNumericType(property.PropertyType))
						textField.KeyboardType = UIKeyboardType.NumberPad;
				}
			}
		}

		/// <summary>
		/// Places the field after the label column and centers it vertically. For example, with a
		/// 44 pt content height and an 18 pt line height, y = (44 − 18)/2 − 1 = 12, or 14 on iOS 7.
		/// </summary>
		protected virtual UITextField CreateTextField()
		{
			var measuredValues = MeasureLabel();
			
			var @base = ContentView.Bounds;
			var y1 = ((float)@base.Height - measuredValues[1]) / 2 - 1;
			
			var y = y1;
			
			if (IsOS7)
				y += 2;
			
			// The width is what remains after the label column and DefaultTextSpacing.
			var width = (float)ContentView.Bounds.Width - measuredValues[0];
			
			width -= DefaultTextSpacing;
			
			var textField = new UITextField 
			{
				AutoresizingMask = UIViewAutoresizing.FlexibleWidth,
				Frame = new CGRect(measuredValues[0], (float)Math.Floor(y), 
				                   width, (float)Math.Ceiling(measuredValues[1]))
			};

			if (StringInputAttribute != null)
				textField.Placeholder = GetString(StringInputAttribute.Placeholder, StringInputAttribute.PlaceHolderKey);
			
			if (this.property.InitialValue != null)
				textField.Text = this.property.InitialValue.ToString();
			
			if (property.EditorType == EditorType.Password)
				textField.SecureTextEntry = true;
			
			textField.Font = DefaultDetailFont;
			textField.TextColor = DetailTextLabel.TextColor;
			
			if (StringInputAttribute != null)
			{
				textField.ClearButtonMode = (UITextFieldViewMode)
					Enum.Parse(typeof(UITextFieldViewMode), StringInputAttribute.ClearButtonVisibility.ToString());

				textField.UserInteractionEnabled = !StringInputAttribute.ReadOnly;
			
				textField.TextAlignment = (UITextAlignment)
					Enum.Parse(typeof(UITextAlignment), StringInputAttribute.Alignment.ToString());
			}
			
			ConfigureInputTraits(textField);
			ConfigureTextFieldEvents(textField);

			// Binding comes last, after the text field's other properties are set.
			ConfigureBinding(textField, BindableProperties.TextProperty);

			return textField;
		}

		/// <summary>
		/// Does nothing without the cell's BindingAttribute. ValueProperty gets a fresh description
		/// with StringFormat cleared; other properties reuse ValueBinding unless a different
		/// attribute is given.
		/// </summary>
		protected virtual void ConfigureBinding(UIView targetView, BindableProperty property, 
		                                        BindingAttribute specificBinding = null)
		{
			if (bindingAttribute == null)
				return;

			if (specificBinding == null)
				specificBinding = bindingAttribute;

			BindingDescription description;

			if (property == BindableProperties.ValueProperty)
			{
				description = CreateBindingDescription(specificBinding);

				description.StringFormat = null;
			}
			else
				description = (specificBinding == bindingAttribute) ? ValueBinding :
					CreateBindingDescription(specificBinding);

			BindingContext bindingContext = targetView.SetBinding(property, description);

			BindingManager.Register((IViewContext)tableViewController, bindingContext);
		}

		/// <summary>
		/// IsVisible is updated before the visible index path is computed. The row change and the
		/// subclass hook both run inside one update batch.
		/// </summary>
		public virtual void VisibilityChanged(bool isVisible)
		{
			property.IsVisible = isVisible;

			TableView.BeginUpdates();

			if (isVisible)
				TableView.InsertRows(new [] { IndexPathHelper.FromIndexPath(property.GetVisibleIndexPath()) }, UITableViewRowAnimation.Automatic);
			else
				TableView.DeleteRows(new[] {IndexPathHelper.FromIndexPath(property.GetVisibleIndexPath())}, UITableViewRowAnimation.Automatic);

			RaiseVisibilityChanged(isVisible);

			TableView.EndUpdates();
		}

		public virtual void RaiseVisibilityChanged(bool isVisible) 
		{
			OnVisibilityChanged(isVisible);
		}

		/// <summary>
		/// Disables touches and fades every content subview to 0.3 alpha over 0.3 s, or back to 1.
		/// </summary>
		public virtual void EnabledChanged(bool isEnabled)
		{
			property.IsEnabled = isEnabled;

			UserInteractionEnabled = isEnabled;

			UIView[] subviews = this.ContentView.Subviews;

			for (int i = 0; i < subviews.Length; i++)
			{
				var subview = subviews[i];

				// The per-iteration local makes each closure animate its own subview.
				UIView.Animate(0.3, () => subview.Alpha = isEnabled ? 1.0f : 0.3f);
			}
		}

		protected virtual void OnVisibilityChanged(bool isVisible) { }

		/// <summary>
		/// oldValue really means "needs applying". During initialization it is forced to
		/// !IsEnabled, so only disabled properties get their UI dimmed.
		/// </summary>
		protected virtual void HandleEnabledBinding(bool isInitializing)
		{
			bool oldValue = false, newValue;

			if (EnabledBindingAttribute != null)
			{
				newValue = EvaluateValueBinding<bool>(EnabledBindingAttribute);

				if (newValue != Property.IsEnabled)
					oldValue = true;

				if (oldValue)
					Property.IsEnabled = newValue;
			}

			if (isInitializing)
				oldValue = !Property.IsEnabled;

			if (oldValue)
				EnabledChanged(Property.IsEnabled);
		}

		/// <summary>
		/// Stores the new visibility. Rows are inserted or deleted only after initialization and
		/// only when the value changes.
		/// </summary>
		protected virtual void HandleVisibilityBinding(bool isInitializing)
		{
			bool oldValue = false, newValue;

			if (VisibilityBindingAttribute != null)
			{
				if (visibilityBindingDescription == null)
					visibilityBindingDescription = VisibilityBindingAttribute.ToBindingDescription(null);

				newValue = EvaluateValueBinding<bool>(VisibilityBindingAttribute, visibilityBindingDescription);

				if (newValue != Property.IsVisible)
					oldValue = true;

				if (oldValue)
					Property.IsVisible = newValue;
			}

			if (!isInitializing && oldValue)
				VisibilityChanged(Property.IsVisible);
		}

		/// <summary>
		/// The default editor is an empty UIView; subclasses return the real control.
		/// </summary>
		protected virtual UIView CreateEditor() { return new UIView(); }
		
		protected virtual IPicker CreatePicker() { return null; }

		/// <summary>
		/// Moves focus only to the next visible property that uses a text field. It scrolls only
		/// when the table has a path for that cell.
		/// </summary>
		protected virtual void ActivateNextEntry()
		{
			PropertyDefinition nextProperty = property.GetNextVisibleProperty();

			if (nextProperty == null || !IsTextFieldBasedEditor(nextProperty))
				return;

			nextProperty.View.Activate();

			NSIndexPath indexPath = TableView.IndexPathForCell(nextProperty.View as UITableViewCell);

			if (indexPath != null)
				TableView.ScrollToRow(indexPath, UITableViewScrollPosition.Bottom, true);
		} 

		#region TextFieldConfigurations

		private void ConfigureTextFieldEvents(UITextField textField)
		{
			// Return resigns focus, runs the bound command with its parameter, then moves to the
			// next entry.
			textField.ShouldReturn = delegate (UITextField tf)
			{
				bool isFirstResponder = textField.IsFirstResponder;

				if (isFirstResponder)
				{
					textField.ResignFirstResponder();

					CommandBindingAttribute commandBindingAttribute = GetAttribute<CommandBindingAttribute>();

					if (commandBindingAttribute != null)
					{
						ICommand command = EvaluateValueBinding<ICommand>(commandBindingAttribute);
							
						if (command != null)
							command.Execute(commandBindingAttribute.Parameter);
					}
				}

				ActivateNextEntry();

				return true;
			};

			// Marks this property as active and shows the Done button.
			textField.EditingDidBegin += delegate 
			{
				FormViewController.ActiveProperty = property;

				if (ViewController is IFormViewController)
					((IFormViewController)ViewController).AutoShowDoneButton(true);
			};
			
			if (StringInputAttribute != null && StringInputAttribute.MaxLength > 0)
			{
				textField.ShouldChangeCharacters = delegate(UITextField sender, NSRange range, string replacementString)
				{
					// Length after the edit. For example, replacing 2 characters of an 8-character
					// text with 3 gives 3 − 2 + 8 = 9, which exceeds a MaxLength of 8.
					var length = replacementString.Length - (int)range.Length + sender.Text.Length;

					if (length > StringInputAttribute.MaxLength)
					{
						// Over-length input is rejected unless it contains a newline.
						return replacementString.Contains("\n");
					}

					return true;
				};
			}
		}
		
		#endregion
		
		/// <summary>
		/// Static because it runs as an argument to the base constructor.
		/// </summary>
		private static UITableViewCellStyle GetCellStyle(PropertyDefinition property)
		{
			switch (property.Style)
			{
				case LayoutStyle.Standard:
				case LayoutStyle.Multiline:
					return UITableViewCellStyle.Value2;

				default:
					return UITableViewCellStyle.Value1;
			}
		}

		/// <summary>
		/// Binds to ViewModel or to its current Item, depending on SourceType.
		/// </summary>
		protected virtual BindingDescription CreateBindingDescription(BindingAttribute binding)
		{
			return binding.ToBindingDescription(
				binding.SourceType == BindingSourceType.ViewModel ? (object)ViewModel : ViewModel.Item);
		}

		#region IDispose Implementation

		/// <summary>
		/// The editor and picker are disposed only on explicit disposal, after the base cell.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (Editor != null && disposing)
				Editor.Dispose();

			if (Picker != null && disposing)
				Picker.Dispose();
		}

		#endregion

		#region IServiceAccessor members

		/// <summary>
		/// Gets the service specified by the service type if it exists the current context.
		/// </summary>
		/// <typeparam name="TService">The type of the service.</typeparam>
		/// <returns>The service if it exists in the current context; otherwise, null.</returns>
		public virtual TService GetService<TService>() where TService : class, IService
		{
			return ServiceProvider.GetService<TService>();
		}

		/// <summary>
		/// Gets the service specified by the service type. Optionally creates a new service instance if the requested service is not registered.
		/// </summary>
		/// <typeparam name="TService">The type of the service.</typeparam>
		/// <param name="newInstance">if set to <c>true</c> a new service will be created if the service is not registered.</param>
		/// <returns>The service if it exists in the current context; a new service if it does not exist and <paramref name="newInstance"/> is set to <c>true</c>; otherwise, null.</returns>
		public virtual TService GetService<TService>(bool newInstance) where TService : class, IService
		{
			return ServiceProvider.GetService<TService>(newInstance);
		}

		#endregion

		#endregion
	}
}
