/*
 * Backs the email management screen by turning store state into bindable properties and user
 * actions into dispatched messages. IsUpdating merges the account-data load state with the
 * email-update flag, and it gates all three commands. The primary and secondary inputs are checked
 * as email addresses, and each save command is enabled only while its input is valid and nothing
 * is updating. Deleting asks the user to confirm before it dispatches, and the secondary input is
 * cleared after a successful add. Every subscription goes into Disposables, so it ends with the
 * view model.
 */
using System;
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

namespace eBill.ViewModels.AccountOverview
{
  public class ManageEmailsViewModel : BaseReduxVM
  {
    public IReadOnlyReactiveProperty<bool> IsUpdating { get; }
    public ReactiveProperty<string> PrimaryEmail { get; }
    public IReadOnlyReactiveProperty<Lst<string>> SecondaryEmails { get; }

    public ManageEmailsViewModel(IStore<AppState> store, IDisplayMessages displayMessages) : base(store,
      CustomMessageLocation.EmailPage, CustomMessageLocation.EmailSave)
    {
      // CombineLatest emits only after both projections have produced a value. The
      // non-short-circuit | gives true while account data is Loading or an email change is
      // running. For example, Loaded with IsUpdatingEmail true yields true.
      IsUpdating = store.Project(i => i.UserInfoState.AccountDataLoadState)
        .CombineLatest(store.Project(i => i.UserInfoState.IsUpdatingEmail),
          (accountDataLoadState, isSavingEmail) => accountDataLoadState == LoadState.Loading | isSavingEmail)
        .ToReadOnlyReactiveProperty()
        .AddTo(Disposables);

      SecondaryEmails = store
        .Project(i => i.UserInfoState.SecondaryEmails)
        .ToReadOnlyReactiveProperty()
        .AddTo(Disposables);

      // The property is seeded from state and updated whenever the store changes, but the user's
      // edits stay local until SavePrimaryEmailCommand dispatches them.
      PrimaryEmail = store
        .Project(i => i.UserInfoState.PrimaryEmail)
        .ToReactiveProperty()
        .SetValidateNotifyError(value =>
        {
          if (FormattingAndValidation.IsValidEmailAddress(value) == false)
          {
            return "Must have a valid email address";
          }

          return null;
        })
        .AddTo(Disposables);

      // This input has no store projection behind it; it holds only what the user types for a new
      // address.
      SecondaryEmail = new ReactiveProperty<string>()
        .SetValidateNotifyError(value =>
        {
          if (FormattingAndValidation.IsValidEmailAddress(value) == false)
          {
            return "Must have a valid email address";
          }

          return null;
        })
        .AddTo(Disposables);

      // The command builds the message from the current input value when it runs, and it is
      // enabled only while that input passes validation and IsUpdating is false.
      SavePrimaryEmailCommand = this.CreateCommand(
          () => new UpdatePrimaryEmail.Msg(PrimaryEmail.Value),
          PrimaryEmail
            .ObserveHasErrors
            .CombineLatest(
              IsUpdating,
              (errored, updating) => !errored && !updating
            )
        );

      SaveSecondaryEmailCommand = this.CreateCommand(
          () => new AddSecondaryEmail.Msg(SecondaryEmail.Value),
          SecondaryEmail
            .ObserveHasErrors
            .CombineLatest(
              IsUpdating,
              (errored, updating) => !errored && !updating
            )
        );

      DeleteSecondaryEmailCommand = this.CreateCommand<string>(
        async email =>
        {
          // Deletion is dispatched only if the user picks Delete in the confirmation; choosing
          // Keep dispatches nothing.
          if (
          await displayMessages.Query($"Are you sure you want to delete {email}?",
            "Delete Secondary Email", "Delete", "Keep")
        )
          {
            store.Dispatch(new DeleteSecondaryEmail.Msg(email));
          }
        },
        IsUpdating.Inverse());

      // Clearing the input after a successful add readies it for the next address. Failed adds
      // leave the typed text in place so it can be corrected.
      store.Msgs.OfType<AddSecondaryEmail.Succeeded.Msg>()
        .Subscribe(_ => { SecondaryEmail.Value = string.Empty; })
        .AddTo(Disposables);
    }

    public ReactiveProperty<string> SecondaryEmail { get; }

    public ReactiveCommand SavePrimaryEmailCommand { get; }

    public ReactiveCommand SaveSecondaryEmailCommand { get; }

    public ReactiveCommand<string> DeleteSecondaryEmailCommand { get; }
  }
}
