/*
 * Payload-free navigation message whose type alone signals popping all popups.
 */
namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PopAllPopupMsg : INavMsg
    {
        public PopAllPopupMsg()
        {
        }
    }
}
