/*
 * Wraps one router port-forwarding rule as reactive properties that a view can edit, validates
 * them, and reports combined error and change flags, then turns the edited values back into a
 * PortMapping. Every subscription the wrapper creates goes into Disposables, so calling Dispose
 * releases them all. Two Redux handlers move the app to the add-rule screen and to the
 * port-forwarding screen by replacing the state's navigation messages with a single push.
 */
using eBill.Models;
using static eBill.Models.MyRouterSettings;
using RaltaTix.Functional;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using eBill.ViewModels.Utilities;
using eBill.ViewModels.Extensions;
using IS.Redux.Navigation;
using Navigation = IS.Redux.Navigation.Navigation;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.PortForwarding
{
    public class PortWrapper : IErrorItem, IReduxVM, IDisposable
    {
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public ReadOnlyReactiveProperty<bool> HasErrors { get; }
        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public ReadOnlyReactiveProperty<Guid> ID { get; }
        public ReadOnlyReactiveProperty<Lst<InternetApplication>> Applications { get; }
        public ReadOnlyReactiveProperty<bool> CanDelete { get; }

        public ReactiveProperty<InternetApplication> ApplicationPort { get; }

        public TracerProperty<long?> ExternalPort { get; }
        public TracerProperty<long?> InternalPort { get; }
        public TracerProperty<string> IPAddress { get; }
        public TracerProperty<bool> Enabled { get; }
        public TracerProperty<TransportType> TransportType { get; }

        public PortWrapper(PortMapping port, IObservable<Lst<InternetApplication>> apps, bool canDelete = true)
        {
            // The ID is a new Guid for each wrapper and is not taken from the mapping, so two
            // wrappers built from the same mapping get different IDs.
            ID = Observable.Return(Guid.NewGuid()).ToReadOnlyReactiveProperty().AddTo(Disposables);
            Applications = apps.ToReadOnlyReactiveProperty().AddTo(Disposables);
            // Observable.Never never emits, so CanDelete keeps the constructor argument for its
            // whole lifetime.
            CanDelete = Observable.Never<bool>().ToReadOnlyReactiveProperty(canDelete).AddTo(Disposables);
            // The starting application is the first one whose Port equals the mapping's external
            // port; if none matches, FirstOrDefault leaves the selection null.
            ApplicationPort = new ReactiveProperty<InternetApplication>(Applications.Value.FirstOrDefault(x => x.Port == port.ExternalPort)).AddTo(Disposables);
            // Choosing an application copies its Port into this field, and a null selection gives
            // null. Skip drops anything emitted in the first 500 ms, so the selection replayed
            // from the constructor does not overwrite the stored port. A null port fails the range
            // check and shows the range error.
            ExternalPort = ApplicationPort
                .Select(p => p?.Port)
                .Skip(TimeSpan.FromMilliseconds(500))
                .ToTracerProperty(port.ExternalPort)
                .SetValidateNotifyError(number => number >= 0 && number <= 65535 ? null : "Range: 0-65535")
                .AddTo(Disposables);
            // Fed by the same selection, so choosing an application later makes the internal and
            // external ports equal, even if the stored mapping had them different.
            InternalPort = ApplicationPort
                .Select(p => p?.Port)
                .Skip(TimeSpan.FromMilliseconds(500))
                .ToTracerProperty(port.InternalPort)
                .SetValidateNotifyError(number => number >= 0 && number <= 65535 ? null : "Range: 0-65535")
                .AddTo(Disposables);
            IPAddress = TracerProperty.Create(port.InternalClient)
                .SetValidateNotifyError(address => !address.IsIpAddress() ? $"Must have an IP Address of the format 123.4.56.789" : null)
                .AddTo(Disposables);
            Enabled = TracerProperty.Create(port.Enabled).AddTo(Disposables);
            TransportType = TracerProperty.Create(port.IsTCP ? MyRouter.PortForwarding.TransportType.TCP : MyRouter.PortForwarding.TransportType.UDP).AddTo(Disposables);
            // Both flags read false until the combined streams emit.
            HasErrors = InternalPort.CombineErrors(ExternalPort, IPAddress, Enabled, TransportType)
                 .ToReadOnlyReactiveProperty(false)
                 .AddTo(Disposables);

            HasChanges = InternalPort.CombineChanges(ExternalPort, IPAddress, Enabled, TransportType)
                .ToReadOnlyReactiveProperty(false)
                .AddTo(Disposables);
        }

        public void Dispose() => Disposables.Dispose();

        /// <summary>
        /// Both ports must be non-null here, because calling .Value on an empty long? throws
        /// InvalidOperationException; the validators already report a null port as an error.
        /// </summary>
        public PortMapping ToPortMapping()
        {
            return new PortMapping
            {
                Enabled = Enabled.Data.Value,
                ExternalPort = ExternalPort.Data.Value.Value,
                InternalPort = InternalPort.Data.Value.Value,
                InternalClient = IPAddress.Data.Value,
                IsTCP = TransportType.Data.Value == MyRouter.PortForwarding.TransportType.TCP
            };
        }
    }
    public static class ShowAddPortForward
    {
        public class Msg : RaltaTix.Redux.IMsg
        {
        }
        public class Handler : RaltaTix.Redux.IMsgHandler<ShowAddPortForward.Msg, ReduxStates.AppState>
        {
            /// <summary>
            /// The handler discards any pending navigation messages and keeps only a push of
            /// AddPortForwardViewModel onto the app root.
            /// </summary>
            public ReduxStates.AppState Handle(ReduxStates.AppState current, ShowAddPortForward.Msg msg) =>
            current.With(i => i.NavMsgs, List<Navigation.INavMsg>(new Navigation.Msgs.PushMsg(current.AppConfigurationState.AppRoot, typeof(AddPortForwardViewModel), true)));
        }
    }

    public static class ShowPortForwarding
    {
        public class Msg : RaltaTix.Redux.IMsg
        {
            public long DeviceID { get; }

            public Msg(long deviceID)
            {
                DeviceID = deviceID;
            }
        }
        public class Handler : RaltaTix.Redux.IMsgHandler<ShowPortForwarding.Msg, ReduxStates.AppState>
        {
            /// <summary>
            /// The selected device and the navigation push are both set on the one returned state,
            /// and the device ID is stored before the push is built.
            /// </summary>
            public ReduxStates.AppState Handle(ReduxStates.AppState current, ShowPortForwarding.Msg msg) =>
            current.With(i => i.RouterState.SelectedDevice, msg.DeviceID)
            .With(i => i.NavMsgs, List<Navigation.INavMsg>(new Navigation.Msgs.PushMsg(current.AppConfigurationState.AppRoot, typeof(PortForwardViewModel), true)));
        }
    }
}
