// Stand-in for Apple's AddressBook (ABAddressBook, ABPerson, multi-values, labels and keys): the device's contacts
// are kept in memory for the life of the process; access is granted or denied as a caller set it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AddressBook
{
    public enum ABAuthorizationStatus
    {
        NotDetermined, Restricted, Denied, Authorized,
    }

    public class ABAddressBook : NSObject
    {
        private static readonly List<ABPerson> people = new List<ABPerson>();
        private static int nextId;

        /// <summary>
        /// This setter exists only in this stub. On iOS the authorization status comes from the
        /// system.
        /// </summary>
        public static ABAuthorizationStatus AuthorizationStatus { get; set; }

        /// <summary>
        /// What the user answers when asked for access.
        /// </summary>
        public static bool UserGrantsAccess { get; set; }

        public static ABAuthorizationStatus GetAuthorizationStatus() { return AuthorizationStatus; }

        /// <summary>
        /// Unlike iOS, which shows the user a prompt and calls back later on another queue, this
        /// stub decides at once from UserGrantsAccess and calls onCompleted before it returns. Once
        /// the status is decided, later calls keep it.
        /// </summary>
        public void RequestAccess(Action<bool, NSError> onCompleted)
        {
            if (AuthorizationStatus == ABAuthorizationStatus.NotDetermined)
                AuthorizationStatus = UserGrantsAccess ? ABAuthorizationStatus.Authorized : ABAuthorizationStatus.Denied;
            onCompleted(AuthorizationStatus == ABAuthorizationStatus.Authorized, null);
        }

        public ABPerson[] GetPeople() { lock (people) return people.ToArray(); }
        public ABPerson GetPerson(int id) { lock (people) return people.FirstOrDefault(p => p.Id == id); }

        /// <summary>
        /// The person shows up in GetPeople as soon as it is added. On iOS a new record is stored
        /// only when the address book is saved.
        /// </summary>
        public void Add(ABPerson person)
        {
            lock (people)
            {
                if (person.Id < 0) person.Id = ++nextId;
                if (!people.Contains(person)) people.Add(person);
            }
        }

        public void Remove(ABPerson person) { lock (people) people.Remove(person); }

        /// <summary>
        /// Changes take effect when made; nothing is left to write.
        /// </summary>
        public void Save() { }

        /// <summary>
        /// Returns the label text unchanged, where iOS returns the label's localized name.
        /// </summary>
        public static string LocalizedLabel(NSString label) { return label; }
    }

    public class ABPerson : NSObject
    {
        private readonly Dictionary<string, object> multiValues = new Dictionary<string, object>();

        public int Id { get; internal set; } = -1;
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Nickname { get; set; }
        public string Organization { get; set; }
        public string JobTitle { get; set; }
        public string Note { get; set; }
        public NSData Image { get; set; }
        public bool HasImage { get { return Image != null; } }

        public ABMultiValue<string> GetEmails() { return Get<string>("emails"); }
        public ABMultiValue<string> GetPhones() { return Get<string>("phones"); }
        public ABMultiValue<string> GetUrls() { return Get<string>("urls"); }
        public ABMultiValue<string> GetRelatedNames() { return Get<string>("related"); }
        public ABMultiValue<InstantMessageService> GetInstantMessageServices() { return Get<InstantMessageService>("im"); }
        public ABMultiValue<PersonAddress> GetAllAddresses() { return new ABMultiValue<PersonAddress>(Get<NSDictionary>("addresses").Select(e => new ABMultiValueEntry<PersonAddress>(new PersonAddress(e.Value), e.Label))); }

        public void SetEmails(ABMultiValue<string> value) { multiValues["emails"] = new ABMultiValue<string>(value); }
        public void SetPhones(ABMultiValue<string> value) { multiValues["phones"] = new ABMultiValue<string>(value); }
        public void SetUrls(ABMultiValue<string> value) { multiValues["urls"] = new ABMultiValue<string>(value); }
        public void SetRelatedNames(ABMultiValue<string> value) { multiValues["related"] = new ABMultiValue<string>(value); }
        public void SetAddresses(ABMultiValue<NSDictionary> value) { multiValues["addresses"] = new ABMultiValue<NSDictionary>(value); }
        public void SetInstantMessages(ABMultiValue<InstantMessageService> value) { multiValues["im"] = new ABMultiValue<InstantMessageService>(value); }

        public override string ToString()
        {
            return string.Join(" ", new[] { Prefix, FirstName, MiddleName, LastName, Suffix }.Where(s => !string.IsNullOrEmpty(s)));
        }

        private ABMultiValue<T> Get<T>(string key)
        {
            object value;
            return multiValues.TryGetValue(key, out value) ? (ABMultiValue<T>)value : new ABMultiValue<T>(null);
        }
    }

    public class ABMultiValueEntry<T>
    {
        public ABMultiValueEntry(T value, NSString label) { Value = value; Label = label; }

        public T Value { get; private set; }
        public NSString Label { get; private set; }
    }

    public class ABMultiValue<T> : NSObject, IEnumerable<ABMultiValueEntry<T>>
    {
        protected readonly List<ABMultiValueEntry<T>> entries = new List<ABMultiValueEntry<T>>();

        public ABMultiValue(IEnumerable<ABMultiValueEntry<T>> entries) { if (entries != null) this.entries.AddRange(entries); }

        public nint Count { get { return entries.Count; } }

        public IEnumerator<ABMultiValueEntry<T>> GetEnumerator() { return entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ABMutableMultiValue<T> : ABMultiValue<T>
    {
        public ABMutableMultiValue() : base(null) { }

        public bool Add(T value, NSString label) { entries.Add(new ABMultiValueEntry<T>(value, label)); return true; }
    }

    public class ABMutableStringMultiValue : ABMutableMultiValue<string> { }

    public class ABMutableDictionaryMultiValue : ABMutableMultiValue<NSDictionary> { }

    public class PersonAddress
    {
        private readonly NSDictionary dictionary;

        public PersonAddress(NSDictionary dictionary) { this.dictionary = dictionary ?? new NSDictionary(); }

        public string Street { get { return Get(ABPersonAddressKey.Street); } }
        public string City { get { return Get(ABPersonAddressKey.City); } }
        public string State { get { return Get(ABPersonAddressKey.State); } }
        public string Zip { get { return Get(ABPersonAddressKey.Zip); } }
        public string Country { get { return Get(ABPersonAddressKey.Country); } }

        private string Get(NSString key) { var value = dictionary[key]; return value == null ? null : value.ToString(); }
    }

    public class InstantMessageService
    {
        public string ServiceName { get; set; }
        public string Username { get; set; }
    }

    public static class ABPersonAddressKey
    {
        public static readonly NSString Street = new NSString("Street");
        public static readonly NSString City = new NSString("City");
        public static readonly NSString State = new NSString("State");
        public static readonly NSString Zip = new NSString("ZIP");
        public static readonly NSString Country = new NSString("Country");
    }

    public static class ABLabel
    {
        public static readonly NSString Home = new NSString("home");
        public static readonly NSString Work = new NSString("work");
        public static readonly NSString Other = new NSString("other");
    }

    public static class ABPersonPhoneLabel
    {
        public static readonly NSString Mobile = new NSString("mobile");
        public static readonly NSString iPhone = new NSString("iPhone");
        public static readonly NSString Pager = new NSString("pager");
        public static readonly NSString HomeFax = new NSString("home fax");
        public static readonly NSString WorkFax = new NSString("work fax");
    }

    public static class ABPersonRelatedNamesLabel
    {
        public static readonly NSString Spouse = new NSString("spouse");
        public static readonly NSString Friend = new NSString("friend");
        public static readonly NSString Child = new NSString("child");
        public static readonly NSString Assistant = new NSString("assistant");
    }

    public static class ABPersonInstantMessageService
    {
        public static readonly NSString Aim = new NSString("AIM");
        public static readonly NSString Icq = new NSString("ICQ");
        public static readonly NSString Jabber = new NSString("Jabber");
        public static readonly NSString Msn = new NSString("MSN");
        public static readonly NSString Yahoo = new NSString("Yahoo");
    }
}
