/*
 * Reports an error as a numeric code with user and developer messages; ErrorName is looked up from
 * EBillErrorCodes, so code 0 gives "SUCCESS".
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1724:Type names should not match namespaces")]
public class EBillError
{
    public string ErrorName => EBillErrorCodes.ErrorMessage(ErrorCode);

    /// <summary>
    /// Starts at SUCCESS (0).
    /// </summary>
    public int ErrorCode { get; set; } = EBillErrorCodes.SUCCESS;

    public string UserMessage { get; set; }

    public string DeveloperMessage { get; set; }
}
