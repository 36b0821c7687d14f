/*
 * Wraps one WirelessNetwork as an editable view model. SSID, Password, Mode and Channel become
 * TracerProperty values seeded from the model, and flags read from the selected mode tell the view
 * which fields apply. SSID must not be blank, and Password is checked again whenever either the
 * password or the mode changes. HasErrors and HasChanges combine the four properties, and
 * ToWirelessNetwork copies their current values into a new model. Each property and subscription
 * is added to Disposables, which Dispose releases together.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Linq;
using System.Reactive.Disposables;
using RaltaTix.Functional;
using eBill.Models;
using eBill.ViewModels.AutoPay;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.Wireless
{
    public class NetworkWrapper : IErrorItem, IReduxVM, IDisposable
    {
        public CompositeDisposable Disposables { get; }
        public ReadOnlyReactiveProperty<bool> HasErrors { get; }
        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public WifiType Type { get; }
        public string WifiName { get; }
        public ReadOnlyReactiveProperty<bool> RequiresPassword { get; }
        public ReadOnlyReactiveProperty<bool> RequiresSSID { get; }
        public ReadOnlyReactiveProperty<bool> RequiresChannel { get; }

        public TracerProperty<string> SSID { get; }
        public TracerProperty<string> Password { get; }
        public TracerProperty<WirelessProfile> Mode { get; }
        public Lst<WirelessProfile> Modes { get; }

        public TracerProperty<ChannelWrapper> Channel { get; }
        public Lst<ChannelWrapper> AvailableChannels { get; }

        public NetworkWrapper(WirelessNetwork network)
        {
            Disposables = new CompositeDisposable();

            this.Type = network.Type;
            this.WifiName = network.WifiName;
            // First throws if no profile in network.Modes has an ID equal to network.Mode, so the
            // model's current mode must be one of its listed modes.
            this.Mode =
                TracerProperty
                    .Create
                    (
                        network.Modes
                            .First(m => m.ID == network.Mode)
                    )
                    .AddTo(Disposables);
            // These three flags come from Mode.Data, so they follow each change of the selected
            // mode.
            this.RequiresPassword =
                Mode.Data
                    .Select(m => m.RequiresPassword)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
            this.RequiresChannel =
                Mode.Data
                    .Select(m => m.RequiresChannel)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
            this.RequiresSSID =
                Mode.Data
                    .Select(m => m.RequiresSSID)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
            this.Modes =
                network.Modes
                    .Freeze();

            this.SSID =
                TracerProperty
                    .Create(network.SSID)
                    .SetValidateNotifyError(ssid =>
                    {
                        if (string.IsNullOrWhiteSpace(ssid))
                        {
                            return "Must have an SSID";
                        }

                        return null;
                        
                    })
                    .AddTo(Disposables);
            
            // CombineLatest reruns the check whenever the password or the mode changes. No error
            // is returned while RequiresPassword is false. Otherwise a blank value gives the
            // required message, "abc1234" (7 characters) gives the length message, and "abc12345"
            // passes.
            this.Password =
                TracerProperty
                    .Create(network.Password)
                    .SetValidateNotifyError(passwordObservable =>
                        passwordObservable
                            .CombineLatest(Mode.Data, (password, mode) =>
                            {
                                if (!this.RequiresPassword.Value)
                                {
                                    return null;
                                }

                                if (string.IsNullOrWhiteSpace(password))
                                {
                                    return "A password is required.";
                                }


                                if (password.Length >= 8)
                                {
                                    return null;
                                }

                                return "Passwords must be 8 characters in length.";
                            })
                    )
                    .AddTo(Disposables);

            // ChannelWrapper shows channel 0 as "Auto", so the automatic setting can be picked
            // from AvailableChannels like any other channel.
            this.Channel =
                TracerProperty
                    .Create(new ChannelWrapper(network.Channel))
                    .AddTo(Disposables);
            this.AvailableChannels =
                network.AvailableChannels
                    .Select(x => new ChannelWrapper(x))
                    .Freeze();

            // HasErrors and HasChanges cover the same four properties that ToWirelessNetwork reads
            // back.
            this.HasErrors =
                Channel.CombineErrors(Mode, Password, SSID)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
            this.HasChanges =
                TracerProperty.CombineChanges(Channel, Mode, Password, SSID)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
        }

        /// <summary>
        /// Only channel, mode ID, SSID, password and type are copied; WifiName, Modes and
        /// AvailableChannels are not put into the new model. Channel.Data.Value.Value is the plain
        /// int held by the selected ChannelWrapper.
        /// </summary>
        public WirelessNetwork ToWirelessNetwork()
        {
            return
                new WirelessNetwork()
                {
                    Channel = Channel.Data.Value.Value,
                    Mode = this.Mode.Data.Value.ID,
                    SSID = this.SSID.Data.Value,
                    Password = this.Password.Data.Value,
                    Type = this.Type
                };
        }

        public void Dispose()
        {
            this.Disposables.Dispose();
        }

        public override string ToString()
        {
            return this.WifiName;
        }
    }

    public class ChannelWrapper : IntWrapper
    {
        /// <summary>
        /// Name returns the ToString text, so bindings show "Auto" for 0 and the base text
        /// otherwise.
        /// </summary>
        public string Name => this.ToString();

        /// <summary>
        /// IntWrapper holds an int, so the long channel number is cast down.
        /// </summary>
        public ChannelWrapper(long value) : base((int)value)
        {
        }

        public override string ToString()
        {
            //If we are on automatic mode
            if (this.Value == 0) return "Auto";

            return base.ToString();
        }
    }
}
