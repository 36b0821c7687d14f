using eBill.Models.Alerts;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// AutoPay enrollment state plus the days and methods a customer may choose from.
/// </summary>
[SuppressMessage("Design", "CA1002:Do not expose generic lists")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class AutoPayDetailsResponse
{
    /// <summary>
    /// User-consumable details about the result of the request
    /// </summary>
    public List<AlertMessage> Messages { get; set; }

    /// <summary>
    /// True when the account currently has AutoPay set up.
    /// </summary>
    public bool IsAutoPayEnabled { get; set; }

    /// <summary>
    /// Null when no AutoPay day is set, so a day of the month is only present with enrollment.
    /// </summary>
    public int? CurrentAutoPayDay { get; set; }

    /// <summary>
    /// The payment methods that the customer may enroll in AutoPay with
    /// </summary>
    public PaymentMethods AvailablePaymentMethods { get; set; }

    /// <summary>
    /// The days of the month when the customer may be draw from their ACH (bank) account when using AutoPay
    /// </summary>
    public int[] AvailableACHDrawDays { get; set; }

    /// <summary>
    /// The days of the month when the customer may be charged on their credit card for payment when using AutoPay
    /// </summary>
    public int[] AvailableCardChargeDays { get; set; }

    /// <summary>
    /// The default ACH draw date that should be shown to the customer in the UI, if necessary.
    /// </summary>
    public int DefaultACHDay { get; set; }

    /// <summary>
    /// The default Credit Card draw date that should be shown to the customer in the UI, if necessary.
    /// </summary>
    public int DefaultCCDay { get; set; }
}
