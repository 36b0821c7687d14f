using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;

namespace RaltaTix.Redux
{
    /// <summary>
    /// Gives the registered instance of a service type, or null when none is registered. The store
    /// asks it for IMsgHandler&lt;TMsg,TState&gt; and IEnumerable&lt;IMsgPipeline&lt;TMsg,TState&gt;&gt;
    /// closed over each message's runtime type. With SimpleInjector, WithRedux registers it as
    /// <c>container.RegisterInstance&lt;MsgServiceFactory&gt;(t =&gt; ((IServiceProvider)container).GetService(t))</c>
    /// (GetService gives null for an unregistered type), the reducers with
    /// <c>container.Register(typeof(IMsgHandler&lt;,&gt;), assemblies)</c>, the pipelines with
    /// <c>container.Collection.Register(typeof(IMsgPipeline&lt;,&gt;), types)</c>, the rx handlers with
    /// <c>container.Collection.Register&lt;IRxHandler&lt;TState&gt;&gt;(assemblies)</c>, and the store with
    /// <c>container.RegisterSingleton&lt;IStore&lt;TState&gt;, Store&lt;TState&gt;&gt;()</c>.
    /// </summary>
    public delegate object MsgServiceFactory(Type serviceType);

    /// <summary>
    /// Each message is reduced, the new state published, then the message goes to Msgs and the rx
    /// handlers. A dispatch made while another runs is queued and handled after it, in order.
    /// </summary>
    public class Store<TState> : IStore<TState>
    {
        private static readonly MethodInfo _ReducerMethod =
            typeof(Store<TState>).GetMethod(nameof(Reducer), BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly IInitialStateProducer<TState> _InitialStateProducer;
        private readonly IEnumerable<IRxHandler<TState>> _RxHandlers;
        private readonly MsgServiceFactory _Factory;

        private readonly ReplaySubject<TState> _State = new ReplaySubject<TState>(1);
        private readonly Subject<IMsg> _Msgs = new Subject<IMsg>();
        private readonly Subject<RxHandlerException> _Errors = new Subject<RxHandlerException>();

        private readonly object _Gate = new object();
        private readonly Queue<IMsg> _Queue = new Queue<IMsg>();
        private bool _Dispatching;
        private TState _Current;

        public Store(IInitialStateProducer<TState> initialStateProducer, IEnumerable<IRxHandler<TState>> rxHandlers,
            MsgServiceFactory factory)
        {
            _InitialStateProducer = initialStateProducer;
            _RxHandlers = rxHandlers;
            _Factory = factory;
        }

        /// <summary> The current state is replayed at once to a new subscriber. </summary>
        public IObservable<TState> State => _State;

        public IObservable<IMsg> Msgs => _Msgs;

        /// <summary> A rx handler whose observable faulted; the handler is subscribed again. </summary>
        public IObservable<RxHandlerException> Errors => _Errors;

        public void Start()
        {
            _Current = _InitialStateProducer.Get();
            _State.OnNext(_Current);

            foreach (var rxHandler in _RxHandlers)
            {
                Subscribe(rxHandler);
            }
        }

        private void Subscribe(IRxHandler<TState> rxHandler)
        {
            rxHandler.Handle(_Msgs, _State).Subscribe(
                msg => Dispatch(msg),
                ex =>
                {
                    _Errors.OnNext(new RxHandlerException(rxHandler.GetType(), ex));
                    Subscribe(rxHandler);
                });
        }

        public void Dispatch<TMsg>(TMsg msg) where TMsg : IMsg
        {
            lock (_Gate)
            {
                _Queue.Enqueue(msg);
                if (_Dispatching)
                {
                    return;
                }

                _Dispatching = true;
            }

            try
            {
                while (true)
                {
                    IMsg next;
                    lock (_Gate)
                    {
                        if (_Queue.Count == 0)
                        {
                            _Dispatching = false;
                            return;
                        }

                        next = _Queue.Dequeue();
                    }

                    Handle(next);
                }
            }
            catch
            {
                // Messages still queued are handled by the next dispatch.
                lock (_Gate)
                {
                    _Dispatching = false;
                }

                throw;
            }
        }

        private void Handle(IMsg msg)
        {
            var reducer = (Func<IMsg, TState, TState>)_ReducerMethod.MakeGenericMethod(msg.GetType())
                .Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            if (reducer != null)
            {
                _Current = reducer(msg, _Current);
                _State.OnNext(_Current);
            }

            _Msgs.OnNext(msg);
        }

        /// <summary>
        /// The reducer of TMsg wrapped by its pipelines, the first pipeline outermost; null when
        /// TMsg has no reducer.
        /// </summary>
        private Func<IMsg, TState, TState> Reducer<TMsg>() where TMsg : IMsg
        {
            var handler = (IMsgHandler<TMsg, TState>)_Factory(typeof(IMsgHandler<TMsg, TState>));
            if (handler == null)
            {
                return null;
            }

            MsgHandlerDelegate<TMsg, TState> next = (msg, current) => handler.Handle(current, msg);
            var pipelines = (IEnumerable<IMsgPipeline<TMsg, TState>>)_Factory(typeof(IEnumerable<IMsgPipeline<TMsg, TState>>))
                            ?? Enumerable.Empty<IMsgPipeline<TMsg, TState>>();
            foreach (var pipeline in pipelines.Reverse())
            {
                var inner = next;
                next = (msg, current) => pipeline.Handle(msg, current, inner);
            }

            return (msg, current) => next((TMsg)msg, current);
        }

        /// <summary> The projected value, each time it changes. </summary>
        public IObservable<TResult> Project<TResult>(Func<TState, TResult> projection) =>
            State.Select(projection).DistinctUntilChanged();

        public IObservable<IMsg> MsgsOfTypes(params Type[] types) => Msgs.Where(msg => types.Contains(msg.GetType()));
    }
}
