/*
 * Payload-free navigation message whose type alone signals popping one popup.
 */
namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PopPopupMsg : INavMsg
    {
        public PopPopupMsg()
        {
        }
    }
}
