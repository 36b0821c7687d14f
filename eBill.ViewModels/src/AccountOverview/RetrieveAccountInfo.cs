/*
 * Loads the account data for the signed-in user from the web API and folds it into AppState
 * through a chain of messages. RetrieveAccountInfo.Msg sets the account load state to Loading. Its
 * Rx handler passes the same message to TryRx.TryWithRetry, and RequestHandler answers that
 * request type with an authenticated GET. A response becomes Succeeded.Msg, which may load notices
 * before emitting StoreAccountInfo.Msg; that message copies the response into the state and, if
 * ShouldNavigate is set, also emits ShowMainApp. An error becomes Failed.Msg, which sets the load
 * state to Errored and raises RequestErrored.
 */
using RaltaTix.Functional;
using RaltaTix.Redux;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.Models.Account;
using Flurl.Http;
using MediatR;
using System.Reactive.Threading.Tasks;
using eBill.ViewModels.Base;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.Notices;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Serilog;

namespace eBill.ViewModels.AccountOverview
{
	public static class RetrieveAccountInfo
	{
		/// <summary>
		/// Serves both as a store message and as the MediatR request for AccountResponse.
		/// ShouldNavigate is copied into Succeeded and StoreAccountInfo, so the last step can
		/// decide whether to open the main app.
		/// </summary>
		public class Msg : IMsg, IRequest<AccountResponse>
		{
			public bool ShouldNavigate { get; }

			public Msg(bool shouldNavigate = false)
			{
				ShouldNavigate = shouldNavigate;
			}
		}

		public class StartedHandler : IMsgHandler<RetrieveAccountInfo.Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				// The reducer only changes the load state here. The fields are filled later by
				// StoreAccountInfo.Handler or marked Errored by Failed.Handler.
				return current.With(i => i.UserInfoState.AccountDataLoadState, LoadState.Loading);
			}
		}

		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
			{
				TryRx = tryRx;
			}

			/// <summary>
			/// SelectMany starts one request per incoming Msg, so overlapping messages each produce
			/// their own result message. MapT wraps a response in Succeeded.Msg and keeps the
			/// caller's ShouldNavigate. IfErrorT maps an exception to Failed.Msg.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
			{
				return msgs.OfType<Msg>()
						   .SelectMany(msg => TryRx.TryWithRetry<AccountResponse>(msg)
												   .MapT<AccountResponse, IMsg>(response => new Succeeded.Msg(response, msg.ShouldNavigate))
												   .IfErrorT<IMsg>(ex => new Failed.Msg(ex)));
			}
		}
		
		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public AccountResponse Response { get; }
				public bool ShouldNavigate { get; }

				public Msg(AccountResponse response, bool shouldNavigate)
				{
					Response = response;
					ShouldNavigate = shouldNavigate;
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public INoticeManager NoticeManager { get; }

				public RxHandler(INoticeManager noticeManager)
				{
					NoticeManager = noticeManager;
				}

				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					// WithLatestFrom pairs each message with the latest OldNoticeFound value, and
					// in Rx it drops messages that arrive before states has emitted anything. The
					// selector is async, so it yields a Task of StoreAccountInfo.Msg, and the
					// SelectMany below unwraps it into the message.
					return msgs.OfType<Msg>()
							   .WithLatestFrom(states.Select(x => x.CompanyInfoState.OldNoticeFound),
											   async (msg, oldNoticeFound) =>
											   {
												   // No notices are loaded if an old notice was already
												   // found or the response lists no bill stuffers.
												   // CurrentNotices then stays null, and the store
												   // reducer keeps the existing notices.
												   if (oldNoticeFound || msg.Response.BillStuffers.Count == 0)
													   return new StoreAccountInfo.Msg(msg.Response, msg.ShouldNavigate);

												   try
												   {
													   var noticeTasks = await NoticeManager.LoadNotices(msg.Response.BillStuffers);
													   return new StoreAccountInfo.Msg(msg.Response, msg.ShouldNavigate,
																					   noticeTasks);
												   }
												   catch (Exception ex)
												   {
													   // A failure to load notices is logged and not
													   // rethrown. The account data is still stored without
													   // notices, so this path never produces Failed.Msg.
													   Log.Warning(ex, "Failed to load notices.");
													   return new StoreAccountInfo.Msg(msg.Response, msg.ShouldNavigate);
												   }
											   })
							   .SelectMany(i => i);
				}
			}
		}

		public static class StoreAccountInfo
		{
			public class Msg : IMsg
			{
				public AccountResponse Response { get; }
				public bool ShouldNavigate { get; }
				/// <summary>
				/// A null value means no new notices, and the store reducer then keeps
				/// CompanyInfoState.Notices unchanged.
				/// </summary>
				public List<NoticeWrapper> CurrentNotices { get; }

				public Msg(AccountResponse response, bool shouldNavigate, List<NoticeWrapper> currentNotices = null)
				{
					Response = response;
					ShouldNavigate = shouldNavigate;
					CurrentNotices = currentNotices;
				}
			}

			public class Handler : IMsgHandler<StoreAccountInfo.Msg, AppState>
			{
				public ITokenParser TokenParser { get; }

				public Handler(ITokenParser tokenParser)
				{
					TokenParser = tokenParser;
				}

				/// <summary>
				/// Builds the new state from the response in one chain and sets the load state to
				/// Loaded. Collections go through Freeze before they are stored.
				/// </summary>
				public AppState Handle(AppState current, Msg msg)
				{
					// The autopay method ID is the bank account ID, or the credit card ID if that
					// is null. If AutoPay is null, AutopayEnabled is false and both the day and
					// the method ID are null. IsPrepaid is false when PrepaidItems is null or
					// empty, and Plans becomes Lst.Empty when it is null. CurrentAccountId is
					// parsed from the token already held in the current state, not taken from the
					// response.
					return current.With(i => i.UserInfoState.Username, msg.Response.WebUser.Username)
								  .With(i => i.UserInfoState.PrimaryEmail, msg.Response.WebUser.PrimaryEmail)
								  .With(i => i.UserInfoState.SecondaryEmails,
										msg.Response.WebUser.SecondaryEmails.Freeze())
								  .With(i => i.UserInfoState.SecurityQuestion, msg.Response.WebUser.SecurityQuestion)
								  .With(i => i.UserInfoState.AvailableAccounts,
										msg.Response.WebUser.AvailableAccounts.Freeze())
								  .With(i => i.AutoPayState.CurrentAutopayDay, msg.Response.PaymentAccount.AutoPay?.PaymentDay)
								  .With(i => i.AutoPayState.AutopayEnabled, msg.Response.PaymentAccount.AutoPay != null)
								  .With(i => i.AutoPayState.CurrentAutoPayMethodId,
										msg.Response.PaymentAccount.AutoPay?.BankAccount?.BankAccountID
										?? msg.Response.PaymentAccount.AutoPay?.CreditCard?.CreditCardID)
								  .With(i => i.UserInfoState.HasDeposits, msg.Response.PaymentAccount.HasDeposits)
								  .With(i => i.PaymentState.AmountDue, msg.Response.PaymentAccount.AmountDue)
								  .With(i => i.PaymentState.RemainingDue, msg.Response.PaymentAccount.RemainingDue)
								  .With(i => i.PaymentState.PaymentDueDate, msg.Response.PaymentAccount.PaymentDueDate)
								  .With(i => i.PaymentState.LastPaymentDate, msg.Response.PaymentAccount.LastPaymentDate)
								  .With(i => i.PaymentMethodsState.AllowsNewBankAccounts, msg.Response.PaymentAccount.AllowNewACH)
								  .With(i => i.ContactState.Contacts, msg.Response.AccountContacts.Freeze())
								  .With(i => i.UserInfoState.CurrentAccountId,
										TokenParser.ParseToken(current.UserInfoState.Token))
								  .With(i => i.UserInfoState.InvoiceDeliveryMethod,
										msg.Response.InvoiceDeliveryMethod)
								  .With(i => i.UserInfoState.AccountContacts, msg.Response.AccountContacts.Freeze())
								  .With(i => i.UserInfoState.IsContactManager, msg.Response.IsContactManager)
								  .With(i => i.UserInfoState.Messages, msg.Response.Messages.Freeze())
								  .With(i => i.UserInfoState.CustomMessages, msg.Response.CustomMessages.Freeze())
								  .With(i => i.UserInfoState.AccountDataLoadState,
										LoadState.Loaded)
								  .With(i => i.RouterState.IsRouterManager, msg.Response.IsRouterManager)
								  .With(i => i.UserInfoState.CanManageInvoicePreferences,
										msg.Response.CanManageInvoicePreferences)
								  .With(i => i.UserInfoState.IsPrepaid, msg.Response.PrepaidItems?.Any() ?? false)
								  .With(i => i.PrepaidState.Plans,
										msg.Response.PrepaidItems?.Freeze() ?? Lst<PrepaidPlanItem>.Empty)
								  .With(i => i.CompanyInfoState.Notices,
										msg.CurrentNotices?.Freeze() ?? current.CompanyInfoState.Notices);
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					return msgs
						.OfType<Msg>()
						.SelectMany(msg =>
									{
										// When navigation is not requested, the message produces
										// no follow-up message.
										if (!msg.ShouldNavigate)
											return Observable.Empty<IMsg>();

										var result = Observable.Return(new ShowMainApp.Msg());

										return result;
									});
				}
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }

				public Msg(Exception exception)
				{
					Exception = exception;
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					// Each failure becomes one RequestErrored message with a fixed text and title.
					// Each inner observable holds a single value, so Switch simply flattens them.
					return msgs.OfType<Msg>()
							   .Select(msg => Observable.Return(new RequestErrored.Msg(msg.Exception, "Failed to load account data.", "Request Failed")))
							   .Switch();
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					return current.With(i => i.UserInfoState.AccountDataLoadState, LoadState.Errored);
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg, AccountResponse>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			/// <summary>
			/// Appends v3/account to the authenticated base request and reads the JSON body as
			/// AccountResponse. The cancellation token is passed on to the HTTP call.
			/// </summary>
			public Task<AccountResponse> Handle(Msg request, CancellationToken cancellationToken)
			{
				return HttpSettings.GetAuthenticatedRequest()
								   .AppendPathSegments("v3", "account")
								   .GetJsonAsync<AccountResponse>(cancellationToken);
			}
		}
	}
}
