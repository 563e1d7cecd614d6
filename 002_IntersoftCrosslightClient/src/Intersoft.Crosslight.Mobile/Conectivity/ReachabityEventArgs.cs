/*
 * Carries a network reachability snapshot as event data: three flags set once by the constructor
 * and read-only afterwards, one for overall reachability and one each for WiFi and WWAN.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{

        public class ReachabilityEventArgs : EventArgs
        {
                /// <summary>
                /// The three flags are stored as passed; nothing here checks that IsReachable
                /// agrees with the two per-network flags.
                /// </summary>
                public ReachabilityEventArgs(bool isReachable, bool isReachableViaWiFi, bool isReachableViaWWAN)
                {
                        IsReachable = isReachable;
                        IsReachableViaWiFi = isReachableViaWiFi;
                        IsReachableViaWWAN = isReachableViaWWAN;
                }

                public bool IsReachableViaWWAN
                {
                        get;
                        private set;
                }

                public bool IsReachableViaWiFi
                {
                        get;
                        private set;
                }

                public bool IsReachable
                {
                        get;
                        private set;
                }
        }
}
