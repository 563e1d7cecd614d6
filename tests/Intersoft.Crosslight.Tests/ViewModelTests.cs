/*
 * Exercises the view-model base classes through small subclasses: a validating Person, a list, a
 * detail, an editor, a drawer and a multi-page model. The editor and list tests show that items an
 * editor inserts or removes reach a separately created list with no wiring between the two, and
 * that a disposed list stops taking them. Tests that use the recording navigation service register
 * it and clear its static lists first, because those lists are shared by every test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.Tests
{
    /// <summary>
    /// Has an error exactly when Name is null or empty. GetErrors returns the same single message
    /// for any property name, so only HasErrors tells whether that message applies; Validate raises
    /// ErrorsChanged for "Name".
    /// </summary>
    public class Person : Customer, IDataValidation, INotifyDataErrorInfo
    {
        public bool HasErrors { get { return string.IsNullOrEmpty(Name); } }
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public void Validate() { ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("Name")); }
        public IEnumerable GetErrors(string propertyName) { return new[] { new ValidationResult("Name is required.") }; }
    }

    /// <summary>
    /// Starts with an empty observable SourceItems; HasSourceItems lets a test see that Dispose has
    /// released the collection.
    /// </summary>
    public class PeopleViewModel : EditableListViewModelBase<Person>
    {
        public PeopleViewModel() { SourceItems = new ObservableCollection<Person>(); }
        public bool HasSourceItems { get { return SourceItems != null; } }
    }

    /// <summary>
    /// Edits counts how often the edit command reached ExecuteEdit, and delete is allowed only once
    /// an Item is set.
    /// </summary>
    public class PersonDetailViewModel : EditableDetailViewModelBase<Person>
    {
        public int Edits;
        protected override void ExecuteEdit(object parameter) { Edits++; }
        protected override bool CanExecuteDelete(object sender) { return Item != null; }
    }

    /// <summary>
    /// Exposes the protected insert and remove notifications so a test can publish them.
    /// </summary>
    public class PersonEditorViewModel : EditorViewModelBase<Person>
    {
        public void Insert(Person person) { OnDataInserted(person); }
        public void Remove(Person person) { OnDataRemoved(person); }
    }

    public class MenuDrawerViewModel : DrawerViewModelBase { }

    public class PagesViewModel : MultiPageViewModelBase { }

    public class ViewModelTests
    {
        /// <summary>
        /// After Dispose the list has no SourceItems, and the final insert passes only by not
        /// throwing.
        /// </summary>
        [Fact]
        public void EditorPublishesInsertsAndRemovesToLiveLists()
        {
            var list = new PeopleViewModel();
            var editor = new PersonEditorViewModel();
            var person = new Person { Name = "Ann" };

            editor.Insert(person);
            Assert.Contains(person, list.SourceItems);
            Assert.Contains(person, list.Items);

            editor.Remove(person);
            Assert.DoesNotContain(person, list.Items);

            list.Dispose();
            Assert.False(list.HasSourceItems);
            editor.Insert(person);
        }

        [Fact]
        public void EditableListCommandsToggleEditingAndSelect()
        {
            var list = new PeopleViewModel();
            var ann = new Person { Name = "Ann" };
            list.SourceItems.Add(ann);

            list.ToggleEditModeCommand.Execute(null);
            // The toggle command switches IsEditing on, read here through the editable-list
            // interface.
            Assert.True(((IEditableListViewModel<Person>)list).IsEditing);

            ((IListViewModel)list).SelectedItem = ann;
            // The selection is set through IListViewModel and read back through the class, and
            // IPropertyAccessor reports Person as the type of SelectedItem.
            Assert.Same(ann, list.SelectedItem);
            Assert.Equal(typeof(Person), ((IPropertyAccessor)list).GetType("SelectedItem"));
            list.Dispose();
        }

        [Fact]
        public void NextValidItemOfAFlatListIsItsNeighbour()
        {
            var list = new PeopleViewModel();
            var people = new[] { new Person { Name = "Ann" }, new Person { Name = "Bea" }, new Person { Name = "Cy" } };
            foreach (var person in people)
                list.SourceItems.Add(person);

            // With three items, the next valid item of the first is the second; the last has
            // nothing after it, so its neighbour before it, again the second, is returned.
            Assert.Same(people[1], list.GetNextValidItem(people[0]));
            Assert.Same(people[1], list.GetNextValidItem(people[2]));
            list.Dispose();
        }

        [Fact]
        public void EditableDetailCommandsReachTheirOverrides()
        {
            var detail = new PersonDetailViewModel();

            detail.EditCommand.Execute(null);
            Assert.Equal(1, detail.Edits);
            // Before Item is set, delete is disabled; setting it makes CanExecuteDelete true,
            // while add is enabled with no override at all.
            Assert.False(detail.DeleteCommand.CanExecute(null));
            detail.Item = new Person { Name = "Ann" };
            Assert.True(detail.DeleteCommand.CanExecute(null));
            Assert.True(detail.AddCommand.CanExecute(null));
        }

        [Fact]
        public void EditorTracksChangesValidatesAndCloses()
        {
            ServiceProvider.AddService<INavigationService, RecordingNavigationService>();
            RecordingNavigationService.Closed.Clear();
            var editor = new PersonEditorViewModel { Item = new Person { Name = "Ann" } };

            // Changes made while IsInitializing is true, such as Age = 2, leave IsDirty false; the
            // empty Name set afterwards marks the editor dirty.
            editor.IsInitializing = true;
            editor.Item.Age = 2;
            Assert.False(editor.IsDirty);
            editor.IsInitializing = false;

            editor.Item.Name = "";
            Assert.True(editor.IsDirty);
            editor.Validate();
            // The message matches the one Person.GetErrors returns.
            Assert.Equal("Name is required.", editor.ErrorMessage);

            // Saving while Name is empty closes nothing; once Name is valid, save closes with Done
            // and cancel with Cancel, and IsDirty is cleared.
            editor.SaveCommand.Execute(null);
            Assert.Empty(RecordingNavigationService.Closed);

            editor.Item.Name = "Bea";
            editor.SaveCommand.Execute(null);
            editor.CancelCommand.Execute(null);
            Assert.False(editor.IsDirty);
            Assert.Equal(new[] { NavigationResultAction.Done, NavigationResultAction.Cancel }, RecordingNavigationService.Closed.Select(o => o.Action));
        }

        [Fact]
        public void DrawerOpensAndClosesItsSides()
        {
            var drawer = new MenuDrawerViewModel();
            var changes = new List<string>();
            // PropertyChanged names are recorded in order, so the final assertion checks that
            // OpenedDrawer is raised before IsOpen on both open and close.
            drawer.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            drawer.Open(DrawerSide.Right);
            Assert.True(drawer.IsOpen);
            Assert.Equal(DrawerSide.Right, drawer.OpenedDrawer);

            drawer.Close();
            Assert.False(drawer.IsOpen);
            Assert.Equal(new[] { "OpenedDrawer", "IsOpen", "OpenedDrawer", "IsOpen" }, changes);
        }

        [Fact]
        public void MultiPageSelectsItsFirstPage()
        {
            var pages = new PagesViewModel();
            // With no Items the index is -1; assigning two items selects index 0.
            Assert.Equal(-1, pages.SelectedIndex);

            pages.Items = new[] { new NavigationItem { Title = "A" }, new NavigationItem { Title = "B" } };
            Assert.Equal(0, pages.SelectedIndex);
        }

        [Fact]
        public void NavigationReachesTheApplicationService()
        {
            RecordingLogService log;
            var app = ApplicationTests.StartApplication(out log);
            // The navigation service is registered after the application has started.
            ServiceProvider.AddService<INavigationService, RecordingNavigationService>();
            RecordingNavigationService.Navigated.Clear();
            var root = new MenuDrawerViewModel();
            app.SetRootViewModel(root);

            app.Navigate(new NavigationTarget(typeof(PagesViewModel), "Pages"));
            Assert.Equal("Pages", RecordingNavigationService.Navigated.Single().NavigationIdentifier);

            var parameter = new NavigationParameter();
            // Adding the same flag key twice keeps the later value, 2; a new parameter defaults to
            // animated push navigation.
            parameter.AddPlatformFlag("k", 1);
            parameter.AddPlatformFlag("k", 2);
            Assert.Equal(2, parameter.GetFlag("k"));
            Assert.True(parameter.Animated);
            Assert.Equal(NavigationMode.Push, parameter.NavigationMode);
        }
    }
}
