namespace eBill.Models
{
    /// <summary>
    /// Implicit values 0 to 3. Inserting a member renumbers the ones after it.
    /// </summary>
    public enum ListingTypes
    {
        Residential,
        Business,
        Government,
        Unspecified,

        // The names the directory search uses for the same values.
        People = Residential,
        All = Unspecified,

        // The names the listing icons use: a private home, and a public body's listing.
        Property = Residential,
        NonResidential = Government
    }
}
