/*
 * Connects Crosslight's contact service to the device address book, and asks the user for access
 * first when iOS 6 or later requires it. ContactService checks IsSupported before each load, save,
 * delete or pick, and IsSupported waits for RequestPermission to finish. Saving turns a Contact
 * into a new ABPerson, removing any earlier record with the same Id first. Picking hands off to
 * ContactPicker, which shows the native people picker on the main thread and reports the selection
 * or cancellation through a callback. The _addressBook field is created on initialisation, may be
 * recreated during the permission check, and is disposed when the user refuses access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AddressBook;
using AddressBookUI;
using Foundation;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Mobile;
using UIKit;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class ContactPicker
    {
        /// <summary>
        /// Both presents the picker modally and supplies the main-thread dispatch used by Show.
        /// </summary>
        private UIViewController _delegateController;

        public ContactPicker(UIViewController delegateController)
        {
            _delegateController = delegateController;
        }

        public void Show(Action<ContactPickerResult> callback)
        {
            // The picker is created, wired and presented on the main thread, as UIKit requires for
            // view controller work.
            _delegateController.InvokeOnMainThread(() =>
            {
                ABPeoplePickerNavigationController picker = new ABPeoplePickerNavigationController();
                picker.SelectPerson2 += (sender, e) =>
                {
                    // The callback runs in the dismissal's completion handler, so it fires only
                    // after the picker has finished closing.
                    picker.DismissViewController(true, () =>
                    {
                        Contact contact = e.Person.ToContact();
                        ContactPickerResult result = new ContactPickerResult(contact);
                        callback(result);
                    });
                };
                picker.Cancelled += (sender, e) =>
                {
                    picker.DismissViewController(true, () =>
                    {
                        ContactPickerResult result = new ContactPickerResult(true);
                        callback(result);
                    });
                };
                _delegateController.PresentModalViewController(picker, true);
            });
        }
    }

    /// <summary>
    /// Represents a service through which to manage people on the local device.
    /// </summary>
    public class ContactService : IOSMobileComponentServiceBase, IContactService
    {

        /// <summary>
        /// The address book shared by every operation. RequestPermission creates a new one when it
        /// is null, and disposes it and sets it to null when the user refuses access.
        /// </summary>
        private ABAddressBook _addressBook;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _addressBook = new ABAddressBook();
        }

        /// <summary>
        /// Checks whether the current service is supported or not.
        /// </summary>
        /// <returns>True if the service is supported on the current device, otherwise false.</returns>
        public override bool IsSupported()
        {
            // Runs the permission check on a thread-pool task and blocks until it completes. If
            // access has not been decided yet, the call waits for the user to answer the system
            // prompt. Each public operation repeats this check.
            Task<bool> task = Task.Run(async () =>
            {
                return await this.RequestPermission();
            });
            return task.WaitForResult();
        }

        /// <summary>
        /// Loads the contacts from the device, and returns them as an <see cref="IEnumerable`1"/>.
        /// </summary>
        /// <returns>As an <see cref="IEnumerable`1"/>, the contacts loaded from the device.</returns>
        public IEnumerable<Contact> LoadContacts()
        {
            bool accessGranted;

            // When access is unavailable, an empty sequence is returned, not null.
            if (!(accessGranted = this.IsSupported()))
                return Enumerable.Empty<Contact>();

            Initialize();

            // Select is lazy, so each ABPerson is converted to a Contact only as the caller
            // enumerates the result.
            return _addressBook.GetPeople().Select(GetContact);
        }

        /// <summary>
        /// Saves the specified contact on the device.
        /// </summary>
        /// <param name="contact">The <see cref="Contact"/> to save on the device.</param>
        /// <returns>True if the contact is successfully saved, otherwise false.</returns>
        public bool SaveContact(Contact contact)
        {
            bool accessGranted;

            if (!(accessGranted = this.IsSupported()))
                return false;

            Initialize();

            // Saving an existing contact replaces it rather than editing it. The record whose
            // numeric Id matches is removed, a new person is built and added, and the new Id is
            // written back to the contact after the save. Int32.Parse throws if the Id is not an
            // integer string.
            if (!String.IsNullOrEmpty(contact.Id))
            {
                ABPerson existingPerson = _addressBook.GetPerson(Int32.Parse(contact.Id));
                if (existingPerson != null)
                    _addressBook.Remove(existingPerson);
            }

            ABPerson person = new ABPerson();

            ABMutableDictionaryMultiValue addresses = new ABMutableDictionaryMultiValue();
            foreach (var address in contact.Addresses)
            {
                NSMutableDictionary addressDict = new NSMutableDictionary();
                // NSStringNotNil turns null address fields into empty strings, because an
                // NSMutableDictionary cannot hold nil values.
                addressDict.Add(new NSString(ABPersonAddressKey.City), NSStringNotNil(address.City));
                addressDict.Add(new NSString(ABPersonAddressKey.State), NSStringNotNil(address.Region));
                addressDict.Add(new NSString(ABPersonAddressKey.Zip), NSStringNotNil(address.PostalCode));
                addressDict.Add(new NSString(ABPersonAddressKey.Street), NSStringNotNil(address.StreetAddress));
                addressDict.Add(new NSString(ABPersonAddressKey.Country), NSStringNotNil(address.Country));
                addresses.Add(addressDict, NSStringNotNil(address.Label));
            }
            person.SetAddresses(addresses);

            ABMutableStringMultiValue emails = new ABMutableStringMultiValue();
            foreach (var email in contact.Emails)
                emails.Add(email.Address, NSStringNotNil(email.Label));
            person.SetEmails(emails);

            ABMutableMultiValue<InstantMessageService> messagingAccounts = new ABMutableMultiValue<InstantMessageService>();
            foreach (var account in contact.InstantMessagingAccounts)
                messagingAccounts.Add(new InstantMessageService { ServiceName = account.ServiceLabel, Username = account.Account }, null);
            person.SetInstantMessages(messagingAccounts);

            person.FirstName = contact.FirstName;
            person.LastName = contact.LastName;
            person.MiddleName = contact.MiddleName;
            person.Nickname = contact.Nickname;

            // All notes are joined into one string, each followed by two line breaks. For example,
            // notes "a" and "b" become "a", two breaks, "b", two breaks.
            string notes = "";
            foreach (var note in contact.Notes)
                notes += note.Contents + "" + Environment.NewLine + "" + Environment.NewLine;

            person.Note = notes;

            // Only the first organization is used. Its Name becomes the organization, and its
            // ContactTitle becomes the job title, which is null when there are no organizations.
            if (contact.Organizations.Count() > 0)
                person.Organization = contact.Organizations.FirstOrDefault().Name;
            person.JobTitle = contact.Organizations.Select(o => o.ContactTitle).FirstOrDefault();

            ABMutableStringMultiValue phones = new ABMutableStringMultiValue();
            foreach (var phone in contact.Phones)
                phones.Add(phone.Number, NSStringNotNil(phone.Label));
            person.SetPhones(phones);

            person.Prefix = contact.Prefix;

            ABMutableStringMultiValue relations = new ABMutableStringMultiValue();
            foreach (var relation in contact.Relationships)
                relations.Add(relation.Name, GetRelationLabel(relation.Type));
            person.SetRelatedNames(relations);

            person.Suffix = contact.Suffix;

            ABMutableStringMultiValue webpages = new ABMutableStringMultiValue();
            // Every website gets the same label, "Url".
            foreach (var website in contact.Websites)
                webpages.Add(website.Address, NSStringNotNil("Url"));
            person.SetUrls(webpages);

            // A photo is set only when the byte array is non-null and not empty.
            if (contact.Photo != null && contact.Photo.Length > 0)
                person.Image = Foundation.NSData.FromArray(contact.Photo);

            // Add and Save run inside the try. The Id is copied back only after both succeed, and
            // any exception makes the method return false.
            try
            {
                _addressBook.Add(person);
                _addressBook.Save();

                contact.Id = person.Id.ToString();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the specified contact from the device.
        /// </summary>
        /// <param name="contact">The <see cref="Contact"/> to delete from the device.</param>
        /// <returns>True if the contact is successfully deleted, otherwise false.</returns>
        public bool DeleteContact(Contact contact)
        {
            bool accessGranted;

            if (!(accessGranted = this.IsSupported()))
                return false;

            Initialize();

            // Returns true even when no record has this Id. In that case nothing is removed and
            // Save is not called.
            ABPerson existingPerson = _addressBook.GetPerson(Int32.Parse(contact.Id));
            if (existingPerson != null)
            {
                _addressBook.Remove(existingPerson);
                _addressBook.Save();
            }

            return true;
        }

        /// <summary>
        /// Opens a modal view that lets the user pick a contact from his device. Once a contact is picked, the result will be returned with the callback parameter.
        /// </summary>
        /// <param name="callback">The callback with the selected contact as a <see cref="ContactPickerResult"/> once a contact is successfully picked, an empty result otherwise.</param>
        public void PickContact(Action<ContactPickerResult> callback)
        {
            // When access is unavailable, no picker is shown and the callback is never invoked.
            if (this.IsSupported())
            {
                ContactPicker contactPicker = new ContactPicker(DispatchViewController(Owner));
                contactPicker.Show(callback);
            }
        }

        /// <summary>
        /// Wraps ToContact in an instance method so that LoadContacts can pass it to Select as a
        /// method group.
        /// </summary>
        internal Contact GetContact(ABPerson person)
        {
            return person.ToContact();
        }

        private Task<bool> RequestPermission()
        {
            TaskCompletionSource<bool> tasksource = new TaskCompletionSource<bool>();
            // On systems older than 6.0, no authorization API is consulted and access counts as
            // granted.
            bool isVersion6OS = UIDevice.CurrentDevice.CheckSystemVersion(6, 0);

            if (isVersion6OS)
            {
                var status = ABAddressBook.GetAuthorizationStatus();
                switch (status)
                {
                    // Denied and Restricted both resolve to false without showing a prompt.
                    case ABAuthorizationStatus.Denied:
                    case ABAuthorizationStatus.Restricted:
                        tasksource.SetResult(false);
                        break;

                    default:
                        // Recreates the book when a previous refusal disposed it and set it to
                        // null.
                        if (_addressBook == null)
                            _addressBook = new ABAddressBook();

                        if (status == ABAuthorizationStatus.NotDetermined)
                        {
                            // The completion handler resolves the task with the user's answer. On
                            // refusal it also disposes the book and clears the field, so the next
                            // check starts with a fresh instance.
                            _addressBook.RequestAccess((s, e) =>
                            {
                                tasksource.SetResult(s);

                                if (!s)
                                {
                                    _addressBook.Dispose();
                                    _addressBook = null;
                                }
                            });
                        }
                        else
                        {
                            // Any other status that is not NotDetermined, such as Authorized,
                            // resolves to true immediately.
                            tasksource.SetResult(true);
                        }
                        break;
                }
            }
            else
            {
                tasksource.SetResult(true);
            }

            return tasksource.Task;
        }

        // The address book's label of a relationship type, as loading (ServicesExtensions.ToContact) reads it back.
        private NSString GetRelationLabel(RelationshipType type)
        {
            // Child, SignificantOther and JobPartnerAssistant map to the address book's Child,
            // Spouse and Assistant labels. Any other value falls back to its enum name as plain
            // text.
            return type == RelationshipType.Child ? ABPersonRelatedNamesLabel.Child :
                   type == RelationshipType.SignificantOther ? ABPersonRelatedNamesLabel.Spouse :
                   type == RelationshipType.JobPartnerAssistant ? ABPersonRelatedNamesLabel.Assistant : NSStringNotNil(type.ToString());
        }

        /// <summary>
        /// Used wherever the address book needs an NSString label or value, so a null string
        /// becomes an empty NSString instead of a null reference.
        /// </summary>
        private NSString NSStringNotNil(string aString)
        {
            if (aString == null)
            {
                return new NSString("");
            }
            else
            {
                return new NSString(aString);
            }
        }

    }
}

namespace Intersoft.Crosslight.iOS.MobileServices
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// Waits for the task and returns its result.
        /// </summary>
        internal static T WaitForResult<T>(this System.Threading.Tasks.Task<T> task)
        {
            // Blocks the calling thread until the task finishes. Through GetAwaiter().GetResult(),
            // a failing task rethrows its original exception instead of wrapping it in an
            // AggregateException.
            return task.GetAwaiter().GetResult();
        }
    }
}
