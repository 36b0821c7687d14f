/*
 * App state contract that exposes its navigation messages as an Lst of INavMsg.
 */
using RaltaTix.Functional;
using IS.Redux.Navigation.Navigation;


namespace IS.Redux.Navigation
{
	public interface IAppState
	{
		Lst<INavMsg> NavMsgs { get; }
	}
}
