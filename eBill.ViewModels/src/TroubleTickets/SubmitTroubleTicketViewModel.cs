/*
 * Backs the trouble-ticket submission form. Loading flags and the service list are read from the
 * store. Contact name and phone are seeded from the current account and its contacts but stay
 * editable, while notes are plain user input. Each of these three fields has a validation rule,
 * and the submit command is gated on their errors. Commands dispatch messages to reload services,
 * submit a ticket and open the ticket list, and a successful submit clears the notes and the
 * selected services.
 */
using System;
using System.Linq;
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Linq;
using IS.Redux.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static eBill.ViewModels.Extensions.ReactivePropertyExtensions;
using static RaltaTix.Redux.StoreExtensions;
using System.Collections.ObjectModel;

namespace eBill.ViewModels.TroubleTickets
{
    public class SubmitTroubleTicketViewModel : BaseReduxVM
    {
        public IReadOnlyReactiveProperty<bool> IsLoadingServices { get; }
        public IReadOnlyReactiveProperty<bool> IsSubmittingTicket { get; }

        public IReadOnlyReactiveProperty<Lst<Service>> Services { get; }
        /// <summary>
        /// Filled by the view's multi-select. Items are cast to Service on submit, so anything else
        /// placed here makes the cast throw.
        /// </summary>
        public ObservableCollection<object> SelectedServices { get; } = new ObservableCollection<object>();

        public ReactiveProperty<string> ContactName { get; }
        public ReactiveProperty<string> ContactPhone { get; }
        public ReactiveProperty<string> Notes { get; }

        public ReactiveCommand RefreshServicesCommand { get; }
        public ReactiveCommand SubmitTroubleTicketCommand { get; }
        public ReactiveCommand ViewSubmittedTicketsCommand { get; }

        public SubmitTroubleTicketViewModel(IStore<AppState> store)
            : base(store, CustomMessageLocation.SubmitTroubleTicket)
        {
            IsLoadingServices = Store.Project(i => i.TroubleTicketState.IsLoadingServices)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            IsSubmittingTicket = Store.Project(i => i.TroubleTicketState.IsSubmittingTicket)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            Services = Store.Project(i => i.TroubleTicketState.Services)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Recomputed whenever the current account id or the account list changes. It yields
            // the matching account's name, or null when none matches, which fails the not-blank
            // rule. Each new store value replaces whatever the user has typed.
            ContactName = Store.Project(i => i.UserInfoState.CurrentAccountId)
                .CombineLatest(
                    Store.Project(i => i.UserInfoState.AvailableAccounts),
                    (currentAccountId, accounts) => accounts.FirstOrDefault(i => i.AccountID == currentAccountId)?.AccountName
                )
                .ToReactiveProperty()
                .SetValidateNotifyError(value => string.IsNullOrWhiteSpace(value) ? "Please provide your name." : null)
                .AddTo(Disposables);

            // Takes the primary phone of the first contact whose type id is 1, or null if there is
            // none. Only the digit count is validated: "(555) 010-0123" has ten digits and passes,
            // while "1 555 010 0123" has eleven and fails.
            ContactPhone = Store.Project(i => i.UserInfoState.AccountContacts)
                .Select(
                    accountContacts => accountContacts.FirstOrDefault(i => i.ContactTypeId == 1)?.PrimaryPhone?.Phone
                )
                .ToReactiveProperty()
                .SetValidateNotifyError(
                    value =>
                        !string.IsNullOrEmpty(value) && value.Where(char.IsDigit).Count() == 10
                            ? null
                            : "Please provide a number for us to reach you."
                )
                .AddTo(Disposables);

            // Writes back the formatted form of the phone. The write raises this subscription
            // again, and the inequality check ends the loop once the formatter returns its input
            // unchanged.
            ContactPhone
                .Subscribe(
                    phone =>
                    {
                        var formattedPhone = FormattingAndValidation.FormatPhone(phone);
                        if (formattedPhone != phone)
                        {
                            ContactPhone.Value = formattedPhone;
                        }
                    }
                ).AddTo(Disposables);

            // Length is tested before blankness, so a 600-character text reports the limit. For
            // null the lifted comparison is false, so it falls through to the blank-text message.
            Notes = new ReactiveProperty<string>()
                .SetValidateNotifyError(
                    value =>
                    {
                        const int maxCharacterLength = 500;

                        if (value?.Length > maxCharacterLength)
                        {
                            return $"Max character length is {maxCharacterLength}.";
                        }

                        return string.IsNullOrWhiteSpace(value) ? "Please provide details that may help us determine the problem." : null;
                    }
                )
                .AddTo(Disposables);

            RefreshServicesCommand = this.CreateCommand(() => new LoadServices.Msg());

            // Sends the ids of the selected services plus the three field values. The can-execute
            // stream is the inverse of the combined error state of ContactName, ContactPhone and
            // Notes.
            SubmitTroubleTicketCommand = this.CreateCommand(
                () =>
                    new SubmitTroubleTicket.Msg(
                        SelectedServices.Cast<Service>().ToList().Select(i => i.ServiceID).ToList(),
                        ContactName.Value,
                        ContactPhone.Value,
                        Notes.Value
                    ),
                ContactName
                    .CombineErrors(ContactPhone, Notes)
                    .Inverse()
            );

            // Navigation is dispatched before the load, so the list page is pushed first and its
            // tickets are requested afterwards.
            ViewSubmittedTicketsCommand = this.CreateCommand(
                () =>
                {
                    Store.Dispatch(new ViewTroubleTickets.Msg());
                    Store.Dispatch(new LoadTroubleTickets.Msg());
                }
            );

            // After a successful submit only Notes and the selection are reset, and the contact
            // fields keep their values. Setting Notes to empty makes it report the blank-text
            // error again.
            Store.Msgs.OfType<SubmitTroubleTicket.Succeeded.Msg>()
                .Subscribe(
                    _ =>
                    {
                        Notes.Value = string.Empty;
                        SelectedServices.Clear();
                    }
                )
                .AddTo(Disposables);
        }
    }
}
