using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Wraps the saved payment methods.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PaymentMethodsResponse
{
    /// <summary>
    /// The payment methods available for payment.
    /// </summary>
    public PaymentMethods PaymentMethods { get; set; }
}
