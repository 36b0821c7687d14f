/*
 * Edits the credit card currently selected in the store. The card is found by matching
 * PaymentMethodID against the stored credit cards, and its fields seed editable, validated
 * properties, while CVV starts empty and must be typed in. The month and year pickers and
 * ExpireDate feed each other, so a picked date lands on the last day of the chosen month. The
 * update command builds an UpdateCreditCard.Msg from the current values and is enabled only when
 * every field is valid and no update is running.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Payments {
	public class UpdateCreditCardViewModel : BaseReduxVM {
		public ReadOnlyReactivePropertySlim<string> CreditCardID { get; }
		public ReadOnlyReactiveProperty<bool> UpdatingPaymentMethod { get; }
		public PickerProperty<MonthWrapper> MonthRange { get; }
		public PickerProperty<string> YearRange { get; }
		public ReactiveProperty<string> NameOnCard { get; }
		public ReactiveProperty<DateTime> ExpireDate { get; }
		public ReactiveProperty<string> StreetAddress { get; }
		public ReactiveProperty<string> ZipCode { get; }
		public ReactiveProperty<string> CVV { get; }
		public ReactiveCommand UpdatePaymentMethodCommand { get; }

		public UpdateCreditCardViewModel(IStore<AppState> store)
		: base(store) {
			UpdatingPaymentMethod = Store.Project(i => i.PaymentMethodsState.UpdatingPaymentMethod)
			.ToReadOnlyReactiveProperty()
			.AddTo(Disposables);

			MonthRange = PickerProperty.From(
				Observable.Return(List(
					new MonthWrapper(1),
					new MonthWrapper(2),
					new MonthWrapper(3),
					new MonthWrapper(4),
					new MonthWrapper(5),
					new MonthWrapper(6),
					new MonthWrapper(7),
					new MonthWrapper(8),
					new MonthWrapper(9),
					new MonthWrapper(10),
					new MonthWrapper(11),
					new MonthWrapper(12)
				))
			)
			.AddTo(Disposables);

			var yearRange = new List<string>();

			// Offers fifteen years starting with the current one, so in year Y the list runs from
			// Y through Y+14.
			for (int i = 0; i < 15; i++) {
				yearRange.Add(DateTime.Today.AddYears(i).Year.ToString());
			}

			YearRange = PickerProperty.From(
				Observable.Return(yearRange.Freeze())
			)
			.AddTo(Disposables);

			// Emits when the selected ID changes and pairs it with the latest card list; First
			// throws if no card has that ID.
			var paymentMethod = Observable.WithLatestFrom(
				Store.Project(i => i.PaymentMethodsState.PaymentMethodID),
				Store.Project(i => i.PaymentMethodsState.PaymentMethods),
				(id, methods) => methods.CreditCards.First(c => c.CreditCardID == id)
			);

			CreditCardID = paymentMethod.Select(i => i.CreditCardID)
			.ToReadOnlyReactivePropertySlim()
			.AddTo(Disposables);

			NameOnCard = paymentMethod.Select(i => i.NameOnCard)
			.ToReactiveProperty()
			.SetValidateNotifyError(i => String.IsNullOrEmpty(i) ? "Name is required." : null)
			.AddTo(Disposables);

			ExpireDate = paymentMethod.Select(i => i.ExpireDate)
			.ToReactiveProperty()
			.SetValidateNotifyError(i => i <= DateTime.Now.Date ? "An expiration date in the future is required." : null)
			.AddTo(Disposables);

			StreetAddress = paymentMethod.Select(i => i.StreetAddress)
			.ToReactiveProperty()
			.SetValidateNotifyError(i => String.IsNullOrEmpty(i) ? "The address on the card is required." : null)
			.AddTo(Disposables);

			ZipCode = paymentMethod.Select(i => i.ZipCode)
			.ToReactiveProperty()
			.SetValidateNotifyError(i => String.IsNullOrEmpty(i) || i.IsNumeric() == false || i.Length != 5 ? "A 5 digit zip code is required." : null)
			.AddTo(Disposables);

			// Not taken from the stored card, so it starts empty and invalid, which keeps the
			// command disabled until a numeric CVV is entered.
			CVV = new ReactiveProperty<string>(String.Empty)
			.SetValidateNotifyError(i => String.IsNullOrEmpty(i) || i.IsNumeric() == false ? "A CVV is required to update the card." : null)
			.AddTo(Disposables);

			UpdatePaymentMethodCommand = this.CreateCommand(
				() => new UpdateCreditCard.Msg(CreditCardID.Value, NameOnCard.Value, ExpireDate.Value, StreetAddress.Value, ZipCode.Value, CVV.Value),
				NameOnCard.CombineErrors(ExpireDate, StreetAddress, ZipCode, CVV).CombineLatest(
					Store.Project(i => i.PaymentMethodsState.UpdatingPaymentMethod),
					(hasErrors, updating) => hasErrors == false && updating == false
				)
			);

			ExpireDate.Subscribe(date => {
				MonthRange.SelectedItem.Value = MonthRange.Source.Value.First(m => m.Month == date.Date.Month);
				// A year outside the fifteen-year range gives null, which the reverse subscription
				// below skips.
				YearRange.SelectedItem.Value = YearRange.Source.Value.FirstOrDefault(y => y == date.Date.Year.ToString());
			})
			.AddTo(Disposables);


			// Turns the picked month and year into that month's last day by stepping back one day
			// from the first of the next month. February 2028 gives 1 Mar 2028 minus a day, which
			// is 29 Feb 2028, and December 2027 rolls to 1 Jan 2028, giving 31 Dec 2027. Writing
			// the result back re-runs the subscription above, which selects the same month and
			// year again.
			MonthRange.SelectedItem.CombineLatest(YearRange.SelectedItem.Where(y => y != null).Select(int.Parse), (m, y) => {
				if (m.Month == 12) {
					return new DateTime(y + 1, 1, 1).AddDays(-1);
				} else {
					return new DateTime(y, m.Month + 1, 1).AddDays(-1);
				}
			}).Subscribe(x => ExpireDate.Value = x)
			.AddTo(Disposables);
		}
	}

	/// <summary>
	/// Picker item for a month number; ToString gives the displayed label, and a number outside 1
	/// to 12 gives a blank label.
	/// </summary>
	public class MonthWrapper {
		public int Month { get; }

		public MonthWrapper(int month) {
			Month = month;
		}

		public override string ToString() {
			switch (Month) {
				case 1: return "01 - Jan";
				case 2: return "02 - Feb";
				case 3: return "03 - Mar";
				case 4: return "04 - Apr";
				case 5: return "05 - May";
				case 6: return "06 - Jun";
				case 7: return "07 - Jul";
				case 8: return "08 - Aug";
				case 9: return "09 - Sep";
				case 10: return "10 - Oct";
				case 11: return "11 - Nov";
				case 12: return "12 - Dec";
				default: return "";
			}
		}
	}
}
