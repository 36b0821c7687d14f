/*
 * Opens the LAN hosts screen for a device. The handler records the device ID as the selected
 * device and replaces pending navigation messages with a push of LANHostsViewModel from the app
 * root, all in one state update.
 */
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.LANHosts
{
	public static class ShowLANHosts
	{
		public class Msg : IMsg
		{
			public long DeviceID { get; }

			public Msg(long deviceID)
			{
				DeviceID = deviceID;
			}
		}

		public class Handler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg) =>
				current.With(i => i.RouterState.SelectedDevice, msg.DeviceID)
					   .With(i => i.NavMsgs,
							 List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(LANHostsViewModel), true)));
		}
	}
}
