/*
 * Holds the company's phone, fax, postal address and email, each as a plain string.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CompanyContact
{
    public string PhoneNumber { get; set; }

    public string FaxNumber { get; set; }

    public string Address { get; set; }

    public string EmailAddress { get; set; }
}
