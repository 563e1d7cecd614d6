// Stand-in for Apple's UIKit layout constraints (NSLayoutConstraint): they keep their terms; nothing solves them.
using System;
using Foundation;

namespace UIKit
{
    [Register("NSLayoutConstraint")]
    public class NSLayoutConstraint : NSObject
    {
        public NSLayoutConstraint() { }

        public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
        {
            return new NSLayoutConstraint { FirstItem = view1, FirstAttribute = attribute1, Relation = relation, SecondItem = view2, SecondAttribute = attribute2, Multiplier = multiplier, Constant = constant };
        }

        public virtual NSObject FirstItem { get; private set; }
        public virtual NSLayoutAttribute FirstAttribute { get; private set; }
        public virtual NSLayoutRelation Relation { get; private set; }
        public virtual NSObject SecondItem { get; private set; }
        public virtual NSLayoutAttribute SecondAttribute { get; private set; }
        public virtual nfloat Multiplier { get; private set; }
        public virtual nfloat Constant { get; set; }
        /// <summary>
        /// Active only stores the flag in this stub; unlike UIKit, setting it installs or removes
        /// nothing.
        /// </summary>
        public virtual bool Active { get; set; }
    }
}
