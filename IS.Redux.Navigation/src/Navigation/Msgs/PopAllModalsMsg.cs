/*
 * Payload-free navigation message whose type alone signals popping all modals.
 */
namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PopAllModalsMsg : INavMsg
    {
        public PopAllModalsMsg()
        {
        }
    }
}
