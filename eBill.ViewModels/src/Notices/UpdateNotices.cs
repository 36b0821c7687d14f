/*
 * Marks a notice as read in two steps. Dispatching Msg makes the Rx handler save the read mark
 * through INoticeManager and then emit Succeeded.Msg with the same wrapper. The Succeeded handler
 * then swaps that notice in CompanyInfoState.Notices for a new NoticeWrapper built from it with
 * true. If the wrapper is no longer in the list, the list is left as it is.
 */
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Serilog;
using SQLite;
using System;
using System.Reactive.Linq;

namespace eBill.ViewModels.Notices
{
    public static class UpdateNotices
    {
        public class Msg : IMsg
        {
            public NoticeWrapper Wrapper { get; }

            public Msg(NoticeWrapper wrapper)
            {
                Wrapper = wrapper;
            }
        }

        /// <summary>
        /// The handler reads no state and keeps no state of its own beyond the injected manager.
        /// </summary>
        public class Handler : IRxHandler<AppState>
        {
            private INoticeManager NoticeManager { get; }

            public Handler(INoticeManager noticeManager)
            {
                NoticeManager = noticeManager;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // SelectMany does not wait for one save before starting the next, so results come
                // out in completion order; a throwing MarkNoticeRead ends the output stream with
                // that error.
                return msgs.OfType<Msg>()
                    .SelectMany(async msg =>
                    {
                        // Persists before the state update, so the read mark survives restarts.
                        await NoticeManager.MarkNoticeRead(msg.Wrapper);

                        return new Succeeded.Msg(msg.Wrapper);
                    });
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public NoticeWrapper Wrapper { get; }

                public Msg(NoticeWrapper wrapper)
                {
                    Wrapper = wrapper;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.CompanyInfoState.Notices, i =>
                    {
                        // A new object replaces the old one so state changes are seen.
                        var newWrapper = new NoticeWrapper(msg.Wrapper, true);
                        // The lookup uses the list currently in state, so a notice removed or
                        // replaced while the save ran is skipped.
                        var before = i.CompanyInfoState.Notices;
                        // IndexOf finds the wrapper by reference equality, so it must be the same
                        // instance that is held in state; otherwise the index is -1.
                        var index = i.CompanyInfoState.Notices.IndexOf(msg.Wrapper);
                        // The read mark is already saved at this point even though state keeps the
                        // old wrapper.
                        if (index < 0)
                        {
                            return before;
                        }
                        // With notices [A, B, C] and msg.Wrapper B, the index is 1 and the result
                        // is [A, newWrapper, C]; A and C stay the same instances.
                        return before.SetItem(index, newWrapper);
                    });
                }
            }
        }
    }
}
