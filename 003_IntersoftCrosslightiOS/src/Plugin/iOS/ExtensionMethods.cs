/*
 * Converts an iOS AddressBook person record into the cross-platform Contact model. ToContact
 * copies the name fields directly, then maps each multi-value list (emails, phones, IM services,
 * addresses, URLs, related names) entry by entry. Private helpers compare each entry's label or
 * service string with AddressBook constants to pick an enum value, and GetLabel turns a label into
 * localized, title-cased display text. The note, organization and photo are added only when the
 * person has them, and the helpers hold no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Mobile;
using AddressBook;
using Foundation;
using UIKit;
using System.Globalization;

namespace Intersoft.Crosslight.iOS
{
    public static class ServicesExtensions
    {
        /// <summary>
        /// Builds a fresh Contact on every call, so changing the result never touches the
        /// AddressBook record.
        /// </summary>
        public static Contact ToContact(this ABPerson person)
        {
            // Id is the numeric record id in text form, and DisplayName is whatever the person's
            // ToString returns, not a name built from the fields below.
            var contact = new Contact
            {
                Id = person.Id.ToString(),
                DisplayName = person.ToString(),
                Prefix = person.Prefix,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                LastName = person.LastName,
                Suffix = person.Suffix,
                Nickname = person.Nickname
            };

            // Null or empty notes add no Note, so Notes stays empty instead of holding a blank
            // entry.
            if (!string.IsNullOrEmpty(person.Note))
                contact.Notes.Add(new Mobile.Note { Contents = person.Note });

            // An email with no label gets type Other, because null matches no constant in
            // GetEmailType, and display label Other, through the localized ABLabel.Other fallback.
            contact.Emails.AddRange(person.GetEmails().Select<ABMultiValueEntry<string>, Mobile.Email>(e =>
                                        {
                                            return new Mobile.Email
                                            {
                                                Address = e.Value,
                                                Type = GetEmailType((string)e.Label),
                                                Label = e.Label != null ? GetLabel(e.Label) : GetLabel(ABLabel.Other)
                                            };
                                        }));
            // Both the Mobile and iPhone labels map to PhoneType.Mobile. Any label not listed in
            // GetPhoneType, including a custom one, becomes Other, but its localized text is still
            // kept in Label.
            contact.Phones.AddRange(person.GetPhones().Select<ABMultiValueEntry<string>, Mobile.Phone>(p =>
                                        {
                                            return new Mobile.Phone
                                            {
                                                Number = p.Value,
                                                Type = GetPhoneType((string)p.Label),
                                                Label = p.Label != null ? GetLabel(p.Label) : GetLabel(ABLabel.Other)
                                            };
                                        }));

            // An organization is added only when a company name exists, so a job title with no
            // company is dropped. The type is always Work, whatever the record says.
            if (!string.IsNullOrEmpty(person.Organization))
            {
                contact.Organizations.Add(new Mobile.Organization
                                          {
                                              Name = person.Organization,
                                              ContactTitle = person.JobTitle,
                                              Type = OrganizationType.Work,
                                              Label = GetLabel(ABLabel.Work)
                                          });
            }

            // IM entries carry no label here. ServiceLabel keeps the raw service name, so a
            // service that GetIMService maps to Other can still be told apart.
            contact.InstantMessagingAccounts.AddRange(person.GetInstantMessageServices().Select<ABMultiValueEntry<InstantMessageService>, Mobile.InstantMessagingAccount>(ima =>
                                                      {
                                                        return new Mobile.InstantMessagingAccount
                                                        {
                                                            Service = GetIMService((string)ima.Value.ServiceName),
                                                            ServiceLabel = (string)ima.Value.ServiceName,
                                                            Account = (string)ima.Value.Username
                                                        };
                                                      }));
            // The AddressBook State and Zip parts fill Region and PostalCode. Neighbourhood or
            // country-code parts, if present, are not copied.
            contact.Addresses.AddRange(person.GetAllAddresses().Select<ABMultiValueEntry<PersonAddress>, Mobile.Address>(a =>
                                       {
                                            return new Mobile.Address
                                            {
                                                Type = GetAddressType((string)a.Label),
                                                Label = a.Label != null ? GetLabel(a.Label) : GetLabel(ABLabel.Other),
                                                StreetAddress = (string)a.Value.Street,
                                                City = (string)a.Value.City,
                                                Region = (string)a.Value.State,
                                                Country = (string)a.Value.Country,
                                                PostalCode = (string)a.Value.Zip
                                            };
                                       }));
            // Only the URL value is kept. Its label is dropped, so Website entries have no type or
            // label.
            contact.Websites.AddRange(person.GetUrls().Select(url =>
                                      {
                                          return new Website
                                          {
                                            Address = url.Value
                                          };
                                      }));

            // Relationships keep the name and a mapped type but no display label, so the exact
            // label of a Custom entry is lost.
            contact.Relationships.AddRange(person.GetRelatedNames().Select<ABMultiValueEntry<string>, Mobile.Relationship>(p =>
                                           {
                                                return new Mobile.Relationship
                                                {
                                                    Name = p.Value,
                                                    Type = GetRelationType((string)p.Label)
                                                };
                                            }));

            // The photo bytes are copied out of native memory into a managed array.
            // Convert.ToInt32 throws OverflowException if the length is above int.MaxValue.
            if (person.HasImage)
            {
                var image = person.Image;
                var bytes = new byte[image.Length];
                Marshal.Copy(image.Bytes, bytes, 0, Convert.ToInt32(image.Length));
                contact.Photo = bytes;
            }

            return contact;
        }

        /// <summary>
        /// The conditions are checked in order and the first match wins. A label that matches none,
        /// including null, falls through to PhoneType.Other.
        /// </summary>
        private static PhoneType GetPhoneType(string label)
        {
            return label == ABLabel.Home ? PhoneType.Home :
                   label == ABLabel.Work ? PhoneType.Work :
                   label == ABPersonPhoneLabel.Mobile || label == ABPersonPhoneLabel.iPhone ? PhoneType.Mobile :
                   label == ABPersonPhoneLabel.Pager ? PhoneType.Pager :
                   label == ABPersonPhoneLabel.HomeFax ? PhoneType.HomeFax :
                   label == ABPersonPhoneLabel.WorkFax ? PhoneType.WorkFax : PhoneType.Other;
        }

        /// <summary>
        /// Compares the raw service name with the known AddressBook constants. Any other service,
        /// including null, becomes InstantMessagingService.Other.
        /// </summary>
        private static InstantMessagingService GetIMService(string service)
        {
            return service == ABPersonInstantMessageService.Aim ? InstantMessagingService.Aim :
                   service == ABPersonInstantMessageService.Icq ? InstantMessagingService.Icq :
                   service == ABPersonInstantMessageService.Jabber ? InstantMessagingService.Jabber :
                   service == ABPersonInstantMessageService.Msn ? InstantMessagingService.Msn :
                   service == ABPersonInstantMessageService.Yahoo ? InstantMessagingService.Yahoo : InstantMessagingService.Other;
        }

        /// <summary>
        /// Only Home and Work labels are told apart. Labels such as Other or custom ones all become
        /// AddressType.Other.
        /// </summary>
        private static AddressType GetAddressType(string label)
        {
            return label == ABLabel.Home ? AddressType.Home :
                   label == ABLabel.Work ? AddressType.Work : AddressType.Other;
        }

        /// <summary>
        /// Asks AddressBook for the label's text in the device language, then title-cases it with
        /// the current culture, so a localized "home" becomes "Home". Words written in all capitals
        /// are left unchanged by ToTitleCase.
        /// </summary>
        private static string GetLabel(NSString label)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ABAddressBook.LocalizedLabel(label));
        }

        /// <summary>
        /// Friend and Assistant both map to JobPartnerAssistant. Every label not listed here, such
        /// as parent or sibling, becomes Custom.
        /// </summary>
        private static RelationshipType GetRelationType(string label)
        {
            return label == ABPersonRelatedNamesLabel.Spouse ? RelationshipType.SignificantOther :
                   label == ABPersonRelatedNamesLabel.Friend || label == ABPersonRelatedNamesLabel.Assistant ? RelationshipType.JobPartnerAssistant :
                   label == ABPersonRelatedNamesLabel.Child ? RelationshipType.Child : RelationshipType.Custom;
        }

        /// <summary>
        /// The Home label maps to Personal and the Work label to Business. Anything else, including
        /// a null label, becomes Other.
        /// </summary>
        private static EmailType GetEmailType(string label)
        {
            return label == ABLabel.Home ? EmailType.Personal :
                   label == ABLabel.Work ? EmailType.Business : EmailType.Other;
        }
    }
}
