/*
 * Describes a prepaid service on the account with its price and optional start, end and renewal
 * dates.
 */
using System;

namespace eBill.Models.Account
{
    public class PrepaidPlanItem
    {
        public int ServiceID { get; set; }
        public string Service { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public DateTimeOffset? RenewDate { get; set; }

        /// <summary>
        /// True when this item is chosen for automatic renewal.
        /// </summary>
        public bool SelectedForAutoRenew { get; set; }
    }
}
