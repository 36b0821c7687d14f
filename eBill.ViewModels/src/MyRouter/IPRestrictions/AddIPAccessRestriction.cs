/*
 * A form for creating one IP access restriction. The view model exposes the editable fields of a
 * wrapper built around a new, empty restriction, and its add command builds a Msg from that
 * wrapper. The reducer for the Msg only changes navigation. The list screen,
 * IPRestrictionsViewModel, watches the store's message stream for the same Msg and appends the
 * restriction to its own list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.IPRestrictions
{
	public static class AddIPAccessRestriction
	{
		public class Msg : IMsg
		{
			public IPAccessRestriction Restriction { get; }

			public Msg(IPAccessRestriction restriction)
			{
				Restriction = restriction;
			}
		}

		public class Handler : IMsgHandler<Msg, AppState>
		{
			/// <summary>
			/// NavMsgs is replaced with a one-item list holding a pop from the app root, which
			/// closes the form; the restriction carried by the message is not written into AppState
			/// here.
			/// </summary>
			public AppState Handle(AppState current, Msg msg) =>
				current.With(i => i.NavMsgs, List<INavMsg>(new PopMsg(current.AppConfigurationState.AppRoot)));
		}
	}

	public class AddIPAccessRestrictionViewModel : BaseReduxVM
	{
		public TracerProperty<bool> Sunday { get; }

		public TracerProperty<bool> Monday { get; }

		public TracerProperty<bool> Tuesday { get; }

		public TracerProperty<bool> Wednesday { get; }

		public TracerProperty<bool> Thursday { get; }

		public TracerProperty<bool> Friday { get; }

		public TracerProperty<bool> Saturday { get; }

		public TracerProperty<string> MACAddress { get; }

		public TracerProperty<TimeSpan> StartTime { get; }

		public TracerProperty<TimeSpan> EndTime { get; }

		public ReactiveCommand AddCommand { get; }

		public IPRestrictionWrapper Wrapper { get; }

		public AddIPAccessRestrictionViewModel(IStore<AppState> store) : base(store)
		{
			// The wrapper holds the form's editable state, and ToRestriction later reads it to
			// build the restriction that is sent.
			Wrapper = new IPRestrictionWrapper(new IPAccessRestriction());

			// The form's fields come from the wrapper rather than being created here, so the view
			// edits the values that ToRestriction reads.
			Sunday = Wrapper.Sunday;
			Monday = Wrapper.Monday;
			Tuesday = Wrapper.Tuesday;
			Wednesday = Wrapper.Wednesday;
			Thursday = Wrapper.Thursday;
			Friday = Wrapper.Friday;
			Saturday = Wrapper.Saturday;
			MACAddress = Wrapper.MACAddress;
			StartTime = Wrapper.StartTime;
			EndTime = Wrapper.EndTime;

			// Whether the command can run follows the inverse of the wrapper's HasErrors. The
			// message is built when the command runs, so it carries the values at that moment.
			AddCommand = this.CreateCommand(() => new AddIPAccessRestriction.Msg(Wrapper.ToRestriction()), Wrapper.HasErrors.Inverse());
		}

		public override void Dispose()
		{
			// This view model created the wrapper, so it disposes it before the base disposal
			// runs.
			Wrapper.Dispose();
			base.Dispose();
		}
	}
}
