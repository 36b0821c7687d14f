/*
 * Defines the message that carries a new port mapping from the add-port-forward page, the handler
 * the store runs for it, and the view model that edits that mapping. The view model wraps a fresh
 * TCP mapping in a PortWrapper and re-exposes the wrapper's properties for binding. Its AddCommand
 * turns the wrapper back into a PortMapping inside an AddPortForward.Msg. The handler only
 * navigates back, so the mapping reaches the port list through PortForwardViewModel, which watches
 * the store's message stream for this message.
 */
using eBill.Models;
using static eBill.Models.MyRouterSettings;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using IS.Redux.Navigation.Navigation.Transitions;
using Reactive.Bindings;
using System;
using System.Linq.Expressions;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;
using static Reactive.Bindings.Extensions.InverseObservableExtensions;
using static System.Reactive.Linq.Observable;

namespace eBill.ViewModels.MyRouter.PortForwarding
{
    public static class AddPortForward
    {
        public class Msg : IMsg
        {
            public PortMapping Mapping { get; }

            public Msg(PortMapping mapping) => Mapping = mapping;
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// Replaces NavMsgs with a one-element list holding a PopMsg for the configured app
            /// root; msg.Mapping is not read here.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) => current.With(i => i.NavMsgs,
                                                                              List<INavMsg>(new PopMsg(current.AppConfigurationState.AppRoot)));
        }
    }

    public class AddPortForwardViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<Guid> ID { get; }

        public ReadOnlyReactiveProperty<Lst<InternetApplication>> Applications { get; }

        public ReadOnlyReactiveProperty<bool> CanDelete { get; }

        public ReactiveProperty<InternetApplication> ApplicationPort { get; }

        public TracerProperty<long?> ExternalPort { get; }

        public TracerProperty<long?> InternalPort { get; }

        public TracerProperty<string> IPAddress { get; }

        public TracerProperty<bool> Enabled { get; }

        public TracerProperty<TransportType> TransportType { get; }

        public ReactiveCommand AddCommand { get; }

        private PortWrapper Wrapper { get; }

        public AddPortForwardViewModel(IStore<AppState> store) : base(store)
        {
            // Starts from a mapping with IsTCP set, so the transport defaults to TCP; the wrapper
            // reads the application list from the store projection.
            Wrapper = new PortWrapper(new PortMapping { IsTCP = true },
                                      Store.Project(i => i.RouterState.Applications),
                                      false);


            ID = Wrapper.ID;
            Applications = Wrapper.Applications;
            CanDelete = Wrapper.CanDelete;
            ApplicationPort = Wrapper.ApplicationPort;
            ExternalPort = Wrapper.ExternalPort;
            InternalPort = Wrapper.InternalPort;
            IPAddress = Wrapper.IPAddress;
            Enabled = Wrapper.Enabled;
            TransportType = Wrapper.TransportType;

            // Enabled only while the wrapper reports no errors; the mapping is read from the
            // wrapper when the command runs, not when the command is created.
            AddCommand = this.CreateCommand(() => new AddPortForward.Msg(mapping: Wrapper.ToPortMapping()), Wrapper.HasErrors.Inverse());
        }

        public override void Dispose()
        {
            // The wrapper is created in this view model, so it is disposed here before the base
            // cleanup.
            Wrapper.Dispose();

            base.Dispose();
        }
    }
}
