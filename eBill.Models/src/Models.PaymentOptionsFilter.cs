/*
 * Selects which payment options to show; BillPay is another name for Payment.
 */
namespace eBill.Models
{
    public enum PaymentOptionsFilter
    {
        Payment,
        Recurring,
        Manage,
        BillPay = Payment
    }
}
