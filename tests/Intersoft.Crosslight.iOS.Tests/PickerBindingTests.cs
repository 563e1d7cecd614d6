/*
 * Checks bindings between choice controls and a view model. A controller builds a date picker, a
 * progress bar, a web view, a segmented control and a picker, and ChoiceBindingProvider, imported
 * by attribute, ties each control to a view-model property. Tests push values from the view model
 * and read the controls. They also change a control, raise ValueChanged or the picker's selection
 * callback, and read the view model back. The ten statuses with Ids 1 to 10 and names S1 to S10
 * are the shared fixture, so a row or segment index is always one less than its Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    /// <summary>
    /// Item shape for the choosers: Id is the selected value and Name is the displayed text.
    /// </summary>
    public class Status
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    // A screen of choosers: date, progress, page, segments and a picker over a list of statuses.
    public class PickerChoiceViewModel : ViewModelBase
    {
        private DateTime dueDate;
        private float progress;
        private string page;
        /// <summary>
        /// Held as object; the tests write and compare boxed Ids and Status items through these
        /// fields.
        /// </summary>
        private object segmentValue, statusId, status;

        public PickerChoiceViewModel()
        {
            // Ten statuses, each with Id i and Name "S"+i, so index n holds Id n+1; for example
            // index 3 holds Id 4.
            Statuses = Enumerable.Range(1, 10).Select(i => new Status { Id = i, Name = "S" + i }).ToList();
        }

        public List<Status> Statuses { get; private set; }
        /// <summary>
        /// Each setter raises PropertyChanged with its own name, which is how a view-model change
        /// reaches the bound control.
        /// </summary>
        public DateTime DueDate { get { return dueDate; } set { dueDate = value; OnPropertyChanged("DueDate"); } }
        public float Progress { get { return progress; } set { progress = value; OnPropertyChanged("Progress"); } }
        public string Page { get { return page; } set { page = value; OnPropertyChanged("Page"); } }
        public object SegmentValue { get { return segmentValue; } set { segmentValue = value; OnPropertyChanged("SegmentValue"); } }
        public object StatusId { get { return statusId; } set { statusId = value; OnPropertyChanged("StatusId"); } }
        public object Status { get { return status; } set { status = value; OnPropertyChanged("Status"); } }
    }

    [ImportBinding(typeof(ChoiceBindingProvider))]
    public class PickerChoiceViewController : UIViewController<PickerChoiceViewModel>
    {
        public UIDatePicker DuePicker { get; private set; }
        public UIProgressView ProgressBar { get; private set; }
        public UIWebView PageView { get; private set; }
        public UISegmentedControl Segments { get; private set; }
        public UIPickerView StatusPicker { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();
            View.AddSubviews(DuePicker = new UIDatePicker(), ProgressBar = new UIProgressView(), PageView = new UIWebView(),
                Segments = new UISegmentedControl(), StatusPicker = new UIPickerView());
            // The picker's source is built by hand: its items come from Statuses on the view
            // model, rows show Name, and values are read from Id.
            StatusPicker.Model = new UICustomPickerViewSource(StatusPicker,
                new ItemBindingDescription { ItemsMemberPath = "Statuses", DisplayMemberPath = "Name", ValueMemberPath = "Id" }, ViewModel);
        }
    }

    public class ChoiceBindingProvider : BindingProvider
    {
        public ChoiceBindingProvider()
        {
            // Of these first three bindings, only the date binding is TwoWay; progress and page
            // flow from the view model to the control only.
            AddBinding("DuePicker", BindableProperties.ValueProperty, "DueDate", BindingMode.TwoWay);
            AddBinding("ProgressBar", BindableProperties.ValueProperty, "Progress");
            AddBinding("PageView", BindableProperties.ValueProperty, "Page");
            // Segments are filled from the same Statuses list, with Name as the segment titles and
            // Id as the selected value written to SegmentValue.
            AddBinding("Segments", BindableProperties.DisplayMemberPathProperty, "Name", true);
            AddBinding("Segments", BindableProperties.ValueMemberPathProperty, "Id", true);
            AddBinding("Segments", BindableProperties.IsComponentInitializedProperty, true, true);
            AddBinding("Segments", BindableProperties.ItemsSourceProperty, "Statuses");
            AddBinding("Segments", BindableProperties.SelectedValueProperty, "SegmentValue", BindingMode.TwoWay);
            // The picker binds both the selected value (StatusId, matched by Id) and the selected
            // item (Status), so one pick updates both properties.
            AddBinding("StatusPicker", BindableProperties.ValueMemberPathProperty, "Id", true);
            AddBinding("StatusPicker", BindableProperties.SelectedValueProperty, "StatusId", BindingMode.TwoWay);
            AddBinding("StatusPicker", BindableProperties.SelectedItemProperty, "Status", BindingMode.TwoWay);
        }
    }

    public class PickerBindingTests
    {
        [Fact]
        public void DatePickerKeepsTheDateOverARoundTripOutsideUtc()
        {
            // TZ is saved here and restored in finally; ClearCachedData runs on both sides so
            // TimeZoneInfo picks up each change.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Under the POSIX sign convention, Etc/GMT-3 is three hours ahead of UTC.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT-3");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var screen = ControlBindingTests.Show(new PickerChoiceViewController());
                screen.ViewModel.DueDate = new DateTime(2024, 5, 1, 9, 30, 0, DateTimeKind.Local);
                // 09:30 local is 06:30 UTC, which is what the test expects NSDateToDateTime to
                // return from the picker's date.
                Assert.Equal(new DateTime(2024, 5, 1, 6, 30, 0), UIDatePickerBindingAdapter.NSDateToDateTime(screen.DuePicker.Date));

                // The picker is set to 07:00 and ValueChanged is raised as a user edit would raise
                // it; the view model is expected to read 10:00, three hours ahead.
                screen.DuePicker.Date = new DateTime(2024, 5, 2, 7, 0, 0).ToNSDate();
                screen.DuePicker.SendActionForControlEvents(UIControlEvent.ValueChanged);
                Assert.Equal(new DateTime(2024, 5, 2, 10, 0, 0), screen.ViewModel.DueDate);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ProgressAndWebViewShowTheirValue()
        {
            // Writes a small local page so the web view can load it from a file URI and expose its
            // title.
            var page = Path.Combine(Path.GetTempPath(), "crosslight-page.html");
            File.WriteAllText(page, "<html><title>Terms</title></html>");
            var screen = ControlBindingTests.Show(new PickerChoiceViewController());

            screen.ViewModel.Progress = 0.5f;
            screen.ViewModel.Page = new Uri(page).AbsoluteUri;
            // Drains main-thread work before the progress, the request and the page title are
            // read.
            Foundation.MainThread.Drain();

            Assert.Equal(0.5f, screen.ProgressBar.Progress);
            Assert.Equal(new Uri(page).AbsoluteUri, screen.PageView.Request.Url.AbsoluteString);
            Assert.Equal("Terms", screen.PageView.EvaluateJavascript("document.title"));
        }

        [Fact]
        public void SegmentedControlShowsItsItemsAndCarriesTheSelectionBothWays()
        {
            var screen = ControlBindingTests.Show(new PickerChoiceViewController());
            Assert.Equal(10, (int)screen.Segments.NumberOfSegments);
            Assert.Equal("S3", screen.Segments.TitleAt(2));

            screen.ViewModel.SegmentValue = 4;
            // Value 4 is the Id of Statuses[3], so segment 3 is selected.
            Assert.Equal(3, (int)screen.Segments.SelectedSegment);

            screen.Segments.SelectedSegment = 1;
            screen.Segments.SendActionForControlEvents(UIControlEvent.ValueChanged);
            // Segment 1 holds Statuses[1], whose Id 2 is written back through the TwoWay binding.
            Assert.Equal(2, screen.ViewModel.SegmentValue);
        }

        [Fact]
        public void PickerSelectsTheBoundValueAndAPickSetsValueAndItem()
        {
            var screen = ControlBindingTests.Show(new PickerChoiceViewController());
            var picker = screen.StatusPicker;
            Assert.Equal(10, (int)picker.RowsInComponent(0));

            screen.ViewModel.StatusId = 10;
            // Id 10 is the last status, at row 9, and that row's view carries its name in the
            // label tagged 2.
            Assert.Equal(9, (int)picker.SelectedRowInComponent(0));
            Assert.Equal("S10", ((UILabel)picker.ViewFor(9, 0).ViewWithTag(2)).Text);

            screen.ViewModel.Status = screen.ViewModel.Statuses[1];
            // Setting the item instead of the value also moves the selection; Statuses[1] is row
            // 1.
            Assert.Equal(1, (int)picker.SelectedRowInComponent(0));

            picker.Select(4, 0, true);
            // Select only moves the wheel, so the source's Selected is called as a user pick would
            // call it; row 4 sets StatusId to 5 and Status to that same list item.
            picker.Model.Selected(picker, 4, 0);
            Assert.Equal(5, screen.ViewModel.StatusId);
            Assert.Same(screen.ViewModel.Statuses[4], screen.ViewModel.Status);
        }
    }
}
