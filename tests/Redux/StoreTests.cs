/*
 * These are unit tests of the Redux Store<string> and of NavigationBuilder, with no UI or server.
 * Start builds a store whose service lookup is a dictionary: the Add reducer and its optional
 * pipelines are keyed by their interface types, and any other type gets null. The reducer appends
 * each Add's text to a string state, and RxHandler runs a body each test supplies while counting
 * how often the store calls it. The tests pin down the order of reduce, state publish, rx handlers
 * and Msgs; the queuing of dispatches made inside handlers; how pipelines nest; the pass-through
 * of messages with no reducer; projections that emit only on change; and fault reporting.
 * NavigationBuilderTests checks that chained builder calls produce one list of navigation messages
 * in call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Xunit;

namespace eBill.Tests.Redux
{
    public class StoreTests
    {
        /// <summary>
        /// The reducer appends Add's text to the state; Ping has no reducer registered, so it only
        /// passes through.
        /// </summary>
        class Add : IMsg { public string Text; public Add(string text) => Text = text; }
        class Ping : IMsg { }

        /// <summary>
        /// The state starts as the empty string, so the first state a subscriber sees is "".
        /// </summary>
        class Initial : IInitialStateProducer<string> { public string Get() => ""; }

        class AddReducer : IMsgHandler<Add, string>
        {
            public List<string> Log;
            public string Handle(string current, Add msg)
            {
                Log?.Add("reduce " + msg.Text);
                // The text "throw" makes the reducer fail, so tests can check how the store
                // handles a reducer fault.
                if (msg.Text == "throw") throw new InvalidOperationException("reducer");
                return current + msg.Text;
            }
        }

        class Tag : IMsgPipeline<Add, string>
        {
            public string Name;
            /// <summary>
            /// Each Tag runs the rest of the chain and then appends its name, so the outermost
            /// tag's name ends up last. With tags 1 and 2, "a" goes through the reducer as "a",
            /// then tag 2 gives "a2", then tag 1 gives "a21".
            /// </summary>
            public string Handle(Add msg, string current, MsgHandlerDelegate<Add, string> next) => next(msg, current) + Name;
        }

        class RxHandler : IRxHandler<string>
        {
            public Func<IObservable<IMsg>, IObservable<string>, IObservable<IMsg>> Body;
            /// <summary>
            /// The first test expects this count to be 1: the store calls Handle once, not once per
            /// message.
            /// </summary>
            public int Calls;
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<string> states)
            {
                Calls++;
                return Body(msgs, states);
            }
        }

        static Store<string> Start(AddReducer reducer, IEnumerable<IMsgPipeline<Add, string>> pipelines, params IRxHandler<string>[] rxHandlers)
        {
            var services = new Dictionary<Type, object>
            {
                [typeof(IMsgHandler<Add, string>)] = reducer,
                [typeof(IEnumerable<IMsgPipeline<Add, string>>)] = pipelines,
            };
            // A type missing from the dictionary resolves to null, and in most tests the pipeline
            // list itself is null.
            var store = new Store<string>(new Initial(), rxHandlers, t => services.TryGetValue(t, out var s) ? s : null);
            store.Start();
            return store;
        }

        [Fact]
        public void OneMessageIsReducedThenPublishedThenHandedToRxHandlersAndMsgs()
        {
            var log = new List<string>();
            var rx = new RxHandler
            {
                Body = (msgs, states) => msgs.OfType<Add>().WithLatestFrom(states, (m, s) => { log.Add("rx sees " + s); return (IMsg)null; }).Where(m => m != null)
            };
            var store = Start(new AddReducer { Log = log }, null, rx);
            // Subscribing emits the current state "" at once, which is the first entry in the log.
            store.State.Subscribe(s => log.Add("state " + s));
            store.Msgs.Subscribe(m => log.Add("msgs"));

            store.Dispatch<IMsg>(new Add("a"));
            store.Dispatch(new Add("b"));

            // For each message the steps run in this order: reduce, publish the state, the rx
            // handler (which already sees the new state), then Msgs subscribers.
            Assert.Equal(new[] { "state ", "reduce a", "state a", "rx sees a", "msgs", "reduce b", "state ab", "rx sees ab", "msgs" }, log);
            Assert.Equal(1, rx.Calls);
            Assert.Equal("ab", store.State.FirstAsync().Wait());
        }

        [Fact]
        public void DispatchesFromHandlersAreQueuedInOrderNotNested()
        {
            var rx = new RxHandler
            {
                Body = (msgs, _) => msgs.OfType<Add>().Where(m => m.Text == "a").SelectMany(_ => new IMsg[] { new Add("b"), new Add("c") })
            };
            var store = Start(new AddReducer(), null, rx);
            var seen = new List<string>();
            // This subscriber dispatches "d" while "c" is still being handled.
            store.Msgs.OfType<Add>().Where(m => m.Text == "c").Subscribe(_ => store.Dispatch(new Add("d")));
            store.Msgs.OfType<Add>().Subscribe(m => seen.Add(m.Text));

            store.Dispatch(new Add("a"));

            // Each message is finished before the next queued one starts, so both the messages and
            // the state follow dispatch order: a, b, c, d.
            Assert.Equal(new[] { "a", "b", "c", "d" }, seen);
            Assert.Equal("abcd", store.State.FirstAsync().Wait());
        }

        [Fact]
        public void PipelinesWrapTheReducerFirstOutermostAndSeeItsFaults()
        {
            var store = Start(new AddReducer(), new[] { new Tag { Name = "1" }, new Tag { Name = "2" } });

            store.Dispatch<IMsg>(new Add("a"));
            Assert.Equal("a21", store.State.FirstAsync().Wait());

            // A throwing reducer fails its dispatch, and the store still takes the next one.
            Assert.Throws<InvalidOperationException>(() => store.Dispatch(new Add("throw")));
            store.Dispatch(new Add("b"));
            // The failed "throw" left the state at "a21", and "b" goes through both tags, giving
            // "a21b21".
            Assert.Equal("a21b21", store.State.FirstAsync().Wait());
        }

        [Fact]
        public void MessageWithoutReducerPassesThroughUnchanged()
        {
            var store = Start(new AddReducer(), null);
            store.Dispatch(new Add("a"));
            var states = new List<string>();
            var pings = new List<IMsg>();
            store.State.Subscribe(states.Add);
            store.MsgsOfTypes(typeof(Ping)).Subscribe(pings.Add);

            store.Dispatch(new Ping());
            store.Dispatch(new Add("b"));

            // Ping changes nothing, so the states after "a" are only the Add results.
            Assert.Equal(new[] { "a", "ab" }, states);
            Assert.Single(pings);
        }

        [Fact]
        public void ProjectionEmitsOnlyWhenItsValueChanges()
        {
            var store = Start(new AddReducer(), null);
            var lengths = new List<int>();
            store.Project(s => s.Length).Subscribe(lengths.Add);

            // An empty Add leaves the length at 0, so the projection does not emit a second value.
            store.Dispatch(new Add(""));
            Assert.Equal(new[] { 0 }, lengths);

            store.Dispatch(new Add("b"));
            Assert.Equal(new[] { 0, 1 }, lengths);
        }

        [Fact]
        public void FaultingRxHandlerIsReportedAndResubscribed()
        {
            var rx = new RxHandler
            {
                Body = (msgs, _) => msgs.OfType<Add>().Select(m => m.Text == "bad" ? throw new InvalidOperationException("rx") : (IMsg)new Ping())
            };
            var store = Start(new AddReducer(), null, rx);
            var errors = new List<RxHandlerException>();
            var pings = 0;
            store.Errors.Subscribe(errors.Add);
            store.Msgs.OfType<Ping>().Subscribe(_ => pings++);

            store.Dispatch(new Add("bad"));
            store.Dispatch(new Add("ok"));

            // The fault is reported once and names the handler's type. The resubscribed handler
            // then sends one Ping for "ok", and the reducer applied both messages.
            var error = Assert.Single(errors);
            Assert.Equal(typeof(RxHandler), error.RxHandlerType);
            Assert.Equal("rx", error.Exception.Message);
            Assert.Equal(1, pings);
            Assert.Equal("badok", store.State.FirstAsync().Wait());
        }
    }

    public class NavigationBuilderTests
    {
        class Nav : NavigationBuilder<Nav> { }
        class Root { }
        class A { }
        class B { }
        class C { }

        [Fact]
        public void ChainedStepsMakeOneListInCallOrder()
        {
            var nav = new Nav();
            new Nav.MasterBuilder<Root>(nav).SetAsAppRoot().SetDetail<A>();
            // Push is a safe push, UnsafePush an unsafe one, InsertBefore<B, C> puts C before B,
            // and PopToRoot becomes a reset to A.
            new Nav.NavBuilder<A>(nav).Push<B>().UnsafePush<C>().InsertBefore<B, C>().PopToRoot();
            // All three builders write to the same nav, and assigning the popup builder's result
            // to Lst<INavMsg> yields the whole list.
            Lst<INavMsg> msgs = new Nav.PopupBuilder(nav).Push<C>();

            Assert.Collection(msgs,
                m => Assert.Equal(typeof(Root), Assert.IsType<SetAppRootMsg>(m).RootViewModel),
                m => Assert.Equal((typeof(Root), typeof(A)), Of(Assert.IsType<SetCurrentMsg>(m))),
                m => Assert.Equal((typeof(A), typeof(B), true), Of(Assert.IsType<PushMsg>(m))),
                m => Assert.Equal((typeof(A), typeof(C), false), Of(Assert.IsType<PushMsg>(m))),
                m => Assert.Equal((typeof(A), typeof(B), typeof(C)), Of(Assert.IsType<InsertBeforeMsg>(m))),
                m => Assert.Equal(typeof(A), Assert.IsType<ResetMsg>(m).Root),
                m => Assert.Equal(typeof(C), Assert.IsType<PushPopupMsg>(m).ViewModel));
        }

        /// <summary>
        /// These helpers turn a message into a tuple, so one Assert.Equal compares several of its
        /// fields at once.
        /// </summary>
        static (Type, Type) Of(SetCurrentMsg m) => (m.Root, m.ViewModel);
        static (Type, Type, bool) Of(PushMsg m) => (m.Root, m.ViewModel, m.Safe);
        static (Type, Type, Type) Of(InsertBeforeMsg m) => (m.Root, m.Before, m.ViewModel);
    }
}
