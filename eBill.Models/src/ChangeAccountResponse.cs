/*
 * Carries only the AuthKey returned when the account is changed.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ChangeAccountResponse
{
    public string AuthKey { get; set; }
}
