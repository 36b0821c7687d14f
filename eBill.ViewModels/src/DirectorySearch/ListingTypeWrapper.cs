/*
 * Wraps a ListingTypes value for the category picker, showing its enum name, or "All Categories"
 * for All.
 */
using eBill.Models;

namespace eBill.ViewModels.DirectorySearch
{
	public class ListingTypeWrapper
	{
		public ListingTypes ListingType { get; }

		public string FormattedType => ToString();

		public ListingTypeWrapper(ListingTypes listingType)
		{
			ListingType = listingType;
		}

		public override string ToString()
		{
			return ListingType != ListingTypes.All ? ListingType.ToString() : "All Categories";
		}
	}
}
