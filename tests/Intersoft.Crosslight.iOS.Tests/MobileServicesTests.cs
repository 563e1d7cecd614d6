/*
 * Drives the device-service facade that Launch returns (location, maps, mail, URL-opened apps,
 * sound, camera and library pickers, contacts, local notifications, sharing, background fetch and
 * hashing) against static iOS class state that each test primes before making its calls. Results
 * that come back through callbacks are only read after MainThread.Drain, so each test sets the
 * static state, calls the service, drains, and then asserts. Presented sheets, composers and
 * pickers are found through Root, and several tests check that they were dismissed once they had
 * answered. xUnit builds a new instance for each fact and disposes it afterwards, so Dispose
 * resets the location, picker source, URL scheme and address book state after every test; lists
 * such as KnownPlacemarks, OpenedUrls and SentMails are instead cleared by the tests that use
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AddressBook;
using AddressBookUI;
using AVFoundation;
using CoreGraphics;
using CoreLocation;
using Foundation;
using MapKit;
using MessageUI;
using Social;
using UIKit;
using Intersoft.Crosslight.Mobile;
using Intersoft.Crosslight.Services;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // The device services as an app reaches them: IMobileService after the test app is launched; the stand-in
    // devices and Apple's apps answer from the state each test sets.
    public class MobileServicesTests : IDisposable
    {
        // The device state a test changed goes back to a fresh device's.
        public void Dispose()
        {
            CLLocationManager.Status = CLAuthorizationStatus.NotDetermined;
            CLLocationManager.CurrentLocation = null;
            // Clearing the source types means the next test has no camera or library source until
            // it adds them itself.
            UIImagePickerController.AvailableSourceTypes.Clear();
            // Schemes that a test added, such as sms, tel, music and videos, are removed, while
            // any http or https entry stays for Browser.Navigate and OpenYouTube.
            UIApplication.InstalledUrlSchemes.RemoveAll(s => s != "http" && s != "https");
            ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.NotDetermined;
        }

        /// <summary>
        /// The host is launched on every call, and only then is IMobileService looked up, so each
        /// test gets its service from a launched app.
        /// </summary>
        private static IMobileService Launch()
        {
            TestHost.Launch();
            return ServiceProvider.GetService<IMobileService>();
        }

        /// <summary>
        /// Composers, pickers and share sheets appear as this controller's PresentedViewController,
        /// which the tests read to find them and to check that they were dismissed.
        /// </summary>
        private static UIViewController Root { get { return UIApplication.SharedApplication.KeyWindow.RootViewController; } }

        /// <summary>
        /// The address dictionary is keyed with ABPersonAddressKey fields, and
        /// SubAdministrativeArea is derived from the city, so "Jakarta" gives "Central Jakarta",
        /// which the first location test asserts after reverse geocoding.
        /// </summary>
        private static CLPlacemark KnownPlace(string name, double latitude, double longitude, string street, string city, string state, string zip, string country)
        {
            // The value and key arrays pair by index, so both must keep the same street, city,
            // state, zip, country order.
            var address = NSDictionary.FromObjectsAndKeys(
                new NSObject[] { new NSString(street), new NSString(city), new NSString(state), new NSString(zip), new NSString(country) },
                new NSObject[] { ABPersonAddressKey.Street, ABPersonAddressKey.City, ABPersonAddressKey.State, ABPersonAddressKey.Zip, ABPersonAddressKey.Country });
            return new CLPlacemark(new CLLocation(latitude, longitude), address) { Name = name, SubAdministrativeArea = "Central " + city };
        }

        [Fact]
        public void LocationGivesTheCurrentPositionAndGeocodesAddressAndPosition()
        {
            var mobile = Launch();
            // With when-in-use authorization, IsSupported is asserted true and the current
            // position is answered from CurrentLocation.
            CLLocationManager.Status = CLAuthorizationStatus.AuthorizedWhenInUse;
            CLLocationManager.CurrentLocation = new CLLocation(-6.2, 106.8);
            // Only the placemark added next can then match the forward lookup and the reverse
            // lookup.
            CLGeocoder.KnownPlacemarks.Clear();
            CLGeocoder.KnownPlacemarks.Add(KnownPlace("Office", -6.2001, 106.8001, "Jl. Sudirman 1", "Jakarta", "DKI", "10220", "Indonesia"));

            LocationResult current = null;
            PlacemarkResult found = null;
            IList<PlacemarkResult> near = null;
            mobile.Location.GetCurrentLocation(-1, r => current = r);
            mobile.Location.GetPlacemark(new PlacemarkAddress("Jl. Sudirman 1", "DKI", "10220", "Jakarta", "Indonesia"), r => found = r);
            // Draining here is required because current is only assigned when its callback runs,
            // and the reverse lookup below reads current.Location; without this drain it would
            // dereference null.
            MainThread.Drain();
            mobile.Location.GetPlacemarks(current.Location, r => near = r);
            MainThread.Drain();

            Assert.True(mobile.Location.IsSupported());
            Assert.Equal(-6.2, current.Location.Coordinate.Latitude);
            Assert.Equal(106.8, current.Location.Coordinate.Longitude);
            Assert.Equal("Office", found.Placemark.Name);
            Assert.Equal("10220", found.Placemark.Address.Zip);
            // The latitude -6.2001 belongs to the known placemark, not to the device's -6.2, so
            // the result is the geocoder's placemark.
            Assert.Equal(-6.2001, found.Placemark.Location.Coordinate.Latitude);
            // Reverse geocoding at -6.2, 106.8 must yield exactly one entry, namely the known
            // placemark about 0.0001 degrees away.
            var placemark = near.Single().Placemark;
            Assert.Equal(new[] { "Jakarta", "DKI", "10220", "Indonesia" }, new[] { placemark.Address.City, placemark.Address.State, placemark.Address.Zip, placemark.Address.Country });
            Assert.Equal("Central Jakarta", placemark.SubAdministrativeArea);
        }

        [Fact]
        public void LocationReportsWhatTheDeviceAndGeocoderCannotAnswer()
        {
            var mobile = Launch();
            // With no known placemarks, neither the forward nor the reverse lookup can match.
            CLGeocoder.KnownPlacemarks.Clear();
            // Denied authorization makes IsSupported false and turns the current-location request
            // into an error result.
            CLLocationManager.Status = CLAuthorizationStatus.Denied;
            LocationResult current = null;
            PlacemarkResult found = null;
            IList<PlacemarkResult> near = null;

            mobile.Location.GetCurrentLocation(10, r => current = r);
            mobile.Location.GetPlacemark(new PlacemarkAddress("Nowhere 1", "00000", "Atlantis", "Sea"), r => found = r);
            mobile.Location.GetPlacemarks(new Location { Coordinate = new LocationCoordinate(10, 10) }, r => near = r);
            // A single drain is enough here, because no call depends on another call's callback,
            // unlike the success test.
            MainThread.Drain();

            Assert.False(mobile.Location.IsSupported());
            Assert.NotNull(current.Error);
            Assert.NotNull(found.Error);
            // A failed reverse lookup still yields a list, with a single entry carrying the error,
            // rather than an empty list.
            Assert.NotNull(near.Single().Error);
            // Both pairs differ only in longitude at the equator, about 111 m apart for 0.001
            // degrees and about 1.1 km for 0.01 degrees, and the asserts require the first to be
            // inside the 200 range and the second outside it.
            Assert.True(mobile.Location.IsLocationInRange(new LocationCoordinate(0, 0), new LocationCoordinate(0, 0.001), 200));
            Assert.False(mobile.Location.IsLocationInRange(new LocationCoordinate(0, 0), new LocationCoordinate(0, 0.01), 200));
        }

        [Fact]
        public void MapsAppShowsAPlacemarkTheCurrentLocationAndDirections()
        {
            var mobile = Launch();
            // Clearing the list lets indexes 0, 1 and 2 match the three map calls below in call
            // order.
            MKMapItem.OpenedInMaps.Clear();
            CLLocationManager.CurrentLocation = new CLLocation(-6.2, 106.8);
            var office = new Placemark(new Location { Coordinate = new LocationCoordinate(-6.2, 106.8) }, new PlacemarkAddress("Jl. Sudirman 1", "10220", "Jakarta", "Indonesia"), "Office");
            var airport = new Placemark(new Location { Coordinate = new LocationCoordinate(-6.12, 106.65) }, new PlacemarkAddress("Soekarno-Hatta", "19120", "Tangerang", "Indonesia"), "Airport");

            mobile.Map.Navigate(office, 10);
            mobile.Map.NavigateToCurrentLocation();
            mobile.Map.ShowDirections(office, airport, MapDirectionMode.Walking);

            // Each recorded entry pairs the map items passed to Maps (Item1) with the launch
            // options (Item2).
            var shown = MKMapItem.OpenedInMaps[0];
            var item = shown.Item1.Single();
            Assert.Equal("Office", item.Name);
            Assert.Equal("10220", item.Placemark.PostalCode);
            Assert.Equal(-6.2, shown.Item2.MapCenter.Value.Latitude);
            // Only the sign of the span is checked, so any positive zoom region passes.
            Assert.True(shown.Item2.MapSpan.Value.LatitudeDelta > 0 && shown.Item2.MapSpan.Value.LongitudeDelta > 0);
            // NavigateToCurrentLocation hands Maps a single current-location item rather than a
            // placemark.
            Assert.True(MKMapItem.OpenedInMaps[1].Item1.Single().IsCurrentLocation);
            var directions = MKMapItem.OpenedInMaps[2];
            Assert.Equal(new[] { "Office", "Airport" }, directions.Item1.Select(i => i.Name));
            // MapDirectionMode.Walking has to arrive as MKDirectionsMode.Walking in the launch
            // options.
            Assert.Equal(MKDirectionsMode.Walking, directions.Item2.DirectionsMode);
        }

        [Fact]
        public void MailComposerSendsTheMessageWithItsAttachmentsAndReportsTheResult()
        {
            var mobile = Launch();
            MFMailComposeViewController.CanSendMail = true;
            // UserResult decides which outcome the composer reports, and the test expects it back
            // as MailComposeStatus.Sent.
            MFMailComposeViewController.UserResult = MFMailComposeResult.Sent;
            MFMailComposeViewController.SentMails.Clear();
            var message = new MailMessage("ann@example.com", "Invoice", "<b>Paid</b>", true);
            message.AddCcRecipient("bob@example.com");
            message.AddAttachment(new MailAttachment("invoice.pdf", "application/pdf", new byte[] { 1, 2, 3 }));
            ComposeMailResult result = null;

            mobile.Mail.ComposeMail(message, r => result = r);
            MainThread.Drain();

            Assert.Equal(MailComposeStatus.Sent, result.Status);
            var sent = MFMailComposeViewController.SentMails.Single();
            Assert.Equal(new[] { "ann@example.com" }, sent.ToRecipients);
            Assert.Equal(new[] { "bob@example.com" }, sent.CcRecipients);
            Assert.Equal("Invoice", sent.Subject);
            // The fourth constructor argument, true, is what surfaces as IsHtml on the sent mail.
            Assert.True(sent.IsHtml);
            // The attachment bytes have to reach the composer unchanged.
            Assert.Equal(new byte[] { 1, 2, 3 }, sent.Attachments.Single().ToArray());
            // The composer is dismissed once it has reported its result.
            Assert.Null(Root.PresentedViewController);

            // When the device cannot send mail, the string overload still calls back, with Error
            // set instead of a status.
            MFMailComposeViewController.CanSendMail = false;
            mobile.Mail.ComposeMail("ann@example.com", "Again", "Body", r => result = r);
            MainThread.Drain();
            Assert.NotNull(result.Error);
        }

        [Fact]
        public void MessagesPhoneSafariAndTheMediaAppsOpenByUrlAndASoundPlaysOnceAtATime()
        {
            var mobile = Launch();
            UIApplication.OpenedUrls.Clear();
            // Installing these schemes makes the apps count as available, and the asserts expect
            // Messaging and Telephony to report support.
            UIApplication.InstalledUrlSchemes.AddRange(new[] { "sms", "tel", "music", "videos" });
            var sound = Path.Combine(Path.GetTempPath(), "crosslight-ding.caf");
            // The one-byte file gives the sound path a real file, while the ".missing" path does
            // not exist.
            File.WriteAllBytes(sound, new byte[] { 0 });
            AVAudioPlayer.PlayedUrls.Clear();

            mobile.Messaging.SendMessage("5550101");
            mobile.Telephony.Call("5550102");
            mobile.Browser.Navigate("http://www.example.com/");
            mobile.Media.OpenMusicApp();
            mobile.Media.OpenVideoApp();
            mobile.Media.OpenYouTube("abc");
            mobile.Media.OpenYouTube("http://www.youtube.com/watch?v=xyz");
            mobile.Media.PlaySound(sound + ".missing");
            mobile.Media.PlaySound(sound);
            mobile.Media.PlaySound(sound);
            MainThread.Drain();
            // Count of 2, traced: the missing file plays nothing, the first real call plays one,
            // the repeat before Drain adds none while that sound is playing, and the call after
            // Drain plays the second.
            mobile.Media.PlaySound(sound);

            Assert.True(mobile.Messaging.IsSupported() && mobile.Telephony.IsSupported());
            // URLs are opened in call order; the music and video apps open by bare scheme, a bare
            // video id becomes a watch URL, and a full watch URL is opened as given.
            Assert.Equal(new[] { "sms:5550101", "tel:5550102", "http://www.example.com/", "music:", "videos:", "http://www.youtube.com/watch?v=abc", "http://www.youtube.com/watch?v=xyz" },
                UIApplication.OpenedUrls.Select(u => u.AbsoluteString));
            Assert.Equal(2, AVAudioPlayer.PlayedUrls.Count);
            // The first played URL is the real file's own path, which shows that the missing file
            // never reached the player.
            Assert.Equal(sound, AVAudioPlayer.PlayedUrls[0].Path);
        }

        [Fact]
        public void CameraAndPhotoLibraryHandBackThePickedPhotoOrMovieOrTheCancellation()
        {
            var mobile = Launch();
            UIImagePickerController.AvailableSourceTypes.Add(UIImagePickerControllerSourceType.Camera);
            UIImagePickerController.AvailableSourceTypes.Add(UIImagePickerControllerSourceType.PhotoLibrary);
            var results = new List<MediaPickerResult>();

            // NextPick is the answer the next presented picker hands back; here it is a 640x480
            // photo.
            UIImagePickerController.NextPick = new UIImagePickerMediaPickedEventArgs { OriginalImage = new UIImage(new CGSize(640, 480)) };
            // The 64x48 thumbnail keeps the original's 4:3 ratio, and the assert requires exactly
            // that size.
            mobile.Camera.Capture(new CameraCaptureSettings { ThumbnailWidth = 64, ThumbnailHeight = 48 }, results.Add);
            MainThread.Drain();
            UIImagePickerController.NextPick = new UIImagePickerMediaPickedEventArgs { MediaUrl = NSUrl.FromFilename("/var/mobile/clip.mov") };
            mobile.MediaLibrary.ShowPicker(new MediaLibrarySettings { MediaType = CameraMediaType.Movie }, results.Add);
            MainThread.Drain();
            // No NextPick is set before this call and the asserted result is a cancellation, so
            // each NextPick answers only one picker.
            mobile.MediaLibrary.ShowPicker(new MediaLibrarySettings(), results.Add);
            MainThread.Drain();

            Assert.True(mobile.Camera.IsSupported());
            Assert.Equal(CameraMediaType.Photo, results[0].ResultType);
            // ImageData decodes back to the full 640x480 size, so only the thumbnail is scaled.
            Assert.Equal(new CGSize(640, 480), UIImage.LoadFromData(NSData.FromArray(results[0].ImageData)).Size);
            Assert.Equal(new CGSize(64, 48), UIImage.LoadFromData(NSData.FromArray(results[0].ThumbnailImageData)).Size);
            Assert.Equal(CameraMediaType.Movie, results[1].ResultType);
            // The movie comes back as an absolute file URL string, not as a bare path.
            Assert.Equal("file:///var/mobile/clip.mov", results[1].MediaUrl);
            Assert.True(results[2].IsCancelled);
            Assert.Null(Root.PresentedViewController);
        }

        /// <summary>
        /// Encodes a blank image of the given size as PNG bytes, for the contact photo and the
        /// social posts.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            return new UIImage(new CGSize(width, height)).AsPNG().ToArray();
        }

        [Fact]
        public void ContactIsSavedLoadedWithAllItsPartsAndPicked()
        {
            var mobile = Launch();
            // With access not yet determined and UserGrantsAccess set, the first contact call
            // requests access and is granted it.
            ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.NotDetermined;
            ABAddressBook.UserGrantsAccess = true;
            var contact = new Contact { Prefix = "Dr.", FirstName = "Ann", MiddleName = "B", LastName = "Lee", Nickname = "Annie", Photo = Png(2, 2) };
            contact.Emails.Add(new Email { Address = "ann@example.com", Label = "work" });
            contact.Phones.Add(new Phone { Number = "5550101", Label = "mobile" });
            contact.Addresses.Add(new Address { Label = "home", StreetAddress = "Jl. Sudirman 1", City = "Jakarta", Region = "DKI", PostalCode = "10220", Country = "Indonesia" });
            contact.Organizations.Add(new Organization { Name = "Intersoft", ContactTitle = "Engineer" });
            contact.Websites.Add(new Website { Address = "http://www.example.com" });
            contact.Relationships.Add(new Relationship { Name = "Cody", Type = RelationshipType.Child });
            contact.Relationships.Add(new Relationship { Name = "Dana", Type = RelationshipType.SignificantOther });
            contact.Relationships.Add(new Relationship { Name = "Eve", Type = RelationshipType.JobPartnerAssistant });
            contact.Notes.Add(new Note { Contents = "Met at the fair" });
            contact.InstantMessagingAccounts.Add(new InstantMessagingAccount { ServiceLabel = "Jabber", Account = "ann@jabber.org" });

            // SaveContact assigns contact.Id, which the load below and the record lookup rely on.
            Assert.True(mobile.Contact.SaveContact(contact));
            var loaded = mobile.Contact.LoadContacts().Single(c => c.Id == contact.Id);

            // DisplayName joins prefix, first, middle and last names with single spaces.
            Assert.Equal("Dr. Ann B Lee", loaded.DisplayName);
            Assert.Equal("Annie", loaded.Nickname);
            // Labels are mapped to types on the round trip: "work" loads as Business, "mobile" as
            // Mobile and "home" as Home.
            Assert.Equal(EmailType.Business, loaded.Emails.Single().Type);
            Assert.Equal(PhoneType.Mobile, loaded.Phones.Single().Type);
            var address = loaded.Addresses.Single();
            Assert.Equal(new[] { "Jl. Sudirman 1", "Jakarta", "DKI", "10220", "Indonesia" }, new[] { address.StreetAddress, address.City, address.Region, address.PostalCode, address.Country });
            Assert.Equal(AddressType.Home, address.Type);
            Assert.Equal(new[] { "Intersoft", "Engineer" }, new[] { loaded.Organizations.Single().Name, loaded.Organizations.Single().ContactTitle });
            Assert.Equal("http://www.example.com", loaded.Websites.Single().Address);
            Assert.Equal(new[] { RelationshipType.Child, RelationshipType.SignificantOther, RelationshipType.JobPartnerAssistant }, loaded.Relationships.Select(r => r.Type));
            // The Id is parsed as an integer record id, and the last related name read straight
            // from the record must carry the assistant label.
            Assert.Equal(ABPersonRelatedNamesLabel.Assistant, new ABAddressBook().GetPerson(int.Parse(contact.Id)).GetRelatedNames().Last().Label);
            // StartsWith rather than Equal allows the loaded note to carry more text after the
            // saved contents.
            Assert.StartsWith("Met at the fair", loaded.Notes.Single().Contents);
            var messaging = loaded.InstantMessagingAccounts.Single();
            Assert.Equal(InstantMessagingService.Jabber, messaging.Service);
            Assert.Equal("ann@jabber.org", messaging.Account);
            Assert.Equal(contact.Photo, loaded.Photo);

            ContactPickerResult picked = null;
            // PersonIdToPick selects which record the people picker returns.
            ABPeoplePickerNavigationController.PersonIdToPick = int.Parse(contact.Id);
            mobile.Contact.PickContact(r => picked = r);
            MainThread.Drain();
            Assert.Equal("Lee", picked.Contact.LastName);
            Assert.Null(Root.PresentedViewController);

            Assert.True(mobile.Contact.DeleteContact(contact));
            // After deletion, the record no longer appears when contacts are loaded again.
            Assert.DoesNotContain(mobile.Contact.LoadContacts(), c => c.Id == contact.Id);
        }

        [Fact]
        public void ContactsStayClosedWhenAccessIsDenied()
        {
            var mobile = Launch();
            ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.NotDetermined;
            // The access request is refused, so saving fails and loading yields an empty list.
            ABAddressBook.UserGrantsAccess = false;

            Assert.False(mobile.Contact.SaveContact(new Contact { FirstName = "Eve" }));
            Assert.Empty(mobile.Contact.LoadContacts());
            // The refusal is recorded, moving the status from NotDetermined to Denied.
            Assert.Equal(ABAuthorizationStatus.Denied, ABAddressBook.AuthorizationStatus);
        }
    

        /// <summary>
        /// Records each notification delivered through OnNotificationReceived; the notification
        /// test registers it as the application service so delivery can be checked.
        /// </summary>
        private class NotifiedAppService : RecordingAppService
        {
            public NotifiedAppService(IApplicationContext context) : base(context) { }

            public List<Notification> Received { get; } = new List<Notification>();

            protected override void OnNotificationReceived(Notification notification) { Received.Add(notification); }
        }

        [Fact]
        public void LocalNotificationsAreScheduledCancelledAndReachTheAppServiceWithTheirIdentifier()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // A fixed non-UTC zone makes the local-to-UTC conversion of ScheduledDate observable,
            // and ClearCachedData makes TimeZoneInfo reread TZ.
            Environment.SetEnvironmentVariable("TZ", "Asia/Jakarta");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var mobile = Launch();
                var application = UIApplication.SharedApplication;
                var appService = new NotifiedAppService(ServiceProvider.GetService<IApplicationService>().GetContext());
                ServiceProvider.AddService<IApplicationService>(appService);
                // Starting from no scheduled notifications makes First and Single below refer only
                // to this test's entries.
                mobile.Notification.CancelAllLocalNotifications();

                var meeting = new LocalNotification("Standup", "Join") { ScheduledDate = DateTime.Now.AddHours(1), SoundName = "chime.caf", AutoRepeat = true, RepeatInterval = DateTimeInterval.Day };
                mobile.Notification.ScheduleLocalNotification(meeting);
                mobile.Notification.ScheduleLocalNotification(new LocalNotification("Lunch", "Eat") { ScheduledDate = DateTime.Now.AddHours(2) });
                // The first scheduled entry is the one that was scheduled first, the repeating
                // meeting.
                var scheduled = application.ScheduledLocalNotifications.First();
                Assert.Equal(new[] { "Standup", "Join", "chime.caf" }, new[] { scheduled.AlertBody, scheduled.AlertAction, scheduled.SoundName });
                Assert.Equal(NSCalendarUnit.Day, scheduled.RepeatInterval);
                // FireDate is compared with UtcNow: with Jakarta at UTC+7, a wall-clock time taken
                // as UTC would land about 480 minutes ahead instead of 60, well outside 59 to 61.
                Assert.InRange(((DateTime)scheduled.FireDate - DateTime.UtcNow).TotalMinutes, 59, 61);

                // Cancelling by Identifier removes only that notification and leaves the lunch one
                // scheduled.
                mobile.Notification.CancelLocalNotification(meeting.Identifier);
                Assert.Equal("Lunch", application.ScheduledLocalNotifications.Single().AlertBody);
                mobile.Notification.CancelAllLocalNotifications();
                Assert.Empty(application.ScheduledLocalNotifications);

                var now = new LocalNotification("Doors open", "Go") { ScheduledDate = DateTime.Now };
                // A notification scheduled for now is delivered on the drain below to the
                // registered app service, with its Identifier kept.
                mobile.Notification.ScheduleLocalNotification(now);
                MainThread.Drain();
                var received = appService.Received.Single();
                Assert.Equal(now.Identifier, received.Identifier);
                // Without a SoundName the default sound name is used; the first constructor
                // argument arrives as Message and the second as Title.
                Assert.Equal(new[] { "Doors open", "Go", UILocalNotification.DefaultSoundName }, new[] { received.Message, received.Title, received.SoundName });
            }
            finally
            {
                // The zone is restored even when an assert fails; a null value removes the
                // variable again.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ShareSheetAndFacebookAndTwitterPostsArePresentedWithTheirContent()
        {
            var mobile = Launch();
            var photo = Png(4, 3);

            // Only the flagged activity types, Facebook and Mail, are left out of the sheet's
            // exclusion list.
            mobile.Social.ShowShareOptions("Look", new object[] { photo }, ShareActivityType.PostToFacebook | ShareActivityType.Mail);
            var sheet = (UIActivityViewController)Root.PresentedViewController;
            // The sheet carries two items: the text, then the photo as NSData at index 1.
            Assert.Equal(2, sheet.ActivityItems.Length);
            Assert.Equal(photo, ((NSData)sheet.ActivityItems[1]).ToArray());
            Assert.DoesNotContain(UIActivityType.Mail, sheet.ExcludedActivityTypes);
            Assert.DoesNotContain(UIActivityType.PostToFacebook, sheet.ExcludedActivityTypes);
            Assert.Equal(7, sheet.ExcludedActivityTypes.Length);
            // Each sheet is dismissed so that the next call's controller becomes Root's presented
            // one.
            sheet.DismissViewController(false, null);

            mobile.Social.ShowShareOptions("Look", null, ShareActivityType.ExcludeAll);
            Assert.Equal(6, ((UIActivityViewController)Root.PresentedViewController).ExcludedActivityTypes.Length);
            Root.DismissViewController(false, null);

            // The main photo plus one extra image gives two images, with the 4x3 photo first.
            mobile.Social.PostToFacebook("Hello", photo, new[] { Png(1, 1) });
            var facebook = (SLComposeViewController)Root.PresentedViewController;
            Root.DismissViewController(false, null);
            // A null photo and a null image list leave the Twitter composer with no images.
            mobile.Social.PostToTwitter("Tweet", null, null);
            var twitter = (SLComposeViewController)Root.PresentedViewController;

            Assert.Equal(SLServiceKind.Facebook, facebook.ServiceKind);
            Assert.Equal("Hello", facebook.InitialText);
            Assert.Equal(new CGSize(4, 3), facebook.Images[0].Size);
            Assert.Equal(2, facebook.Images.Length);
            Assert.Equal(SLServiceKind.Twitter, twitter.ServiceKind);
            Assert.Empty(twitter.Images);
        }

        [Fact]
        public void BackgroundSyncSetsAndClearsTheFetchInterval()
        {
            Launch();
            var sync = ServiceProvider.GetService<ISyncService>();
            var application = UIApplication.SharedApplication;

            // An interval of 3600 seconds is passed straight through as the minimum background
            // fetch interval.
            sync.EnableSync(null, 3600);
            Assert.Equal(3600, application.MinimumBackgroundFetchInterval);
            // Without an interval, the system minimum interval is used.
            sync.EnableSync(null);
            Assert.Equal(UIApplication.BackgroundFetchIntervalMinimum, application.MinimumBackgroundFetchInterval);
            // Disabling sets the interval to never, so no background fetch is scheduled.
            sync.DisableSync(null);
            Assert.Equal(UIApplication.BackgroundFetchIntervalNever, application.MinimumBackgroundFetchInterval);
        }

        [Fact]
        public void HashSignaturesOfEachAlgorithm()
        {
            Launch();
            var hash = ServiceProvider.GetService<IHashCryptographicService>();
            var key = System.Text.Encoding.UTF8.GetBytes("key");
            const string input = "The quick brown fox jumps over the lazy dog";

            Assert.True(hash.IsAlgorithmSupported(HashAlgorithmKind.SHA256));
            // Signatures are compared as Base64 strings against fixed expected values for each
            // algorithm.
            Assert.Equal("3nybhbi3iqa8ino29wqQcBydtNk=", hash.CreateSignature(HashAlgorithmKind.HMACSHA1, input, key));
            Assert.Equal("97yD9DBThCSxMpjmqm+xQ+9NWaFJRhdZl0edvC0aPNg=", hash.CreateSignature(HashAlgorithmKind.HMACSHA256, input, key));
            Assert.Equal("L9ThxnotKPzthJ7hu3bnORuT6xI=", hash.CreateSignature(HashAlgorithmKind.SHA1, input, key));
            // SHA256 is also given a null key here and must still produce a signature.
            Assert.Equal("16j7swfXgJRpypq8sAguT41WUeRtPNt2LQLQvzfJ5ZI=", hash.CreateSignature(HashAlgorithmKind.SHA256, input, null));
            // A kind outside the supported ones throws NotSupportedException rather than returning
            // a value.
            Assert.Throws<NotSupportedException>(() => hash.CreateSignature((HashAlgorithmKind)99, input, key));
        }

        [Fact]
        public void EveryDeviceServiceIsReachedThroughTheMobileService()
        {
            var mobile = Launch();

            Assert.Contains(mobile.Reachability, mobile.GetAllServices());
            // The count of facade services is pinned exactly, so adding or removing a service
            // changes this assert.
            Assert.Equal(14, mobile.GetAllServices().Count());
            // The account store is not checked as a facade member; it is only checked to resolve
            // from the ServiceProvider.
            Assert.NotNull(ServiceProvider.GetService<IAccountStoreService>());
        }
    }
}
