using System;

namespace RaltaTix.Redux
{
    /// <summary> A message dispatched to the store. </summary>
    public interface IMsg { }

    /// <summary> The reducer of one message type: makes the next state from the current one. </summary>
    public interface IMsgHandler<in TMsg, TState> where TMsg : IMsg
    {
        TState Handle(TState current, TMsg msg);
    }

    /// <summary>
    /// Subscribed once when the store starts; every message it emits is dispatched, in order.
    /// </summary>
    public interface IRxHandler<TState>
    {
        IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<TState> states);
    }

    public interface IStore<TState>
    {
        /// <summary> Takes the initial state and subscribes the rx handlers; comes before any dispatch. </summary>
        void Start();

        void Dispatch<TMsg>(TMsg msg) where TMsg : IMsg;

        IObservable<TResult> Project<TResult>(Func<TState, TResult> projection);

        /// <summary> The current state is handed to a new subscriber at once. </summary>
        IObservable<TState> State { get; }

        IObservable<IMsg> Msgs { get; }

        IObservable<IMsg> MsgsOfTypes(params Type[] types);
    }

    public delegate TState MsgHandlerDelegate<in TMsg, TState>(TMsg msg, TState current) where TMsg : IMsg;

    /// <summary> Wraps the reduction of a message; next runs the inner pipeline or the reducer. </summary>
    public interface IMsgPipeline<TMsg, TState> where TMsg : IMsg
    {
        TState Handle(TMsg msg, TState current, MsgHandlerDelegate<TMsg, TState> next);
    }

    public interface IInitialStateProducer<out TState>
    {
        TState Get();
    }

    public delegate TState StateRetriever<out TState>();
}
