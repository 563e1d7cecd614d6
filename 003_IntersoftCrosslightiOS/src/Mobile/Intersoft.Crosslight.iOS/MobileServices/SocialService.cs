/*
 * Presents iOS share sheets and Facebook or Twitter compose screens built from cross-platform
 * data. ShowShareOptions converts the text and extra items into activity items and turns the
 * ShareActivityType flags into a list of excluded activity types. It then shows the sheet modally
 * on phones, or in a popover on other devices. The presentation is anchored to the last command
 * initiator, or to the service's owner when there is none. PostToFacebook and PostToTwitter share
 * PostToSocialMedia, which fills an SLComposeViewController and presents it modally the same way.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;
using Social;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class SocialService : IOSMobileComponentServiceBase, Mobile.ISocialService
    {
        /// <summary>
        /// Keeps the popover referenced while it is on screen. It is replaced on each non-phone
        /// call.
        /// </summary>
        private UIPopoverController popoverController;

        public override bool IsSupported()
        {
            return true;
        }

        public void ShowShareOptions(string text, object[] additionalData, ShareActivityType activityType)
        {
            List<NSObject> items = new List<NSObject>();
            NSString[] excludedTypes = null;

            // Empty or null text adds no item. Byte arrays become NSData, and any other value goes
            // through NSObject.FromObject.
            if (!String.IsNullOrEmpty(text))
            {
                items.Add(NSObject.FromObject(text));
            }

            if (additionalData != null)
            {
                foreach (object o in additionalData)
                {
                    if (o is byte[])
                    {
                        items.Add(NSData.FromArray((byte[])o));
                    }
                    else
                    {
                        items.Add(NSObject.FromObject(o));
                    }
                }
            }

            UIActivityViewController activityController = new UIActivityViewController(items.ToArray(), null);

            // ExcludeAll hides six built-in activities but not Facebook, Twitter or Weibo. None
            // leaves excludedTypes null, so every activity stays available.
            if (activityType == ShareActivityType.ExcludeAll)
            {
                excludedTypes = new NSString[] 
                {
                    UIActivityType.AssignToContact,
                    UIActivityType.CopyToPasteboard, 
                    UIActivityType.Mail, 
                    UIActivityType.Message, 
                    UIActivityType.Print,
                    UIActivityType.SaveToCameraRoll
                };
            }
            else if (activityType != ShareActivityType.None)
            {
                Dictionary<ShareActivityType, NSString> dictionary = new Dictionary<ShareActivityType, NSString>();
                List<NSString> tempList = new List<NSString>();

                dictionary.Add(ShareActivityType.AssignToContact, UIActivityType.AssignToContact);
                dictionary.Add(ShareActivityType.CopyToPasteboard, UIActivityType.CopyToPasteboard);
                dictionary.Add(ShareActivityType.Mail, UIActivityType.Mail);
                dictionary.Add(ShareActivityType.Message, UIActivityType.Message);
                dictionary.Add(ShareActivityType.PostToFacebook, UIActivityType.PostToFacebook);
                dictionary.Add(ShareActivityType.PostToTwitter, UIActivityType.PostToTwitter);
                dictionary.Add(ShareActivityType.PostToWeibo, UIActivityType.PostToWeibo);
                dictionary.Add(ShareActivityType.Print, UIActivityType.Print);
                dictionary.Add(ShareActivityType.SaveToCameraRoll, UIActivityType.SaveToCameraRoll);

                foreach (var item in dictionary)
                {
                    // An activity is excluded unless all of its flag bits are set in activityType.
                    // For example, Mail | Message keeps Mail and Message and excludes the other
                    // seven mapped types.
                    if ((item.Key & activityType) != item.Key)
                    {
                        tempList.Add(item.Value);
                    }
                }

                // The list is empty only when every mapped flag is present. In that case
                // excludedTypes stays null and nothing is excluded.
                if (tempList.Count > 0)
                {
                    excludedTypes = tempList.ToArray();
                }
            }

            if (excludedTypes != null)
            {
                activityController.ExcludedActivityTypes = excludedTypes;
            }

            // The view that last raised a command is preferred as the anchor, with the service's
            // owner as the fallback.
            object initiator = CommandManager.LastCommandInitiator ?? this.Owner;

            if (this.ApplicationContext.Device.Kind == DeviceKind.Phone)
            {
                UIViewController controller = this.DispatchViewController(initiator);
                controller.PresentViewController(activityController, true, null);
            }
            else
            {
                popoverController = new UIPopoverController(activityController);
                UIBarButtonItem popoverInitiator = DispatchViewInitiator<UIBarButtonItem>(initiator);

                UIView anchorView = DispatchViewInitiator<UIView>(initiator);

                // A bar button item anchors the popover directly. Otherwise it is shown from the
                // bounds of the resolved view.
                if (popoverInitiator != null)
                {
                    popoverController.PresentFromBarButtonItem(popoverInitiator, UIPopoverArrowDirection.Any, true);
                }
                else
                {
                    popoverController.PresentFromRect(anchorView.Bounds, anchorView, UIPopoverArrowDirection.Any, true);
                }
            }
        }

        public void PostToFacebook(string text, byte[] image, IEnumerable<byte[]> additionalImages)
        {
            PostToSocialMedia(text, image, additionalImages, SLServiceKind.Facebook);
        }

        public void PostToTwitter(string text, byte[] image, IEnumerable<byte[]> additionalImages)
        {
            PostToSocialMedia(text, image, additionalImages, SLServiceKind.Twitter);
        }

        /// <summary>
        /// Sets the initial text, then adds the main image and any additional images, each decoded
        /// from bytes through NSData into a UIImage.
        /// </summary>
        private void PostToSocialMedia(string text, byte[] image, IEnumerable<byte[]> additionalImages, SLServiceKind serviceKind)
        {
            SLComposeViewController composeVC = SLComposeViewController.FromService(serviceKind);

            composeVC.SetInitialText(text);
            if (image != null)
            {
                composeVC.AddImage(UIImage.LoadFromData(NSData.FromArray(image)));
            }

            if (additionalImages != null)
            {
                foreach (var item in additionalImages)
                {
                    composeVC.AddImage(UIImage.LoadFromData(NSData.FromArray(item)));
                }
            }

            // Uses the same initiator fallback as the share sheet. The composer is always
            // presented modally, whatever the device kind.
            object initiator = CommandManager.LastCommandInitiator ?? Owner;
            UIViewController controller = DispatchViewController(initiator);
            controller.PresentViewController(composeVC, true, null);
        }
    }
}
