// Stand-in for Apple's CoreAnimation layers (CALayer, CAShapeLayer): they keep their look, sublayers and animations and render nothing.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    public class CALayer : NSObject
    {
        private readonly List<CALayer> sublayers = new List<CALayer>();
        private readonly Dictionary<string, CAAnimation> animations = new Dictionary<string, CAAnimation>();

        public virtual CGRect Frame { get; set; }
        /// <summary>
        /// Bounds is only Frame's size at origin zero, and setting it resizes Frame in place;
        /// CoreAnimation gives bounds its own origin and keeps the layer placed by its position.
        /// </summary>
        public virtual CGRect Bounds { get { return new CGRect(CGPoint.Empty, Frame.Size); } set { Frame = new CGRect(Frame.Location, value.Size); } }
        public virtual CGPoint AnchorPoint { get; set; } = new CGPoint(0.5, 0.5);
        public virtual CGColor BackgroundColor { get; set; }
        public virtual nfloat CornerRadius { get; set; }
        public virtual bool MasksToBounds { get; set; }
        public virtual nfloat BorderWidth { get; set; }
        public virtual CGColor BorderColor { get; set; }
        public virtual float Opacity { get; set; } = 1;
        public virtual CGColor ShadowColor { get; set; }
        public virtual CGSize ShadowOffset { get; set; } = new CGSize(0, -3);
        public virtual float ShadowOpacity { get; set; }
        public virtual nfloat ShadowRadius { get; set; } = 3;
        public virtual bool ShouldRasterize { get; set; }
        public virtual CALayer Mask { get; set; }
        public virtual CALayer SuperLayer { get; private set; }
        public virtual CALayer[] Sublayers { get { return sublayers.Count == 0 ? null : sublayers.ToArray(); } }
        public virtual string[] AnimationKeys { get { return animations.Count == 0 ? null : new List<string>(animations.Keys).ToArray(); } }

        public virtual void AddSublayer(CALayer layer) { InsertSublayer(layer, sublayers.Count); }

        public virtual void InsertSublayer(CALayer layer, int index)
        {
            layer.RemoveFromSuperLayer();
            sublayers.Insert(System.Math.Min(index, sublayers.Count), layer);
            layer.SuperLayer = this;
        }

        public virtual void RemoveFromSuperLayer()
        {
            if (SuperLayer == null) return;
            SuperLayer.sublayers.Remove(this);
            SuperLayer = null;
        }

        public virtual void AddAnimation(CAAnimation animation, string key) { animations[key ?? animation.GetHashCode().ToString()] = animation; }
        public virtual void RemoveAnimation(string key) { animations.Remove(key); }
    }

    public class CAShapeLayer : CALayer
    {
        public virtual CGPath Path { get; set; }
    }
}
