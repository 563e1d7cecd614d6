/*
 * Shows a pick list for a form property and writes the chosen item back into the edited item.
 * InitializeViewModel loads the items and the current selection according to the property's
 * SelectionInputAttribute. OnViewInitialized binds the table's selection two-way to the view
 * model. OnViewModelPropertyChanged stores each new selection at SelectedItemPath and closes the
 * view. The isInitialized flag keeps changes made during setup from being written back or closing
 * the screen.
 */
namespace Intersoft.Crosslight.iOS
{
	using System.ComponentModel;
	using Intersoft.Crosslight.Forms;
using CoreGraphics;
using System.Collections.Generic;
using System;
using UIKit;

	public class SelectionTableViewController : UITableViewController<SelectionListViewModel>
	{
		private bool isInitialized;
		private string selectedItemPath;
		
		public SelectionTableViewController()
		{
			this.PreferredContentSize = new CGSize(350.0f, 450.0f);
		}
		
		public override UITableViewStyle TableViewStyle
		{
			get
			{
				return UITableViewStyle.Plain;
			}
		}
		
		/// <summary>
		/// Without an attribute, or with SelectionMode.Single, one item is chosen; any other mode
		/// allows several.
		/// </summary>
		public override ChoiceInputMode ChoiceInputMode
		{
			get 
			{
				var attribute = this.SelectionInputAttribute;
				if (attribute != null)
				{
					if (this.SelectionInputAttribute.SelectionMode == SelectionMode.Single)
						return ChoiceInputMode.Single;
					
					return ChoiceInputMode.Multiple;
				}
				return ChoiceInputMode.Single;
			}
		}
		
		public override TableViewInteraction InteractionMode
		{
			get
			{
				return TableViewInteraction.ChoiceInput;
			}
		}
		
		public SelectionInputAttribute SelectionInputAttribute
		{
			get
			{
				return ViewModel.Property.GetAttribute<SelectionInputAttribute>();
			}
		}
		
		public string SelectedItemPath
		{
			get { return selectedItemPath; }
			private set { selectedItemPath = value; }
		}
		
		protected override void InitializeViewModel()
		{
				base.InitializeViewModel();
				var attribute = SelectionInputAttribute;
				if(attribute != null)
				{
					// A ListSourceType takes precedence over ListSourceMemberPath. It is created
					// with its parameterless constructor and, if it is navigable, told it was
					// navigated to from the editor view model before its items are read.
					bool useListViewModel = SelectionInputAttribute.ListSourceType != null;
					if(useListViewModel)
					{
						var instance = Activator.CreateInstance(SelectionInputAttribute.ListSourceType) as IListViewModel;
						if(instance is INavigable)
						{
							var navigable = instance as INavigable;
							var navigatedParameter = new NavigatedParameter();
							navigatedParameter.Sender = ViewModel.EditorViewModel;
							navigable.Navigated(navigatedParameter);
						}
						ViewModel.Items = instance.Items;
						// When the source has not loaded its items yet, its later Items change is
						// forwarded to the view model.
						if(ViewModel.Items == null)
							instance.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
							{
								if(e.PropertyName == "Items")
									ViewModel.Items = instance.Items;
							};
					}
					else
					{
						if(!string.IsNullOrEmpty(SelectionInputAttribute.ListSourceMemberPath))
							ViewModel.Items = ViewModel.EditorViewModel.GetPropertyPathValue(SelectionInputAttribute.ListSourceMemberPath) as System.Collections.IEnumerable;
					}
					
					if(ChoiceInputMode == ChoiceInputMode.Single)
					{
						// The selection is read from and written to the path given by
						// SelectedItemBindingAttribute when present, otherwise the property's own
						// name; only single mode sets this path.
						var binding = ViewModel.Property.GetAttribute<SelectedItemBindingAttribute>();
						if(binding != null)
							SelectedItemPath = binding.Path;
						else
							SelectedItemPath = ViewModel.Property.PropertyName;
						
						ViewModel.SelectedItem = (ViewModel.EditorViewModel as IDetailViewModel).Item.GetPropertyPathValue(SelectedItemPath);

					}
				}
			isInitialized = true;
		}
		
		protected override void OnViewInitialized()
		{
			base.OnViewInitialized();
			var bindings = new ItemBindingDescription();
			var attribute = SelectionInputAttribute;
			if(attribute != null)
			{
				var binding = bindings;
				string displayPath = this.SelectionInputAttribute.DisplayMemberPath;
				binding.DisplayMemberPath = displayPath;
				bindings.ImageMemberPath = SelectionInputAttribute.ImageMemberPath;
			}
			AddBinding(this.TableView, BindableProperties.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
			this.TableView.SetPropertyValue(BindableProperties.ItemTemplateBindingProperty, bindings);
			
			this.Title = ViewModel.Property.Caption;
		}
		
		protected override void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!isInitialized)
                return;

            bool isSelectionHandled = false;
			// Each SelectedItem change is stored into the detail item and closes the list; a
			// SelectionCompleted change closes it without storing anything.
			if (e.PropertyName == "SelectedItem")
			{
				(ViewModel.EditorViewModel as IDetailViewModel).Item.SetPropertyPathValue(SelectedItemPath, ViewModel.SelectedItem);
				isSelectionHandled = true;
			}

            if (e.PropertyName == "SelectionCompleted" || isSelectionHandled)
				ViewModel.NavigationService.Close(new NavigationResult(NavigationResultAction.Close) { StaysModal = true });
		}
	}
}
