// Stand-in for Xamarin.CommunityToolkit's LayoutState (package Xamarin.CommunityToolkit): the
// states a state layout can show.
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState
    {
        None,
        Loading,
        Saving,
        Success,
        Error,
        Empty
    }
}
