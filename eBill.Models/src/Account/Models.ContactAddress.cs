/*
 * Holds one contact's postal address as plain strings, with the state kept as an abbreviation.
 */
using Newtonsoft.Json;

namespace eBill.Models.Account
{
    public class ContactAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string StateAbbreviation { get; set; }
        public string PostalCode { get; set; }
    }
}
