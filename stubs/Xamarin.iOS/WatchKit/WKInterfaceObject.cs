// Stand-in for Apple's WatchKit interface elements (WKInterfaceObject, label, button, image, switch, slider, table)
// and the watch device: each element keeps what it was last set to.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WatchKit
{
    public class WKInterfaceObject : NSObject
    {
        public WKInterfaceObject() { }
        public WKInterfaceObject(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Unlike WatchKit, whose interface objects can only be set, this stub lets callers read
        /// back the last value each setter stored.
        /// </summary>
        public nfloat Alpha { get; private set; } = 1;
        public bool Hidden { get; private set; }

        public void SetAlpha(nfloat alpha) { Alpha = alpha; }
        public void SetHidden(bool hidden) { Hidden = hidden; }
    }

    public class WKInterfaceLabel : WKInterfaceObject
    {
        public string Text { get; private set; }
        public NSAttributedString AttributedText { get; private set; }
        public UIColor TextColor { get; private set; }

        public void SetText(string text) { Text = text; AttributedText = null; }
        public void SetText(NSAttributedString attributedText) { AttributedText = attributedText; Text = attributedText == null ? null : attributedText.Value; }
        public void SetTextColor(UIColor color) { TextColor = color; }
    }

    public class WKInterfaceButton : WKInterfaceObject
    {
        public string Title { get; private set; }
        public bool Enabled { get; private set; } = true;
        public UIColor BackgroundColor { get; private set; }
        public UIImage BackgroundImage { get; private set; }

        public void SetTitle(string title) { Title = title; }
        public void SetEnabled(bool enabled) { Enabled = enabled; }
        public void SetBackgroundColor(UIColor color) { BackgroundColor = color; }
        public void SetBackgroundImage(UIImage image) { BackgroundImage = image; }
    }

    public class WKInterfaceImage : WKInterfaceObject
    {
        public UIImage Image { get; private set; }

        public void SetImage(UIImage image) { Image = image; }
    }

    public class WKInterfaceSwitch : WKInterfaceObject
    {
        public bool On { get; private set; }
        public bool Enabled { get; private set; } = true;

        public void SetOn(bool on) { On = on; }
        public void SetEnabled(bool enabled) { Enabled = enabled; }
    }

    public class WKInterfaceSlider : WKInterfaceObject
    {
        public float Value { get; private set; }
        public bool Enabled { get; private set; } = true;

        public void SetValue(float value) { Value = value; }
        public void SetEnabled(bool enabled) { Enabled = enabled; }
    }

    public class WKInterfaceTable : WKInterfaceObject
    {
        private readonly List<NSObject> rows = new List<NSObject>();

        public nint NumberOfRows { get { return rows.Count; } }

        /// <summary>
        /// Makes the rows anew, each a row controller of the class registered or named rowType; none if there is no such class.
        /// </summary>
        public void SetNumberOfRows(nint numberOfRows, string rowType)
        {
            var type = WKInterfaceController.FindType(typeof(NSObject), rowType);
            rows.Clear();
            for (var i = 0; type != null && i < numberOfRows; i++)
                rows.Add(WKInterfaceController.Connect((NSObject)Activator.CreateInstance(type, true)));
        }

        public NSObject GetRowController(nint index) { return index >= 0 && index < rows.Count ? rows[(int)index] : null; }
    }

    public class WKInterfaceDevice : NSObject
    {
        public static WKInterfaceDevice CurrentDevice { get; } = new WKInterfaceDevice();

        /// <summary>
        /// The watch's screen (a 42 mm watch unless a caller sets another) and its system version.
        /// </summary>
        public CGRect ScreenBounds { get; set; } = new CGRect(0, 0, 156, 195);
        /// <summary>
        /// Here the system version is fixed at 2.0 and both values can be set by callers, whereas
        /// WatchKit reports the running watch's own screen and version as read-only values.
        /// </summary>
        public string SystemVersion { get; set; } = "2.0";
    }
}
