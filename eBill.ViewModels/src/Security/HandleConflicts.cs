/*
 * Turns a server conflict payload into the next app step. Handler reads the JSON of a
 * HandleConflicts.Msg and emits one message: a password-reset step, a security-question step, or
 * Logout for everything else, including empty or unreadable input. The two step messages have
 * reducers that set the matching UserInfoState flag, clear the other one and make
 * PasswordAndSecurityViewModel the app root.
 */
using eBill.Models;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reactive.Linq;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation;
using Msgs = IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Security
{
    public static class HandleConflicts
    {
        public class Msg : IMsg
        {
            public string ConflictJson { get; }

            public Msg(string conflictJson)
            {
                ConflictJson = conflictJson;
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return msgs.OfType<Msg>()
                    .Select(msg =>
                    {
                        // Each payload is decided inside FromAsync when it is subscribed, and
                        // Switch keeps only the result for the most recent payload.
                        return Observable.FromAsync<IMsg>(async _ =>
                        {
                            // Null or empty JSON gives no usable conflict, so the session is
                            // ended.
                            if (string.IsNullOrEmpty(msg.ConflictJson))
                            {
                                return new Login.Logout.Msg();
                            }

                            try
                            {
                                // Malformed JSON throws here and falls through to the catch below,
                                // so any parse failure also logs out.
                                var conflictObj = JsonConvert.DeserializeObject<ConflictMessage>(msg.ConflictJson);

                                switch (conflictObj.ConflictCode)
                                {
                                    case ConflictCodes.PasswordResetRequired:
                                        return new HandlePasswordReset.Msg();
                                    case ConflictCodes.SecurityQuestionRequired:
                                        return new HandleSecurityQuestionRequired.Msg();
                                    case ConflictCodes.None:
                                    // No conflict, a duplicate session and any unknown code all
                                    // end the session.
                                    case ConflictCodes.DuplicateSessionDetected:
                                    default:
                                        return new Login.Logout.Msg();
                                }
                            }
                            catch
                            {
                                return new Login.Logout.Msg();
                            }
                        });
                    })
                    .Switch();
            }
        }

        public static class HandlePasswordReset
        {
            public class Msg : IMsg
            {
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // The two flags are set to opposite values, so only one of the two states is
                    // active. The navigation queue is replaced by a single root change.
                    return current.With(i => i.UserInfoState.PasswordResetRequired, true)
                        .With(i => i.UserInfoState.SecurityQuestionRequired, false)
                        .With(i => i.NavMsgs, List<INavMsg>(new Msgs.SetAppRootMsg(typeof(PasswordAndSecurityViewModel))));
                }
            }
        }

        public static class HandleSecurityQuestionRequired
        {
            public class Msg : IMsg
            {
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Mirrors the reset reducer with the flags swapped. Both cases lead to the
                    // same screen, and the flags are what tell them apart.
                    return current.With(i => i.UserInfoState.PasswordResetRequired, false)
                        .With(i => i.UserInfoState.SecurityQuestionRequired, true)
                        .With(i => i.NavMsgs, List<INavMsg>(new Msgs.SetAppRootMsg(typeof(PasswordAndSecurityViewModel))));
                }
            }
        }
    }
}
