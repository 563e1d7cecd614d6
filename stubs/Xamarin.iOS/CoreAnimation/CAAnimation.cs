// Stand-in for Apple's CoreAnimation animations and transactions (CAAnimation, CATransition, CAMediaTimingFunction, CATransaction).
using System;
using Foundation;

namespace CoreAnimation
{
    public class CAMediaTimingFunction : NSObject
    {
        public static readonly NSString EaseIn = new NSString("easeIn");

        private CAMediaTimingFunction(string name) { Name = name; }

        public string Name { get; private set; }

        public static CAMediaTimingFunction FromName(NSString name) { return new CAMediaTimingFunction(name); }
    }

    public class CAAnimation : NSObject
    {
        public const string TransitionFade = "fade";

        public virtual double Duration { get; set; }
        public virtual CAMediaTimingFunction TimingFunction { get; set; }
    }

    public class CATransition : CAAnimation
    {
        public virtual string Type { get; set; }
    }

    /// <summary>
    /// Nothing is animated, so the completion block runs when the outermost transaction commits.
    /// </summary>
    public static class CATransaction
    {
        [ThreadStatic] private static int depth;
        [ThreadStatic] private static Action completion;

        public static Action CompletionBlock { get { return completion; } set { completion = value; } }

        public static void Begin() { depth++; }

        public static void Commit()
        {
            if (depth > 0 && --depth > 0) return;
            var action = completion;
            completion = null;
            if (action != null) action();
        }
    }
}
