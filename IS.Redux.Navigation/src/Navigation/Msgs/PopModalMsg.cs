/*
 * Payload-free navigation message whose type alone signals popping one modal.
 */
namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PopModalMsg : INavMsg
    {
        public PopModalMsg()
        {
        }
    }
}
