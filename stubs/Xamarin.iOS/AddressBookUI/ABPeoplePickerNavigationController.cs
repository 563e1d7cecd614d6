// Stand-in for Apple's AddressBookUI contact picker (ABPeoplePickerNavigationController): once shown, the user picks
// the address book's person whose id a caller set, or cancels when there is none.
using System;
using AddressBook;
using Foundation;
using UIKit;

namespace AddressBookUI
{
    public class ABPeoplePickerSelectPerson2EventArgs : EventArgs
    {
        public ABPeoplePickerSelectPerson2EventArgs(ABPerson person) { Person = person; }

        public ABPerson Person { get; private set; }
    }

    public class ABPeoplePickerNavigationController : UINavigationController
    {
        /// <summary>
        /// The id of the person the user taps; -1 (or an id not in the address book) makes the user cancel.
        /// </summary>
        public static int PersonIdToPick { get; set; } = -1;

        public event EventHandler<ABPeoplePickerSelectPerson2EventArgs> SelectPerson2;
        public event EventHandler Cancelled;

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            MainThread.BeginInvoke(() =>
            {
                var person = new ABAddressBook().GetPerson(PersonIdToPick);
                if (person != null)
                    SelectPerson2?.Invoke(this, new ABPeoplePickerSelectPerson2EventArgs(person));
                else
                    Cancelled?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
