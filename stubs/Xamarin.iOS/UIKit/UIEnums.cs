// Stand-in for Apple's UIKit enumerations (view, control, text, orientation, animation, layout and bar options).
using System;

namespace UIKit
{
    [Flags]
    public enum UIControlEvent : ulong
    {
        TouchDown = 1 << 0, TouchDownRepeat = 1 << 1, TouchDragInside = 1 << 2, TouchDragOutside = 1 << 3, TouchDragEnter = 1 << 4,
        TouchDragExit = 1 << 5, TouchUpInside = 1 << 6, TouchUpOutside = 1 << 7, TouchCancel = 1 << 8, ValueChanged = 1 << 12,
        PrimaryActionTriggered = 1 << 13, EditingDidBegin = 1 << 16, EditingChanged = 1 << 17, EditingDidEnd = 1 << 18, EditingDidEndOnExit = 1 << 19,
        AllTouchEvents = 0x00000FFF, AllEditingEvents = 0x000F0000, AllEvents = 0xFFFFFFFF
    }

    [Flags]
    public enum UIControlState : ulong { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4, Focused = 8 }

    public enum UIControlContentHorizontalAlignment { Center, Left, Right, Fill }
    public enum UIControlContentVerticalAlignment { Center, Top, Bottom, Fill }
    public enum UIButtonType { Custom, RoundedRect, DetailDisclosure, InfoLight, InfoDark, ContactAdd, System = RoundedRect }
    public enum UIBarButtonSystemItem { Done, Cancel, Edit, Save, Add, FlexibleSpace, FixedSpace, Compose, Reply, Action, Organize, Bookmarks, Search, Refresh, Stop, Camera, Trash, Play, Pause, Rewind, FastForward, Undo, Redo }
    public enum UIBarButtonItemStyle { Plain, Bordered, Done }
    public enum UIBarStyle { Default, Black, BlackTranslucent = 2 }
    public enum UIBarMetrics { Default, Compact, DefaultPrompt = 101, CompactPrompt }
    public enum UIToolbarPosition { Any, Bottom, Top }
    public enum UISegmentedControlStyle { Plain, Bordered, Bar, Bezeled }
    public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray }
    public enum UIProgressViewStyle { Default, Bar }
    public enum UIDatePickerMode { Time, Date, DateAndTime, CountDownTimer }

    public enum UITextAlignment { Left, Center, Right, Justified, Natural }
    public enum UILineBreakMode { WordWrap, CharacterWrap, Clip, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum UIKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, Url, NumberPad, PhonePad, NamePhonePad, EmailAddress, DecimalPad, Twitter, WebSearch }
    public enum UIReturnKeyType { Default, Go, Google, Join, Next, Route, Search, Send, Yahoo, Done, EmergencyCall, Continue }
    public enum UIKeyboardAppearance { Default, Dark, Light }
    public enum UITextAutocorrectionType { Default, No, Yes }
    public enum UITextAutocapitalizationType { None, Words, Sentences, AllCharacters }
    public enum UITextSpellCheckingType { Default, No, Yes }
    public enum UITextBorderStyle { None, Line, Bezel, RoundedRect }
    public enum UITextFieldViewMode { Never, WhileEditing, UnlessEditing, Always }

    public enum UIInterfaceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeRight, LandscapeLeft }

    [Flags]
    public enum UIInterfaceOrientationMask : ulong { Portrait = 2, LandscapeLeft = 16, LandscapeRight = 8, PortraitUpsideDown = 4, Landscape = 24, All = 30, AllButUpsideDown = 26 }

    public enum UIDeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum UIUserInterfaceIdiom { Unspecified = -1, Phone, Pad }
    public enum UIStatusBarStyle { Default, LightContent, BlackOpaque = 2 }
    public enum UIStatusBarAnimation { None, Fade, Slide }
    public enum UIBackgroundFetchResult { NewData, NoData, Failed }

    [Flags]
    public enum UIRemoteNotificationType : ulong { None = 0, Badge = 1, Sound = 2, Alert = 4, NewsstandContentAvailability = 8 }

    [Flags]
    public enum UIUserNotificationType : ulong { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    [Flags]
    public enum UIViewAutoresizing : ulong
    {
        None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16, FlexibleBottomMargin = 32,
        FlexibleMargins = 45, FlexibleDimensions = 18, All = 63
    }

    public enum UIViewContentMode { ScaleToFill, ScaleAspectFit, ScaleAspectFill, Redraw, Center, Top, Bottom, Left, Right, TopLeft, TopRight, BottomLeft, BottomRight }
    public enum UIViewAnimationCurve { EaseInOut, EaseIn, EaseOut, Linear }

    /// <summary>
    /// UIKit also has the OverrideInheritedDuration, OverrideInheritedCurve, AllowAnimatedContent,
    /// ShowHideTransitionViews and OverrideInheritedOptions bits, which this stub leaves out.
    /// </summary>
    [Flags]
    public enum UIViewAnimationOptions : ulong
    {
        LayoutSubviews = 1 << 0, AllowUserInteraction = 1 << 1, BeginFromCurrentState = 1 << 2, Repeat = 1 << 3, Autoreverse = 1 << 4,
        CurveEaseInOut = 0, CurveEaseIn = 1 << 16, CurveEaseOut = 2 << 16, CurveLinear = 3 << 16,
        TransitionNone = 0, TransitionFlipFromLeft = 1 << 20, TransitionFlipFromRight = 2 << 20, TransitionCurlUp = 3 << 20,
        TransitionCurlDown = 4 << 20, TransitionCrossDissolve = 5 << 20, TransitionFlipFromTop = 6 << 20, TransitionFlipFromBottom = 7 << 20
    }

    [Flags]
    public enum UIRectEdge : ulong { None = 0, Top = 1, Left = 2, Bottom = 4, Right = 8, All = 15 }

    /// <summary>
    /// AllCorners is 15 here, which is just the four corner bits, while UIKit defines it as all
    /// bits set (~0). So it compares equal to TopLeft | TopRight | BottomLeft | BottomRight only in
    /// this stub.
    /// </summary>
    [Flags]
    public enum UIRectCorner : ulong { TopLeft = 1, TopRight = 2, BottomLeft = 4, BottomRight = 8, AllCorners = 15 }

    public enum UIScrollViewKeyboardDismissMode { None, OnDrag, Interactive }
    public enum UIBlurEffectStyle { ExtraLight, Light, Dark }
    public enum UIGestureRecognizerState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized = Ended }

    [Flags]
    public enum UISwipeGestureRecognizerDirection : ulong { Right = 1, Left = 2, Up = 4, Down = 8 }

    public enum UITouchPhase { Began, Moved, Stationary, Ended, Cancelled }
    public enum UIImageResizingMode { Tile, Stretch }
    public enum UIImageRenderingMode { Automatic, AlwaysOriginal, AlwaysTemplate }
    public enum UIWebViewNavigationType { LinkClicked, FormSubmitted, BackForward, Reload, FormResubmitted, Other }

    public enum NSLayoutAttribute { NoAttribute, Left, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterX, CenterY, Baseline }
    public enum NSLayoutRelation { LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1 }

    /// <summary>
    /// Only None is defined, unlike UIKit, which also has the alignment and direction options, such
    /// as AlignAllLeft and DirectionLeadingToTrailing, for visual format layout.
    /// </summary>
    [Flags]
    public enum NSLayoutFormatOptions : ulong { None = 0 }

    [Flags]
    public enum NSStringDrawingOptions : ulong { UsesLineFragmentOrigin = 1, UsesFontLeading = 2, UsesDeviceMetrics = 8, TruncatesLastVisibleLine = 32 }
}
