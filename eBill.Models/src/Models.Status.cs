/*
 * Two states, where Pending is 0, the default, and Resolved is 1.
 */
namespace eBill.Models
{
    public enum Status
    {
        Pending,
        Resolved
    }
}
