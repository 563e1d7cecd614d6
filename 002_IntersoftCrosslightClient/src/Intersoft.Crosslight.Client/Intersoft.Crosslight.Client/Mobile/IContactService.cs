/*
 * Contact access: load all contacts, save or delete one with a returned success flag, or pick one
 * through a callback.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
    public interface IContactService : IMobileComponentService
    {
        IEnumerable<Contact> LoadContacts();

        bool SaveContact(Contact contact);

        bool DeleteContact(Contact contact);

        void PickContact(Action<ContactPickerResult> callback);
    }
}
