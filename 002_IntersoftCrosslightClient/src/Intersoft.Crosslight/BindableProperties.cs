using System.Windows.Input;
using System.Collections.Generic;
using System.Collections;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Defines a static list of bindable properties.
    /// </summary>
    public class BindableProperties
    {
        /// <summary>
        /// Gets a bindable property with name <see cref="BindableProperties.Name"/>.    
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Register("Name", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="DeleteItemCommand"/>.  
        /// </summary>
        public static readonly BindableProperty DeleteItemCommandProperty = BindableProperty.Register("DeleteItemCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="ReorderItemCommand"/>.    
        /// </summary>
        public static readonly BindableProperty ReorderItemCommandProperty = BindableProperty.Register("ReorderItemCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="SelectedItems"/>.  
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Register("SelectedItems", typeof(IEnumerable));
        /// <summary>
        /// Gets a bindable property with name <see cref="EditActionCommand"/>.   
        /// </summary>
        public static readonly BindableProperty EditActionCommandProperty = BindableProperty.Register("EditActionCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="Command"/>.   
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Register("Command", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="CommandParameter"/>.   
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Register("CommandParameter", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="Text"/>.   
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Register("Text", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="Value"/>.   
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Register("Value", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="DataContext"/>.   
        /// </summary>
        public static readonly BindableProperty DataContextProperty = BindableProperty.Register("DataContext", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsChecked"/>.   
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Register("IsChecked", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="DisableCommandAutoRequery"/>.   
        /// </summary>
        public static readonly BindableProperty DisableCommandAutoRequeryProperty = BindableProperty.Register("DisableCommandAutoRequery", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsEnabled"/>.   
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Register("IsEnabled", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsVisible"/>.   
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Register("IsVisible", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsSelected"/>.   
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Register("IsSelected", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsEditing"/>.   
        /// </summary>
        public static readonly BindableProperty IsEditingProperty = BindableProperty.Register("IsEditing", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsBatchUpdating"/>.   
        /// </summary>
        public static readonly BindableProperty IsBatchUpdatingProperty = BindableProperty.Register("IsBatchUpdating", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="Opacity"/>.   
        /// </summary>
        public static readonly BindableProperty OpacityProperty = BindableProperty.Register("Opacity", typeof(double));
        /// <summary>
        /// Gets a bindable property with name <see cref="StyleAttributes"/>.   
        /// </summary>
        public static readonly BindableProperty StyleAttributesProperty = BindableProperty.Register("StyleAttributes", typeof(StyleAttributes));
        /// <summary>
        /// Gets a bindable property with name <see cref="Image"/>.  
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Register("Image", typeof(byte[]));
        /// <summary>
        /// Gets a bindable property with name <see cref="ImageSource"/>.  
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Register("ImageSource", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="Placeholder"/>.  
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Register("Placeholder", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="ImagePlaceholder"/>.   
        /// </summary>
        public static readonly BindableProperty ImagePlaceholderProperty = BindableProperty.Register("ImagePlaceholder", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="ImageLoaderContext"/>.   
        /// </summary>
        public static readonly BindableProperty ImageLoaderContextProperty = BindableProperty.Register("ImageLoaderContext", typeof(IImageLoaderContext));
        /// <summary>
        /// Gets a bindable property with name <see cref="ImageLoaderSettings"/>.   
        /// </summary>
        public static readonly BindableProperty ImageLoaderSettingsProperty = BindableProperty.Register("ImageLoaderSettings", typeof(ImageLoaderSettings));
        /// <summary>
        /// Gets a bindable property with name <see cref="IsComponentInitialized"/>.   
        /// </summary>
        public static readonly BindableProperty IsComponentInitializedProperty = BindableProperty.Register("IsComponentInitialized", typeof(bool));
        /// <summary>
        /// Gets a bindable property with name <see cref="ItemsSource"/>.   
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Register("ItemsSource", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="SectionIndexSource"/>. 
        /// </summary>
        public static readonly BindableProperty SectionIndexSourceProperty = BindableProperty.Register("SectionIndexSource", typeof(IEnumerable));
        /// <summary>
        /// Gets a binding element with name <see cref="ItemTemplateBinding"/>. 
        /// </summary>
        public static readonly BindableProperty ItemTemplateBindingProperty = BindableProperty.Register("ItemTemplateBinding", typeof(ItemBindingDescription));
        /// <summary>
        /// Gets a bindable property with name <see cref="DisplayMemberPath"/>.   
        /// </summary>
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Register("DisplayMemberPath", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="ValueMemberPath"/>.   
        /// </summary>
        public static readonly BindableProperty ValueMemberPathProperty = BindableProperty.Register("ValueMemberPath", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="DetailMemberPath"/>. 
        /// </summary>
        public static readonly BindableProperty DetailMemberPathProperty = BindableProperty.Register("DetailMemberPath", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="ImageMemberPath"/>. 
        /// </summary>
        public static readonly BindableProperty ImageMemberPathProperty = BindableProperty.Register("ImageMemberPath", typeof(string));
        /// <summary>
        /// Gets a bindable property with name <see cref="SelectedCommand"/>.   
        /// </summary>
        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Register("SelectedCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="SelectedIndex"/>.   
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Register("SelectedIndex", typeof(int));
        /// <summary>
        /// Gets a bindable property with name <see cref="SelectedValue"/>.  
        /// </summary>
        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Register("SelectedValue", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="SelectedItem"/>.   
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Register("SelectedItem", typeof(object));
        /// <summary>
        /// Gets a bindable property with name <see cref="EditItemCommand"/>.   
        /// </summary>
        public static readonly BindableProperty EditItemCommandProperty = BindableProperty.Register("EditItemCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable property with name <see cref="AddItemCommand"/>.  
        /// </summary>
        public static readonly BindableProperty AddItemCommandProperty = BindableProperty.Register("AddItemCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable element with name <see cref="RefreshCommand"/>.  
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Register("RefreshCommand", typeof(ICommand));
        /// <summary>
        /// Gets a bindable element with name <see cref="DetailNavigationTarget"/>.  
        /// </summary>
        public static readonly BindableProperty DetailNavigationTargetProperty = BindableProperty.Register("DetailNavigationTarget", typeof(NavigationTarget));
        /// <summary>
        /// Gets a bindable element with name <see cref="HideKeyboardOnReturn"/>.  
        /// </summary>
        public static readonly BindableProperty HideKeyboardOnReturnProperty = BindableProperty.Register("HideKeyboardOnReturn", typeof(bool));
        /// <summary>
        /// Gets a bindable element with name <see cref="NextInputFocus"/>.  
        /// </summary>
        public static readonly BindableProperty NextInputFocusProperty = BindableProperty.Register("NextInputFocus", typeof(string));
    }
}
