/*
 * Holds directory search data: the city list and its loading flag, a searching flag, and the main
 * and alternate listing results. All values are get-only and set by the constructor.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class DirectorySearchState
    {
        public Lst<CityState> Cities { get; }
        public bool LoadingCities { get; }
        public bool IsSearching { get; }
        public Lst<DirectoryListing> DirectoryListings { get; }
        public Lst<AlternateListing> AlternateListings { get;  }

        /// <summary>
        /// The default state passes empty lists for all three collections and false for both flags.
        /// </summary>
        public DirectorySearchState(Lst<CityState> cities, bool loadingCities, bool isSearching, Lst<DirectoryListing> directoryListings, Lst<AlternateListing> alternateListings)
        {
            Cities = cities;
            LoadingCities = loadingCities;
            IsSearching = isSearching;
            DirectoryListings = directoryListings;
            AlternateListings = alternateListings;
        }
    }

}
