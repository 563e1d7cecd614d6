/*
 * Shows a view model's detail item as a grouped, editable table form, creating the form definition
 * from the view model's metadata when none is supplied and building it through the form builder
 * service. Changes on the detail item set a shared dirty flag that drives the Done button, and
 * view-model changes re-evaluate visibility and enabled bindings, inserting or deleting rows and
 * sections in one table update batch. Navigation bar buttons are merged from Cancel, Done and the
 * split-view master button. On dispose, popover dismissal or leaving, pending edits are validated
 * and then saved or cancelled. Setup runs in order: InitializeView builds the form,
 * OnViewInitialized registers identifiers and bindings, OnViewCreated attaches the table source,
 * and the first ViewWillAppear sets up the navigation item.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using Intersoft.Crosslight.Data;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.iOS.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public partial class UIFormViewController<TViewModel> : UITableViewController<TViewModel>, IFormViewController, IViewContext, ISupportViewModel, INavigationContext, IPopoverNotification, IMasterDetailViewNotification where TViewModel : class, IDetailViewModel
    {
        #region Fields

        /// <summary>
        /// Sections and properties whose visibility is bound, keyed by definition; filled once in
        /// InitializeForm and scanned by binding path in NotifyVisibilityChanged.
        /// </summary>
        private Dictionary<ComponentDefinitionBase, VisibilityBindingAttribute> visibilityBindingLookup;
        /// <summary>
        /// Only properties are recorded here; section enabled bindings are evaluated once in
        /// InitializeForm and are never added, so later view-model changes do not revisit them.
        /// </summary>
        private Dictionary<PropertyDefinition, EnabledBindingAttribute> enabledBindingLookup;
        private PropertyDefinition activeProperty;
        /// <summary>
        /// Created on the first AddComponentDelegate call and stays null until then, which
        /// FindComponentDelegate treats as having no delegates.
        /// </summary>
        private List<IComponentViewDelegate> componentDelegates;
        /// <summary>
        /// Left navigation buttons in display order; reset to null rather than left empty, so a
        /// null list means the left side is cleared.
        /// </summary>
        private List<UIBarButtonItem> leftButtons;
        /// <summary>
        /// Makes sure InitializeNavigationItem runs on the first ViewWillAppear only, so buttons
        /// are not added again each time the view reappears.
        /// </summary>
        private bool isNavigationItemInitialized;
        private bool isDetailChanged;
        /// <summary>
        /// Set in OnViewCreated; until then a new CurrentItem does not refresh the view, and
        /// InitializeForm still runs Initialize to create the bar buttons.
        /// </summary>
        private bool isViewCreated;
        private object currentItem;
        /// <summary>
        /// Placeholder shown while there is no current item; removed and cleared by InvalidateView
        /// once an item arrives.
        /// </summary>
        private UILabel noItemLabel;
        private CancelButtonVisibility cancelButtonVisibility;
        private DoneButtonVisibility doneButtonVisibility;
        private FormDefinition form;
        private UIBarButtonItem doneButtonItem;
        private UIBarButtonItem cancelButtonItem;
        private IPicker activePicker;

        #endregion

        #region Constructors

        public UIFormViewController()
        {
        }

        public UIFormViewController(TViewModel viewModel)
            : base(viewModel)
        {
        }

        #endregion

        #region Properties

        public CancelButtonVisibility CancelButtonVisibility
        {
            get { return cancelButtonVisibility; }
            set { cancelButtonVisibility = value; }
        }

        public DoneButtonVisibility DoneButtonVisibility
        {
            get { return doneButtonVisibility; }
            set { doneButtonVisibility = value; }
        }

        public virtual FormDefinition Form
        {
            get { return form; }
            private set { form = value; }
        }

        public virtual UIBarButtonItem DoneButtonItem
        {
            get { return doneButtonItem; }
            set { doneButtonItem = value; }
        }

        public virtual UIBarButtonItem CancelButtonItem
        {
            get { return cancelButtonItem; }
            set { cancelButtonItem = value; }
        }

        public virtual IPicker ActivePicker
        {
            get { return activePicker; }
            set { activePicker = value; }
        }

        /// <summary>
        /// Setting the same value does nothing; a change to true shows Done and a change to false
        /// hides it, subject to the rules in AutoShowDoneButton.
        /// </summary>
        public bool IsDetailChanged
        {
            get { return isDetailChanged; }
            set
            {
                if (isDetailChanged == value)
                    return;

                isDetailChanged = value;

                if (isDetailChanged)
                    AutoShowDoneButton(true);
                else
                    AutoShowDoneButton(false);
            }
        }

        private bool HideKeyboardOnBackgroundTap
        {
            get { return false; }
        }

        /// <summary>
        /// Moving focus to a cell whose editor is not a picker hides any open picker first; setting
        /// null leaves the picker alone.
        /// </summary>
        public virtual PropertyDefinition ActiveProperty
        {
            get { return activeProperty; }
            set
            {
                if (activeProperty == value)
                    return;

                if (value != null)
                {
                    FormViewCell cell = value.View as FormViewCell;

                    if (cell != null && cell.EditorControlType != EditorControlType.PickerControl && ActivePicker != null)
                        ActivePicker.Hide(true, PickerHideInitiator.EndEditing);
                }

                activeProperty = value;
            }
        }

        /// <summary>
        /// Holds the detail item being edited; the old item's bindings and change handler are
        /// removed before the new item is subscribed.
        /// </summary>
        public object CurrentItem
        {
            get { return currentItem; }
            set
            {
                if (currentItem == value)
                    return;

                if (currentItem != null)
                {
                    BindingManager.Unregister(this, currentItem);

                    if (currentItem is INotifyPropertyChanged)
                        ((INotifyPropertyChanged)currentItem).PropertyChanged -= DetailItem_PropertyChanged;
                }

                currentItem = value;

                if (currentItem != null)
                {
                    if (currentItem is INotifyPropertyChanged)
                        ((INotifyPropertyChanged)currentItem).PropertyChanged += DetailItem_PropertyChanged;

                    // Before the view exists the item is only stored; OnViewCreated and the table
                    // source pick it up later. Setting null never refreshes the view.
                    if (isViewCreated)
                        InvalidateView();
                }
            }
        }

        /// <summary>
        /// Created lazily, so the Count checks in the Notify methods work even when no form has
        /// been built.
        /// </summary>
        private Dictionary<ComponentDefinitionBase, VisibilityBindingAttribute> VisibilityBindingLookup
        {
            get
            {
                if (visibilityBindingLookup == null)
                    visibilityBindingLookup = new Dictionary<ComponentDefinitionBase, VisibilityBindingAttribute>();

                return visibilityBindingLookup;
            }
        }

        private Dictionary<PropertyDefinition, EnabledBindingAttribute> EnabledBindingLookup
        {
            get
            {
                if (enabledBindingLookup == null)
                    enabledBindingLookup = new Dictionary<PropertyDefinition, EnabledBindingAttribute>();

                return enabledBindingLookup;
            }
        }

        /// <summary>
        /// Returns a new array copy each call, or null when there are no left buttons.
        /// </summary>
        private UIBarButtonItem[] LeftBarButtonItems
        {
            get
            {
                if (leftButtons != null)
                    return leftButtons.ToArray();

                return null;
            }
        }

        public override UITableViewStyle TableViewStyle
        {
            get { return UITableViewStyle.Grouped; }
        }

        public sealed override bool AllowSearching
        {
            get { return false; }
        }

        public virtual bool HideKeyboardOnScroll
        {
            get { return false; }
        }

        /// <summary>
        /// Reports Add only for an editor view model that marks its item as new; every other view
        /// model, including non-editor ones, reports Edit.
        /// </summary>
        public virtual FormState FormState
        {
            get
            {
                IEditorViewModel editorViewModel = ViewModel as IEditorViewModel;

                if (editorViewModel != null && editorViewModel.IsNewItem)
                    return FormState.Add;

                return FormState.Edit;
            }
        }

        public virtual string NoItemMessage
        {
            get { return "No items selected."; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Acts only under WhenEdit, or under Default inside a split view controller; in all other
        /// modes Done is managed by InitializeNavigationItem and left untouched here. Showing never
        /// replaces an existing right button, while hiding clears the right slot whatever it holds.
        /// </summary>
        public void AutoShowDoneButton(bool isVisible)
        {
            if ((DoneButtonVisibility == DoneButtonVisibility.Default && this.IsInSplitViewController()) ||
                DoneButtonVisibility == DoneButtonVisibility.WhenEdit)
            {
                if (isVisible)
                {
                    if (NavigationItem.RightBarButtonItem == null)
                        NavigationItem.SetRightBarButtonItem(DoneButtonItem, true);
                }
                else
                {
                    NavigationItem.SetRightBarButtonItem(null, false);
                }
            }
        }

        /// <summary>
        /// The IsDirty branch casts to IEditorViewModel, so a view model raising IsDirty must
        /// implement it. Every property name, including Item and IsDirty, is then matched against
        /// binding paths; for example a change to a view-model property used as a section's
        /// visibility path re-evaluates that section.
        /// </summary>
        protected override void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Item")
                CurrentItem = ViewModel.Item;
            else if (e.PropertyName == "IsDirty")
                IsDetailChanged = ((IEditorViewModel)ViewModel).IsDirty;

            NotifyVisibilityChanged(e.PropertyName, BindingSourceType.ViewModel);
            NotifyEnabledChanged(e.PropertyName, BindingSourceType.ViewModel);
        }

        protected virtual void OnDetailPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Maps a binding target name to its bindable property; any other name, including a case
        /// variant, yields null.
        /// </summary>
        protected virtual BindableProperty GetBindableProperty(string property)
        {
            if (property == "IsVisible")
                return BindableProperties.IsVisibleProperty;

            if (property == "IsEnabled")
                return BindableProperties.IsEnabledProperty;

            if (property == "Command")
                return BindableProperties.CommandProperty;

            return null;
        }

        /// <summary>
        /// The form must exist before the base class goes on, so InitializeForm runs right after
        /// base.InitializeView.
        /// </summary>
        protected override void InitializeView()
        {
            base.InitializeView();
            InitializeForm();

            if (HideKeyboardOnBackgroundTap)
            {
                // The handler resigns the first responder only when the tap lands on the table's
                // background view, leaving taps on cells to the cells themselves.
                TableView.AddGestureRecognizer(new UITapGestureRecognizer((UITapGestureRecognizer o) =>
                {
                    if (o.View == TableView.BackgroundView)
                    {
                        UIView firstResponder = View.GetFirstResponder();
                        if (firstResponder != null)
                            firstResponder.ResignFirstResponder();
                    }
                }));
            }
        }

        /// <summary>
        /// The builder replaces Form with its built result, so later steps and the table source use
        /// the built definition.
        /// </summary>
        protected override void OnViewInitialized()
        {
            if (ViewModel != null && Form != null)
                Form = this.GetService<IFormBuilderService>().Build(this, Form) as FormDefinition;

            if (CancelButtonItem != null)
                RegisterViewIdentifier("CancelButton", CancelButtonItem);

            if (DoneButtonItem != null)
                RegisterViewIdentifier("DoneButton", DoneButtonItem);

            // Done and Cancel are bound by their registered identifiers, so both identifiers must
            // be registered first; a missing button simply leaves its binding without a target.
            if (Form != null)
            {
                AddBinding("DoneButton", BindableProperties.CommandProperty, Form.SaveCommand);
                AddBinding("CancelButton", BindableProperties.CommandProperty, Form.CancelCommand);
            }

            AutoRegisterViewIdentifiers();

            // Registration and bindings are in place before base.OnViewInitialized runs.
            base.OnViewInitialized();
        }

        /// <summary>
        /// Runs once, from InitializeForm before the view is created, so the Clicked handler is
        /// attached a single time. A supplied Done button is kept, but Cancel is always replaced
        /// with a new system Cancel item.
        /// </summary>
        private void Initialize()
        {
            if (DoneButtonItem == null)
                DoneButtonItem = new UIBarButtonItem(UIBarButtonSystemItem.Done);

            CancelButtonItem = new UIBarButtonItem(UIBarButtonSystemItem.Cancel);

            // Ending editing commits the field being edited; if that produced no change, Done is
            // hidden again.
            DoneButtonItem.Clicked += (sender, e) =>
            {
                View.EndEditing(true);

                if (!IsDetailChanged)
                    AutoShowDoneButton(false);
            };
        }

        /// <summary>
        /// Exposes the outlet subviews of custom editors so bindings can address them by outlet
        /// property name.
        /// </summary>
        private void AutoRegisterViewIdentifiers()
        {
            if (Form == null)
                return;

            var customProperties = Form.GetProperties()
                .Where(o => o.EditorType == EditorType.Custom && o.CustomEditorSource == CustomEditorSource.Default);

            foreach (var property in customProperties)
            {
                // Each such property's view is expected to be a ViewWrapper; only the first
                // subview of its content view is inspected, and an empty wrapper is skipped.
                UIView contentView = ((ViewWrapper)property.View).ContentView.Subviews.FirstOrDefault();

                if (contentView == null)
                    continue;

                // DeclaredOnly limits the scan to properties declared by the custom view's own
                // class, not inherited UIKit ones.
                PropertyInfo[] propertyInfos = contentView.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);

                foreach (var propertyInfo in propertyInfos)
                {
                    if (typeof(UIView).IsAssignableFrom(propertyInfo.PropertyType) &&
                        propertyInfo.DeclaringType != typeof(UIView) &&
                        propertyInfo.GetCustomAttributes(typeof(OutletAttribute), false).Length > 0)
                    {
                        RegisterViewIdentifier(propertyInfo.Name, propertyInfo.GetValue(contentView, null) as NSObject);
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set first so later CurrentItem changes refresh the view immediately.
        /// </summary>
        protected override void OnViewCreated()
        {
            isViewCreated = true;

            // The placeholder covers the full bounds with a flexible mask, so it stays centred
            // when the view resizes; an empty NoItemMessage turns it off.
            if (CurrentItem == null && !string.IsNullOrEmpty(NoItemMessage))
            {
                UILabel label = new UILabel(View.Bounds);
                label.Center = new CGPoint(View.Bounds.Width / 2, View.Bounds.Height / 2);
                label.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
                label.TextAlignment = UITextAlignment.Center;
                label.ContentMode = UIViewContentMode.Center;
                label.BackgroundColor = UIColor.Clear;
                label.TextColor = UIColor.Gray;
                label.ShadowColor = UIColor.White.ColorWithAlpha(0.6f);
                label.ShadowOffset = new CGSize(1, 1);
                label.Lines = 0;
                label.Text = NoItemMessage;
                View.AddSubview(label);

                noItemLabel = label;
            }

            // A table source already assigned, for example by InvalidateView, is reused rather
            // than replaced.
            if (TableSource == null)
                TableSource = new FormTableSource(this, Form, ViewModel);

            TableView.Source = TableSource;
        }

        /// <summary>
        /// Ending editing first commits the value in the active editor so IsDirty and validation
        /// see it. Then, only if changes were seen and the editor view model is dirty, it validates
        /// and saves valid data or cancels invalid data. The view model must implement
        /// IDataValidation or the cast throws.
        /// </summary>
        protected virtual void SaveChangesOnViewDisappear()
        {
            View.EndEditing(true);

            if (IsDetailChanged)
            {
                IEditorViewModel editorViewModel = ViewModel as IEditorViewModel;

                if (editorViewModel != null && editorViewModel.IsDirty)
                {
                    ((IDataValidation)editorViewModel).Validate();

                    if (!((IDataValidation)editorViewModel).HasErrors)
                        editorViewModel.SaveCommand.Execute(CurrentItem);
                    else
                        editorViewModel.CancelCommand.Execute(CurrentItem);
                }
            }
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            if (!isNavigationItemInitialized)
            {
                InitializeNavigationItem();
                isNavigationItemInitialized = true;
            }

            if (Form != null)
            {
                // Button cells in the first nested-style property are deselected with animation,
                // clearing the highlight left from tapping them before navigating away.
                PropertyDefinition nestedProperty = Form.GetProperties().FirstOrDefault(o => o.Style == LayoutStyle.Nested);

                if (nestedProperty != null)
                {
                    var buttonProperties = nestedProperty.Properties.Where(o => o.EditorType == EditorType.Button);

                    if (buttonProperties != null)
                    {
                        foreach (var property in buttonProperties)
                            ((UITableViewCell)property.View).SetSelected(false, true);
                    }
                }
            }

            UIPopoverController popover = PopoverManager.GetPopover(this);

            // The popover only shrinks, and only by more than 100 points: with a preferred height
            // of 400 and a popover of 600, 500 < 600 resizes it to 400; with 550, 650 < 600 fails
            // and the size is kept.
            if (popover != null)
            {
                if (PreferredContentSize.Height + 100 < popover.PopoverContentSize.Height)
                    popover.SetPopoverContentSize(PreferredContentSize, true);
            }
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);
            ViewWillDisappearCore(animated);
        }

        protected override void ViewWillDisappearAfterTransition(bool animated)
        {
            base.ViewWillDisappearAfterTransition(animated);
            ViewWillDisappearCore(animated);
        }

        /// <summary>
        /// Both disappearance paths come here, and changes are saved only while the controller is
        /// being disposed.
        /// </summary>
        private void ViewWillDisappearCore(bool animated)
        {
            if (IsDisposing)
                SaveChangesOnViewDisappear();
        }

        /// <summary>
        /// The picker is hidden without animation so it is not left laid out for the old
        /// orientation.
        /// </summary>
        public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
        {
            base.WillRotate(toInterfaceOrientation, duration);

            if (ActivePicker != null)
                ActivePicker.Hide(false, PickerHideInitiator.SizeChange);
        }

        public override void DidRotate(UIInterfaceOrientation fromInterfaceOrientation)
        {
            base.DidRotate(fromInterfaceOrientation);

            // Needs a non-null Form, since InvalidateSize reads its views directly.
            InvalidateSize(false);

            // With a picker still open the table is reloaded at once and the animated height pass
            // below is skipped.
            if (ActivePicker != null && ActivePicker.IsShown)
            {
                TableView.ReloadData();
                return;
            }

            // The empty BeginUpdates/EndUpdates pair makes the table recompute row heights with
            // animation; the transaction's completion block then runs once that animation ends.
            CATransaction.Begin();

            CATransaction.CompletionBlock = () =>
            {
                bool isTextFieldActive = false;

                // The full reload is skipped while a text-field editor in the active cell is
                // editing, leaving that cell in place during input.
                if (ActiveProperty != null)
                {
                    FormViewCell cell = ActiveProperty.View as FormViewCell;

                    if (cell != null && cell.IsTextFieldBasedEditor())
                        isTextFieldActive = cell.IsTextFieldActive();
                    else
                        isTextFieldActive = false;
                }

                if (!isTextFieldActive)
                    TableView.ReloadData();
            };

            TableView.BeginUpdates();
            TableView.EndUpdates();

            CATransaction.Commit();
        }

        /// <summary>
        /// Requires Form to be set, since Form.GetViews is called without a check; a null array of
        /// views just returns.
        /// </summary>
        public virtual void InvalidateSize(bool isInitializing)
        {
            IComponentView[] views = Form.GetViews();

            if (views == null)
                return;

            foreach (var view in views)
                view.InvalidateSize(isInitializing);
        }

        public virtual void AddComponentDelegate(IComponentViewDelegate componentDelegate)
        {
            if (componentDelegates == null)
                componentDelegates = new List<IComponentViewDelegate>();

            componentDelegates.Add(componentDelegate);
        }

        /// <summary>
        /// Matches the exact runtime type only, so a delegate of a subclass of T is not found; with
        /// several matches the most recently added wins.
        /// </summary>
        public virtual T FindComponentDelegate<T>() where T : class, IComponentViewDelegate
        {
            if (componentDelegates == null)
                return default(T);

            return componentDelegates.LastOrDefault(o => o.GetType() == typeof(T)) as T;
        }

        /// <summary>
        /// A non-empty resource key always wins over the literal value; for example ("Contact",
        /// "ContactTitle") looks up ContactTitle and ignores "Contact".
        /// </summary>
        public virtual string GetString(string value, string resourceKey)
        {
            if (string.IsNullOrEmpty(resourceKey))
                return value;

            return GetResourceString(resourceKey);
        }

        /// <summary>
        /// Without localization support on the view model, the key itself is returned as the
        /// display text.
        /// </summary>
        protected string GetResourceString(string key)
        {
            ISupportLocalization localization = ViewModel as ISupportLocalization;

            if (localization != null)
                return localization.Resources.GetString(key);

            return key;
        }

        /// <summary>
        /// Detaches the item handler and disposes each component view of the form before the base
        /// class releases the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ViewModel != null)
                {
                    if (ViewModel.Item != null && ViewModel.Item is INotifyPropertyChanged)
                        ((INotifyPropertyChanged)ViewModel.Item).PropertyChanged -= DetailItem_PropertyChanged;
                }

                if (Form != null)
                {
                    IComponentView[] views = Form.GetViews();

                    if (views != null)
                    {
                        foreach (var view in views)
                            view.Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// ViewModel-sourced bindings read their path from the view model; any other source reads
        /// from the detail item and yields default(T) when there is no item.
        /// </summary>
        public T EvaluateValueBinding<T>(BindingAttribute bindingAttribute)
        {
            BindingDescription description = bindingAttribute.ToBindingDescription(null);

            if (bindingAttribute.SourceType == BindingSourceType.ViewModel)
                return ObjectExtensions.GetPropertyPathValue<T>(ViewModel, description);

            if (ViewModel.Item != null)
                return ObjectExtensions.GetPropertyPathValue<T>(ViewModel.Item, description);

            return default(T);
        }

        /// <summary>
        /// Same resolution as the generic overload, returning null instead of default when there is
        /// no item.
        /// </summary>
        public object EvaluateValueBinding(BindingAttribute bindingAttribute, Type type)
        {
            BindingDescription description = bindingAttribute.ToBindingDescription(null);

            if (bindingAttribute.SourceType == BindingSourceType.ViewModel)
                return ObjectExtensions.GetPropertyPathValue(ViewModel, type, description);

            if (ViewModel.Item != null)
                return ObjectExtensions.GetPropertyPathValue(ViewModel.Item, type, description);

            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs from InitializeView and again from InvalidateView; the early return once Form
        /// exists keeps the lookups from being filled twice, which Dictionary.Add would reject for
        /// repeated keys.
        /// </summary>
        private void InitializeForm()
        {
            if (!isViewCreated)
                Initialize();

            if (ViewModel != null)
                CurrentItem = ViewModel.Item;

            if (Form != null)
                return;

            // The form is generated from the metadata type reported for the view model; no
            // metadata leaves Form null and the rest is skipped.
            Type modelType = FormDefinition.GetMetadataType(ViewModel);

            if (modelType != null)
                Form = FormDefinition.CreateFrom(modelType);

            if (Form == null)
                return;

            // Property bindings are only recorded here; their values are applied later when
            // matching view-model properties change.
            var properties = Form.GetProperties();
            foreach (var property in properties)
            {
                if (property.Attributes == null)
                    continue;

                VisibilityBindingAttribute visibilityAttribute = property.GetAttribute<VisibilityBindingAttribute>();
                if (visibilityAttribute != null)
                {
                    VisibilityBindingLookup.Add(property, visibilityAttribute);
                }

                EnabledBindingAttribute enabledAttribute = property.GetAttribute<EnabledBindingAttribute>();
                if (enabledAttribute != null)
                {
                    EnabledBindingLookup.Add(property, enabledAttribute);
                }
            }

            // Sections get their initial visible and enabled state evaluated immediately, so
            // hidden sections are left out of the first table layout.
            foreach (var section in Form.Sections)
            {
                if (section.Attributes == null)
                    continue;

                VisibilityBindingAttribute visibilityAttribute = section.GetAttribute<VisibilityBindingAttribute>();
                if (visibilityAttribute != null)
                {
                    VisibilityBindingLookup.Add(section, visibilityAttribute);
                    section.IsVisible = (bool)EvaluateValueBinding(visibilityAttribute, typeof(bool));
                }

                EnabledBindingAttribute enabledAttribute = section.GetAttribute<EnabledBindingAttribute>();
                if (enabledAttribute != null)
                {
                    section.IsEnabled = (bool)EvaluateValueBinding(enabledAttribute, typeof(bool));
                }
            }
        }

        /// <summary>
        /// Does nothing for a null item. Otherwise it makes sure the form exists, drops the
        /// placeholder, and either creates the table source or rebinds the existing one to the new
        /// item.
        /// </summary>
        private void InvalidateView()
        {
            if (CurrentItem != null)
            {
                InitializeForm();

                if (noItemLabel != null)
                {
                    noItemLabel.RemoveFromSuperview();
                    noItemLabel = null;
                }

                if (TableSource == null)
                {
                    TableSource = new FormTableSource(this, Form, ViewModel);
                }
                else
                {
                    BindingManager.Update(this, CurrentItem);
                }

                TableView.Source = TableSource;
            }
        }

        private void InitializeNavigationItem()
        {
            // The title may carry a {FormState} token replaced by the enum name; for a new item,
            // "{FormState} Contact" becomes "Add Contact". Form must be set, as its title is read
            // directly.
            string title = GetString(Form.Title, Form.TitleKey);
            if (!string.IsNullOrEmpty(title))
            {
                Title = title.Replace("{FormState}", FormState.ToString());
            }

            // Under Default, Cancel appears when adding, in a popover or in a modal presentation;
            // Always shows it everywhere.
            if (CancelButtonVisibility == CancelButtonVisibility.Always ||
                (CancelButtonVisibility == CancelButtonVisibility.Default &&
                (FormState == FormState.Add ||
                View.IsInPopover() ||
                IsInModalView())))
            {
                if (NavigationItem != null)
                {
                    AddLeftButton(CancelButtonItem);

                    SynchronizeLeftButtons();
                }
            }

            // Under Default, Done is shown here only outside a split view; inside one,
            // AutoShowDoneButton shows it once the item changes.
            if (DoneButtonVisibility == DoneButtonVisibility.Always ||
                (DoneButtonVisibility == DoneButtonVisibility.Default && !this.IsInSplitViewController()))
            {
                if (NavigationItem != null)
                    NavigationItem.SetRightBarButtonItem(DoneButtonItem, false);
            }
        }

        /// <summary>
        /// A presented controller counts as modal when it has no navigation controller, or when it
        /// is the root of the presented navigation stack; pushed controllers deeper in that stack
        /// do not.
        /// </summary>
        private bool IsInModalView()
        {
            var parent = PresentingViewController;
            if (parent != null)
            {
                if (NavigationController != null)
                {
                    if (NavigationController.ChildViewControllers.IndexOf(this) == 0)
                        return true;
                }
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Item events can arrive on any thread, so the work is run on the UI thread; changes are
        /// ignored while the controller has no parent view controller.
        /// </summary>
        private void DetailItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.GetService<IViewService>().RunOnUIThreadIfNeeded(() =>
            {
                if (ParentViewController != null)
                {
                    IsDetailChanged = true;
                    NotifyViewOnValueChange(e);
                    OnDetailPropertyChanged(e);
                }
            });
        }

        /// <summary>
        /// Finds every bound section or property whose binding path equals the changed name,
        /// re-evaluates its visibility and applies the changes in one animated table update batch.
        /// </summary>
        private void NotifyVisibilityChanged(string propertyName, BindingSourceType sourceType)
        {
            if (VisibilityBindingLookup.Count == 0)
                return;

            var items = VisibilityBindingLookup
                .Where(o => ((BindingAttribute)o.Value).Path == propertyName);

            if (items.Count() == 0)
                return;

            List<NSIndexPath> insertedItems = new List<NSIndexPath>();
            List<NSIndexPath> deletedItems = new List<NSIndexPath>();
            List<NSIndexSet> insertedSections = new List<NSIndexSet>();
            List<NSIndexSet> deletedSections = new List<NSIndexSet>();
            List<ComponentDefinitionBase> viewChanged = new List<ComponentDefinitionBase>();

            // Ordering by runtime type name keeps definitions of the same kind together within the
            // batch.
            var orderedItems = items.OrderByDescending(o => o.Key.GetType().ToString());

            foreach (var item in orderedItems)
            {
                if (item.Key == null)
                    return;

                PropertyDefinition property = item.Key as PropertyDefinition;
                SectionDefinition section = item.Key as SectionDefinition;
                IndexPath indexPath = null;
                bool initialIsVisible = false;
                IView target = null;

                if (property != null)
                {
                    indexPath = property.GetVisibleIndexPath();
                    initialIsVisible = property.IsVisible;
                    target = property.View;
                }
                else if (section != null)
                {
                    indexPath = section.GetVisibleIndexPath();
                    initialIsVisible = section.IsVisible;
                    target = section.View;
                }

                // The index path is read before the visibility flag changes, so it reflects the
                // layout the table currently shows.
                bool isVisible = (bool)EvaluateValueBinding(item.Value, typeof(bool));
                var nsIndexPath = indexPath.FromIndexPath();

                if (isVisible)
                {
                    if (!initialIsVisible)
                    {
                        // Newly shown items are marked visible before the batch, so the data
                        // source already counts them when the table applies the inserts.
                        if (item.Key is PropertyDefinition)
                        {
                            ((PropertyDefinition)item.Key).IsVisible = true;
                            insertedItems.Add(nsIndexPath);
                        }
                        else
                        {
                            ((SectionDefinition)item.Key).IsVisible = true;
                            insertedSections.Add(NSIndexSet.FromIndex(nsIndexPath.Section));
                        }

                        if (target is FormViewCell)
                            ((FormViewCell)target).RaiseVisibilityChanged(true);
                    }
                }
                else
                {
                    // Hidden items are only collected here; their flags are cleared inside the
                    // update batch after the deletes are queued.
                    if (initialIsVisible)
                    {
                        if (property != null)
                            deletedItems.Add(nsIndexPath);
                        else
                            deletedSections.Add(NSIndexSet.FromIndex(nsIndexPath.Section));

                        viewChanged.Add(item.Key);
                    }
                }
            }

            // UITableView reads the data source counts when EndUpdates runs, so all flag changes
            // made before it are seen together with the queued inserts and deletes.
            TableView.BeginUpdates();

            TableView.InsertRows(insertedItems.ToArray(), UITableViewRowAnimation.Automatic);
            TableView.DeleteRows(deletedItems.ToArray(), UITableViewRowAnimation.Automatic);
            foreach (var index in insertedSections)
            {
                TableView.InsertSections(index, UITableViewRowAnimation.Automatic);
            }

            foreach (var index in deletedSections)
            {
                TableView.DeleteSections(index, UITableViewRowAnimation.Middle);
            }

            // Clearing IsVisible here, before EndUpdates, makes the data source counts match the
            // queued deletions.
            foreach (var item in viewChanged)
            {
                IView target = null;

                if (item is PropertyDefinition)
                {
                    target = ((PropertyDefinition)item).View;
                    ((PropertyDefinition)item).IsVisible = false;
                }
                else
                {
                    target = ((SectionDefinition)item).View;
                    ((SectionDefinition)item).IsVisible = false;
                }

                if (target is FormViewCell)
                    ((FormViewCell)target).RaiseVisibilityChanged(false);
            }

            TableView.EndUpdates();
        }

        /// <summary>
        /// Each enabled binding whose path equals the changed name is re-evaluated and the result
        /// pushed straight to the property's view.
        /// </summary>
        private void NotifyEnabledChanged(string propertyName, BindingSourceType sourceType)
        {
            if (EnabledBindingLookup.Count == 0)
                return;

            var items = EnabledBindingLookup
                .Where(o => ((BindingAttribute)o.Value).Path == propertyName);

            foreach (var item in items)
            {
                if (item.Key == null)
                    return;

                item.Key.View.EnabledChanged((bool)EvaluateValueBinding(item.Value, typeof(bool)));
            }
        }

        #region UINavigationBarDelegate Members

        /// <summary>
        /// Null and duplicate buttons are ignored; isLeftMost puts the button before everything
        /// else, as used for the split-view master button.
        /// </summary>
        private void AddLeftButton(UIBarButtonItem button, bool isLeftMost = false)
        {
            if (button == null)
                return;

            if (leftButtons == null)
                leftButtons = new List<UIBarButtonItem>();

            if (leftButtons.Contains(button))
                return;

            if (isLeftMost)
                leftButtons.Insert(0, button);
            else
                leftButtons.Add(button);
        }

        /// <summary>
        /// An emptied list is set back to null so LeftBarButtonItems returns null and the left side
        /// is cleared.
        /// </summary>
        private void RemoveLeftButton(UIBarButtonItem button)
        {
            if (leftButtons == null)
                return;

            if (!leftButtons.Contains(button))
                return;

            leftButtons.Remove(button);

            if (leftButtons == null || leftButtons.Count == 0)
                leftButtons = null;
        }

        /// <summary>
        /// Pushes the current left button list onto the navigation item without animation, clearing
        /// it when the list is null.
        /// </summary>
        private void SynchronizeLeftButtons()
        {
            if (LeftBarButtonItems == null)
            {
                NavigationItem.SetLeftBarButtonItem(null, false);
            }
            else
            {
                NavigationItem.SetLeftBarButtonItems(LeftBarButtonItems, false);
            }
        }

        #endregion

        #region UISplitViewControllerDelegate

        /// <summary>
        /// The master button goes leftmost, so with Cancel present the order becomes master button
        /// then Cancel.
        /// </summary>
        public virtual void WillHideMasterViewController(UIBarButtonItem barButtonItem, UIPopoverController popoverController)
        {
            AddLeftButton(barButtonItem, true);
            SynchronizeLeftButtons();
        }

        /// <summary>
        /// Removes the master button and refreshes the bar, clearing the left side if no buttons
        /// remain.
        /// </summary>
        public virtual void WillShowMasterViewController(UIBarButtonItem barButtonItem)
        {
            RemoveLeftButton(barButtonItem);
            SynchronizeLeftButtons();
        }

        #endregion

        #region IPopoverNotification

        /// <summary>
        /// Closing the popover commits or cancels pending edits just as leaving the view does.
        /// </summary>
        public virtual void PopoverDismissed()
        {
            SaveChangesOnViewDisappear();
        }

        #endregion

        #endregion
    }
}
