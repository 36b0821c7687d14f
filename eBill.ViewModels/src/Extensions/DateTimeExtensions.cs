using System;

namespace eBill.ViewModels.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// A card expires at the end of its expiry month, so it stays valid throughout that month.
        /// </summary>
        public static bool IsExpired(this DateTime expiry) =>
            new DateTime(expiry.Year, expiry.Month, 1).AddMonths(1) <= DateTime.Today;

        /// <summary> No date (a bank account) never expires. </summary>
        public static bool IsExpired(this DateTime? expiry) => expiry.HasValue && expiry.Value.IsExpired();
    }
}
