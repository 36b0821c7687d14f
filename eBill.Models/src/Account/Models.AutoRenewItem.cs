/*
 * Describes one prepaid service that can renew automatically; PrepayRenewalDay is null when no day
 * is set.
 */
using Newtonsoft.Json;

namespace eBill.Models.Account
{
    public class AutoRenewItem
    {
        public int ServiceID { get; set; }
        public string Service { get; set; }
        public string Description { get; set; }
        public int? PrepayRenewalDay { get; set; }
        public decimal Price { get; set; }
    }
}
