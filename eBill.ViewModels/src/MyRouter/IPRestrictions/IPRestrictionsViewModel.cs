/*
 * Shows and edits the IP access restrictions of the selected router device. The device comes from
 * combining the selected ID with the loaded device list. Each time a device is emitted, its
 * restrictions are wrapped in a new EditableList. The load state, the list's change and error
 * streams, and the load flags together decide whether add, delete and save can run. Save sends the
 * device ID and the unwrapped restrictions as a SaveDevice message. Restrictions created on the
 * add screen arrive as AddIPAccessRestriction messages on the store and are appended on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.IPRestrictions
{
	public class IPRestrictionsViewModel : BaseReduxVM
	{
		public ReadOnlyReactiveProperty<LoadState> State { get; }

		public IReadOnlyReactiveProperty<EditableList<IPRestrictionWrapper>> Restrictions => _Restrictions;

		public ReadOnlyReactiveProperty<bool> IPRestrictionsAreDuringRange { get; }

		public ReadOnlyReactiveProperty<bool> HasChanges { get; }

		private ReactiveProperty<EditableList<IPRestrictionWrapper>> _Restrictions { get; }

		public ReactiveCommand SaveCommand { get; }

		public ReactiveCommand AddNewItemCommand { get; }

		public ReactiveCommand<IPRestrictionWrapper> DeleteItemCommand { get; }

		public IPRestrictionsViewModel(IStore<AppState> store) : base(store)
		{
			// FirstOrDefault gives null when the selected ID is not among the loaded devices; those
			// nulls are skipped so the selectors below can read d without a null check.
			var device = Observable.CombineLatest(Store.Project(i => i.RouterState.SelectedDevice),
												  Store.Project(i => i.RouterState.Devices),
												  (selected, devices) => devices.FirstOrDefault(d => d.DeviceID == selected))
									.Where(d => d != null);

			// The device ID is held as a property so SaveCommand can read the current ID
			// synchronously through Value.
			var deviceId = device.Select(d => d.DeviceID)
								 .ToReadOnlyReactivePropertySlim();

			// Saving takes precedence over loading. For example, saving=true with loading=Loaded
			// gives SecondaryLoading; otherwise the state mirrors LoadingDevices. The value is
			// Loading until both sources have emitted.
			State = Observable.CombineLatest(Store.Project(i => i.RouterState.SavingDevice),
											 Store.Project(i => i.RouterState.LoadingDevices),
											 (saving, loading) => saving
																	  ? LoadState.SecondaryLoading
																	  : loading)
							  .ToReadOnlyReactiveProperty(LoadState.Loading)
							  .AddTo(Disposables);

			IPRestrictionsAreDuringRange = device.Select(i => i.IPRestrictionsAreDuringRange)
												 .ToReadOnlyReactiveProperty()
												 .AddTo(Disposables);

			// Every device emission builds a fresh list from d.IPAccessRestrictions, so a
			// re-emitted device replaces the current list and any unsaved local edits are lost.
			_Restrictions = device.Select(d => new EditableList<IPRestrictionWrapper>(d.IPAccessRestrictions.Select(x => new IPRestrictionWrapper(x))))
								  .DisposePreviousValue()
								  .ToReactiveProperty()
								  .AddTo(Disposables);

			// HasChanges follows the HasChanges stream of each list as it is created.
			HasChanges = _Restrictions.SelectMany(i => i.HasChanges)
									  .ToReadOnlyReactiveProperty()
									  .AddTo(Disposables);

			AddNewItemCommand = this.CreateCommand(() => new ShowAddIPRestriction.Msg(), State.Select(state => state == LoadState.Loaded));

			// Removing an item changes only the local list; nothing is persisted until SaveCommand
			// runs.
			DeleteItemCommand = State.Select(state => state == LoadState.Loaded)
									 .ToReactiveCommand<IPRestrictionWrapper>()
									 .WithSubscribe(wrapper => _Restrictions.Value.Remove(wrapper))
									 .AddTo(Disposables);

			SaveCommand = this.CreateCommand(() =>
										{
											// The ID used is the last one seen from the device
											// stream, and each wrapper is converted back to a
											// plain restriction.
											var id = deviceId.Value;
											var restrictions = Restrictions.Value.Items
																		   .Map(item => item.ToRestriction());

											return new SaveDevice.Msg(id, restrictions);
										},
										Observable.CombineLatest(_Restrictions.Select(n => n?.HasErrors.Select(i => i))
																			  .SelectMany(i => i),
																 State,
																 HasChanges,
																 (errored, loading, hasChanges) => !errored
																									   && loading == LoadState.Loaded
																									   && hasChanges));

			// The add screen's reducer does not store the new restriction, so this subscription is
			// how it reaches the list. The append is marshalled onto the UI dispatcher before it
			// runs.
			store.Msgs
				 .OfType<AddIPAccessRestriction.Msg>()
				 .ObserveOnUIDispatcher()
				 .Subscribe(msg => Restrictions.Value.Add(new IPRestrictionWrapper(msg.Restriction)))
				 .AddTo(Disposables);
		}
	}
}
