// Stand-in for Apple's UIKit picker (UIPickerView, UIPickerViewModel): reloading asks the model for its components,
// rows and the views (or titles) of the rows around the selection; a user's pick is Select plus the model's Selected.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIPickerView")]
    public class UIPickerView : UIView
    {
        private const int VisibleRows = 5;
        private readonly List<nint> rows = new List<nint>();
        private readonly List<nint> selected = new List<nint>();
        private readonly Dictionary<Tuple<nint, nint>, UIView> views = new Dictionary<Tuple<nint, nint>, UIView>();
        private UIPickerViewModel model;

        public UIPickerView() { }
        public UIPickerView(CGRect frame) : base(frame) { }
        public UIPickerView(IntPtr handle) : base(handle) { }

        public virtual UIPickerViewModel Model { get { return model; } set { model = value; ReloadAllComponents(); } }
        public virtual bool ShowSelectionIndicator { get; set; }
        public virtual nint NumberOfComponents { get { return rows.Count; } }

        public virtual nint RowsInComponent(nint component) { return component < rows.Count ? rows[(int)component] : 0; }
        public virtual nint SelectedRowInComponent(nint component) { return component < selected.Count ? selected[(int)component] : -1; }

        public virtual UIView ViewFor(nint row, nint component) { UIView view; return views.TryGetValue(Tuple.Create(row, component), out view) ? view : null; }

        public virtual void ReloadAllComponents()
        {
            rows.Clear();
            var count = model != null ? (int)model.GetComponentCount(this) : 0;
            while (selected.Count > count) selected.RemoveAt(selected.Count - 1);
            for (var c = 0; c < count; c++)
            {
                rows.Add(0);
                if (selected.Count <= c) selected.Add(0);
                ReloadComponent(c);
            }
        }

        public virtual void ReloadComponent(nint component)
        {
            if (model == null || component >= rows.Count) return;
            var c = (int)component;
            rows[c] = model.GetRowsInComponent(this, component);
            selected[c] = rows[c] == 0 ? -1 : Math.Max(0, Math.Min((int)selected[c], (int)rows[c] - 1));
            foreach (var key in new List<Tuple<nint, nint>>(views.Keys))
                if (key.Item2 == component) views.Remove(key);
            // Only the five rows centred on the selection get views here, whatever the picker's
            // size, and ViewFor gives null for the rest; UIKit asks the model for the rows its
            // height shows.
            var first = Math.Max(0, (int)selected[c] - VisibleRows / 2);
            for (var row = first; row < Math.Min((int)rows[c], first + VisibleRows); row++)
            {
                // The view to reuse is always null in this stub; UIKit may pass a row view it is
                // recycling.
                var view = model.GetView(this, row, component, null);
                if (view == null)
                {
                    var title = model.GetTitle(this, row, component);
                    if (title != null) view = new UILabel { Text = title, TextAlignment = UITextAlignment.Center };
                }
                if (view != null) views[Tuple.Create((nint)row, component)] = view;
            }
        }

        public virtual void Select(nint row, nint component, bool animated)
        {
            if (component >= rows.Count || row < 0 || row >= rows[(int)component]) return;
            selected[(int)component] = row;
            ReloadComponent(component);
        }
    }

    [Register("UIPickerViewModel")]
    public class UIPickerViewModel : NSObject
    {
        public UIPickerViewModel() { }
        public UIPickerViewModel(IntPtr handle) : base(handle) { }

        public virtual nint GetComponentCount(UIPickerView pickerView) { return 0; }
        public virtual nint GetRowsInComponent(UIPickerView pickerView, nint component) { return 0; }
        public virtual string GetTitle(UIPickerView pickerView, nint row, nint component) { return null; }
        public virtual UIView GetView(UIPickerView pickerView, nint row, nint component, UIView view) { return null; }
        public virtual nfloat GetRowHeight(UIPickerView pickerView, nint component) { return 44; }
        public virtual void Selected(UIPickerView pickerView, nint row, nint component) { }
    }
}
