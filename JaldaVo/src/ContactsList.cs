using System;
using System.Collections.Generic;

namespace JaldaVo
{
    /// <summary>
    /// The local contact history of the mail dialogs. UpdateContacts of MCSendMailWnd and
    /// MCOneSendMailWnd writes it to the settings list "Contacts": one item per address (ML)
    /// with the name (C) and the language (L). A contact reads "Name &lt;address&gt;", or the
    /// address alone when there is no name.
    /// </summary>
    internal class ContactsList
    {
        private Dictionary<string, string> _contacts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ContactsList()
        {
            SLSettingsList list = new SLSettingsList("", "Contacts", "ML", "i");
            foreach (KeyValuePair<string, List<string>> item in list.GetList(new string[] { "C" }))
            {
                _contacts[item.Key] = item.Value[0];
            }
        }

        private static string GetContact(string sMailAdress, string sName)
        {
            if (string.IsNullOrEmpty(sName))
            {
                return sMailAdress;
            }
            return sName + " <" + sMailAdress + ">";
        }

        /// <summary>
        /// The contacts whose address or name starts with sSearch, ignoring case, sorted.
        /// </summary>
        public List<string> FindContacts(string sSearch)
        {
            List<string> lstFound = new List<string>();
            foreach (KeyValuePair<string, string> contact in _contacts)
            {
                if (contact.Key.StartsWith(sSearch, StringComparison.OrdinalIgnoreCase) || contact.Value.StartsWith(sSearch, StringComparison.OrdinalIgnoreCase))
                {
                    lstFound.Add(GetContact(contact.Key, contact.Value));
                }
            }
            lstFound.Sort();
            return lstFound;
        }

        /// <summary>
        /// True when sMailContact is a local contact, given as FindContacts lists it or as its
        /// address; sMailAdress is then its address.
        /// </summary>
        public bool GetMailAdrFromContact(string sMailContact, out string sMailAdress)
        {
            sMailAdress = "";
            foreach (KeyValuePair<string, string> contact in _contacts)
            {
                if (string.Equals(sMailContact, contact.Key, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(sMailContact, GetContact(contact.Key, contact.Value), StringComparison.OrdinalIgnoreCase))
                {
                    sMailAdress = contact.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the contact from the history and from the stored list.
        /// </summary>
        public void DeleteContact(string sMailContact)
        {
            string sMailAdress;
            if (GetMailAdrFromContact(sMailContact, out sMailAdress))
            {
                _contacts.Remove(sMailAdress);
                SLSettingsList list = new SLSettingsList("", "Contacts", "ML", "i");
                list.RemoveListElement(sMailAdress);
            }
        }
    }
}
