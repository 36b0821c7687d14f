using eBill.Models.Account;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// All contacts on the account, active and inactive alike, so filtering is up to the client.
/// </summary>
[SuppressMessage("Design", "CA1002:Do not expose generic lists")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ContactListResponse
{
    /// <summary>
    /// The contacts known for the account, both active and inactive.
    /// </summary>
    public List<AccountContact> AccountContacts { get; set; }
}
