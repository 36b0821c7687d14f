/*
 * Holds one contact phone number, its type as text and an optional type id.
 */
using Newtonsoft.Json;

namespace eBill.Models.Account
{
    public class ContactPhone
    {
        public string Phone { get; set; }
        public string PhoneType { get; set; }
        public int? PhoneTypeId { get; set; }
    }
}
