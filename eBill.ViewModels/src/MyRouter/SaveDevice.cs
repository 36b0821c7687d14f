/*
 * Saves a router device's whole configuration: its wireless networks, LAN settings, port forwards,
 * DHCP reservations and IP access restrictions. Dispatching Msg makes StartedHandler raise
 * RouterState.SavingDevice, while Handler runs the message through TryRx.TryWithRetry and maps the
 * result to a Succeeded or Failed message. On success the reducer clears SavingDevice and marks
 * LoadingDevices as Loading, and the success RxHandler shows a notification and emits
 * LoadDevices.Msg. On failure the flag is cleared and a RequestErrored message is raised. Request
 * builds a SaveDeviceRequest around a Device and posts it as JSON to myrouter/devices/{id}.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.Models;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using eBill.ViewModels.MyRouter.Wireless;
using eBill.ViewModels.Base;
using MediatR;
using static RaltaTix.Functional.GenExt;

namespace eBill.ViewModels.MyRouter
{
    public static class SaveDevice
    {
        public class Msg : IMsg, IRequest
        {
            public long DeviceId { get; }
            public Lst<WirelessNetwork> Networks { get; }
            public Models.LANSettings LANSettings { get; }
            public Lst<PortMapping> PortForwards { get; }
            public Lst<DHCPReservation> Reservations { get; }
            public Lst<IPAccessRestriction> AccessRestrictions { get; }

            /// <summary>
            /// A default value of new Lst&lt;T&gt;() compiles only because Lst is a value type. The
            /// parameter order differs from the property order: accessRestrictions comes second, so
            /// positional callers must follow this order. lanSettings defaults to null and is
            /// copied into the Device unchanged.
            /// </summary>
            public Msg(
                long deviceId, 
                Lst<IPAccessRestriction> accessRestrictions = new Lst<IPAccessRestriction>(),
                Lst<WirelessNetwork> networks = new Lst<WirelessNetwork>(),
                Models.LANSettings lanSettings = null, 
                Lst<PortMapping> portForwards = new Lst<PortMapping>(),
                Lst<DHCPReservation> reservations = new Lst<DHCPReservation>())
            {
                this.DeviceId = deviceId;
                this.AccessRestrictions = accessRestrictions;
                this.Networks = networks;
                this.LANSettings = lanSettings;
                this.PortForwards = portForwards;
                this.Reservations = reservations;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(i => i.RouterState.SavingDevice, true);
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                this.TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return
                    msgs
                        .OfType<Msg>()
                        .Select(msg =>
                            this.TryRx.TryWithRetry(msg)
                                .MapT(_ => (IMsg) new Succeeded.Msg())
                                .IfErrorT(ex => new Failed.Msg(ex) as IMsg)
                        )
                        .Switch();
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                
            }

            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Succeeded.Msg msg)
                {
                    // Setting LoadingDevices to Loading here matches the LoadDevices.Msg that the
                    // RxHandler below emits for the same success.
                    return 
                        current
                            .With(i => i.RouterState.SavingDevice, false)
                            .With(i => i.RouterState.LoadingDevices, LoadState.Loading);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages Alerter { get; }

                public RxHandler(IDisplayMessages alerter)
                {
                    this.Alerter = alerter;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs
                            .OfType<Msg>()
                            .Select(msg =>
                            {
                                // Notify runs as a side effect inside Select, so it fires once for
                                // each Succeeded.Msg that reaches this subscription.
                                this.Alerter.Notify("Successfully saved device.", NotificationState.Success, 6);
                                return new LoadDevices.Msg() as IMsg;
                            });
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Only the saving flag is reset; LoadingDevices is left alone because no
                    // reload follows a failure.
                    return current.With(i => i.RouterState.SavingDevice, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs
                            .OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to update device information."));
                }
            }
        }

        public class Request : AsyncRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }

            public Request(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            protected override Task Handle(Msg request, CancellationToken cancellationToken)
            {
                // The body is the SaveDeviceRequest built by ApplyToDevice, and the path ends in
                // the device ID with no further segment.
                return
                    this.HttpSettings.GetAuthenticatedRequest()
                        .AppendPathSegments("myrouter", "devices", $"{request.DeviceId}")
                        .WithJsonContent()
                        .PostJsonAsync(ApplyToDevice(request), cancellationToken);
            }

            /// <summary>
            /// Each Lst is turned into a list for the Device. LANSettings is assigned by reference
            /// and may be null when the caller left it out.
            /// </summary>
            private SaveDeviceRequest ApplyToDevice(Msg request)
            {
                var device =
                    new Device()
                    {
                        DeviceID = request.DeviceId,
                        WirelessNetworks = request.Networks.ToList(),
                        LANSettings = request.LANSettings,
                        PortMappings = request.PortForwards.ToList(),
                        DHCPReservations = request.Reservations.ToList(),
                        IPAccessRestrictions = request.AccessRestrictions.ToList()
                    };

                return
                    new SaveDeviceRequest()
                    {
                        Device = device
                    };
            }
        }
    }
}
