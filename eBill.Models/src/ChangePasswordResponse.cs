/*
 * Carries only the AuthKey returned after a password change.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ChangePasswordResponse
{
    public string AuthKey { get; set; }
}
