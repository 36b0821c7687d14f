using System;

namespace eBill.Models;

/// <summary>
/// Object that is used to determine the page that we are searching for and  its name in its string format 
/// </summary>
public class CustomMessagePage
{
    /// <summary>
    /// eBillPageID foreign key that does a look up for a specific page on the website
    /// </summary>
    public CustomMessageLocation EBillPageID { get; set; }

    /// <summary>
    /// The name of the page in string format
    /// </summary>
    public string Name { get; set; }
}
