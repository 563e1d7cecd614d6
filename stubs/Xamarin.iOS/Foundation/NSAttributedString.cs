// Stand-in for Apple's Foundation attributed strings (NSAttributedString, NSMutableAttributedString) and NSRange.
using System;
using System.Collections.Generic;

namespace Foundation
{
    public struct NSRange
    {
        public nint Location;
        public nint Length;

        public NSRange(nint location, nint length) { Location = location; Length = length; }
    }

    public class NSAttributedString : NSObject
    {
        protected internal readonly List<Tuple<NSString, NSObject, NSRange>> attributes = new List<Tuple<NSString, NSObject, NSRange>>();

        public NSAttributedString(string str) { Value = str ?? string.Empty; }

        public string Value { get; private set; }
        public nint Length { get { return Value.Length; } }

        /// <summary>
        /// The last-added attribute covering location wins and its stored range is returned
        /// unmerged; unlike Foundation, location is not bounds-checked, and with no match the range
        /// is empty.
        /// </summary>
        public NSObject GetAttribute(NSString attribute, nint location, out NSRange effectiveRange)
        {
            effectiveRange = new NSRange(location, 0);
            NSObject found = null;
            foreach (var a in attributes)
                if (a.Item1 == attribute && location >= a.Item3.Location && location < a.Item3.Location + a.Item3.Length)
                {
                    found = a.Item2;
                    effectiveRange = a.Item3;
                }
            return found;
        }

        public override string ToString() { return Value; }
    }

    public class NSMutableAttributedString : NSAttributedString
    {
        public NSMutableAttributedString(string str) : base(str) { }
        public NSMutableAttributedString(NSAttributedString attrStr) : base(attrStr.Value) { attributes.AddRange(attrStr.attributes); }

        public void AddAttribute(NSString attributeName, NSObject value, NSRange range) { attributes.Add(Tuple.Create(attributeName, value, range)); }
    }

    public enum NSUnderlineStyle
    {
        None = 0,
        Single = 1,
    }
}
