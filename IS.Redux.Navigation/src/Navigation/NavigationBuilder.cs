/*
 * Builds an ordered list of navigation messages through chained calls. A concrete subclass
 * supplies itself as TContext and holds the one _Msgs list. Each nested builder keeps that context
 * in And and appends one message per call, so messages come out in call order, even across
 * different builders that share a context. Builders with a TRootType stamp typeof(TRootType) into
 * every message as its root, while PopupBuilder and ModalBuilder emit root-free messages. GetMsgs
 * and the implicit conversion to Lst of INavMsg both freeze the entire shared list, not only the
 * messages the converting builder added.
 */
using System;
using System.Collections.Generic;
using RaltaTix.Functional;
using IS.Redux.Navigation.Navigation.Msgs;

namespace IS.Redux.Navigation.Navigation
{
    public abstract class NavigationBuilder<TContext> where TContext : NavigationBuilder<TContext>
    {
        /// <summary>
        /// Every builder created on this context shares this list, and nothing here clears it, so a
        /// later GetMsgs still includes earlier messages.
        /// </summary>
        private readonly List<INavMsg> _Msgs = new List<INavMsg>();

        /// <summary>
        /// Protected, so only subclasses can be constructed.
        /// </summary>
        protected NavigationBuilder()
        {
        }

        /// <summary>
        /// Records master-detail steps for root TRootType; SetDetail records a SetCurrentMsg rather
        /// than a push.
        /// </summary>
        public class MasterBuilder<TRootType>
        {
            /// <summary>
            /// The owning context, whose _Msgs list every call in this builder appends to.
            /// </summary>
            public TContext And { get; }

            public MasterBuilder(TContext context)
            {
                And = context;
            }
            
            /// <summary>
            /// Appends to the context's shared list and returns this so calls chain; it is private,
            /// so callers go through the typed methods.
            /// </summary>
            MasterBuilder<TRootType> WithMsg(INavMsg msg)
            {
                And._Msgs.Add(msg);
                return this;
            }

            public MasterBuilder<TRootType> SetAsAppRoot()
            {
                // The return value of WithMsg is ignored here; the effect is the same because
                // WithMsg returns this.
                WithMsg(new SetAppRootMsg(typeof(TRootType)));
                return this;
            }

            public MasterBuilder<TRootType> SetDetail<T>()
            {
                return SetDetail(typeof(T));
            }
            

            public MasterBuilder<TRootType> SetDetail(Type type)
            {
                // With TRootType = RootVm, SetDetail(typeof(DetailVm)) adds SetCurrentMsg(RootVm,
                // DetailVm).
                WithMsg(new SetCurrentMsg(typeof(TRootType), type));
                return this;
            }

            public MasterBuilder<TRootType> Reset()
            {
                // The ResetMsg carries only the root; NavBuilder.PopToRoot and TabbedBuilder.Reset
                // emit the same message.
                WithMsg(new ResetMsg(typeof(TRootType)));
                return this;
            }
            
            /// <summary>
            /// Lets the builder stand where an Lst of INavMsg is expected; the result is the whole
            /// shared list, including messages added by other builders on the same context.
            /// </summary>
            public static implicit operator Lst<INavMsg>(MasterBuilder<TRootType> masterBuilder)
            {
                return masterBuilder.And._Msgs.Freeze();
            }

            /// <summary>
            /// Same whole-list result as the implicit conversion above.
            /// </summary>
            public Lst<INavMsg> GetMsgs()
            {
                return And._Msgs.Freeze();
            }
        }

        /// <summary>
        /// Records stack navigation under root TRootType; every message it adds carries
        /// typeof(TRootType) as Root.
        /// </summary>
        public class NavBuilder<TRootType>
        {
            public TContext And { get; }

            public NavBuilder(TContext context)
            {
                And = context;
            }
            
            /// <summary>
            /// Appends to the shared list and returns this for chaining, as in the other builders.
            /// </summary>
            NavBuilder<TRootType> WithMsg(INavMsg msg)
            {
                And._Msgs.Add(msg);
                return this;
            }

            public NavBuilder<TRootType> SetAsAppRoot()
            {
                return WithMsg(new SetAppRootMsg(typeof(TRootType)));
            }

            public NavBuilder<TRootType> Push<T>()
            {
                return Push(typeof(T));
            }
            

            public NavBuilder<TRootType> Push(Type viewModel)
            {
                // Safe is left at its default of true; UnsafePush below is the only path in this
                // builder that passes false.
                return WithMsg(new PushMsg(typeof(TRootType), viewModel));
            }
            
            public NavBuilder<TRootType> UnsafePush<T>()
            {
                return UnsafePush(typeof(T));
            }
            

            public NavBuilder<TRootType> UnsafePush(Type viewModel)
            {
                return WithMsg(new PushMsg(typeof(TRootType), viewModel, false));
            }

            public NavBuilder<TRootType> Pop()
            {
                // The PopMsg carries only the root, with no view-model type.
                return WithMsg(new PopMsg(typeof(TRootType)));
            }

            public NavBuilder<TRootType> PopToRoot()
            {
                // Pop-to-root is expressed as a ResetMsg on this root, the same message that Reset
                // produces in the other builders.
                return WithMsg(new ResetMsg(typeof(TRootType)));
            }

            public NavBuilder<TRootType> Remove<T>()
            {
                return Remove(typeof(T));
            }
            

            public NavBuilder<TRootType> Remove(Type viewModel)
            {
                return WithMsg(new RemoveMsg(typeof(TRootType), viewModel));
            }
            
            public NavBuilder<TRootType> InsertBefore<TBefore, TViewModel>()
            {
                return InsertBefore(typeof(TBefore), typeof(TViewModel));
            }
            

            /// <summary>
            /// before is the existing entry and viewModel is the one inserted ahead of it; for
            /// example, InsertBefore&lt;B, A&gt;() on root R adds InsertBeforeMsg(R, B, A).
            /// </summary>
            public NavBuilder<TRootType> InsertBefore(Type before, Type viewModel)
            {
                return WithMsg(new InsertBeforeMsg(typeof(TRootType), before, viewModel));
            }
            
            /// <summary>
            /// Yields the whole shared list, not just the messages added through this builder.
            /// </summary>
            public static implicit operator Lst<INavMsg>(NavBuilder<TRootType> masterBuilder)
            {
                return masterBuilder.And._Msgs.Freeze();
            }

            public Lst<INavMsg> GetMsgs()
            {
                return And._Msgs.Freeze();
            }
        }

        /// <summary>
        /// Records tab navigation for root TRootType: tabs are added with PushMsg and selected with
        /// SetCurrentMsg.
        /// </summary>
        public class TabbedBuilder<TRootType>
        {
            public TContext And { get; }

            public TabbedBuilder(TContext context)
            {
                And = context;
            }
            
            TabbedBuilder<TRootType> WithMsg(INavMsg msg)
            {
                And._Msgs.Add(msg);
                return this;
            }
            public TabbedBuilder<TRootType> SetAsAppRoot()
            {
                return WithMsg(new SetAppRootMsg(typeof(TRootType)));
            }
            public TabbedBuilder<TRootType> SetCurrent<T>()
            {
                return SetCurrent(typeof(T));
            }
            public TabbedBuilder<TRootType> SetCurrent(Type current)
            {
                return WithMsg(new SetCurrentMsg(typeof(TRootType), current));
            }
            public TabbedBuilder<TRootType> Push<T>()
            {
                return Push(typeof(T));
            }
            public TabbedBuilder<TRootType> Push(Type master)
            {
                // Uses the default Safe of true; this builder has no unsafe variant.
                return WithMsg(new PushMsg(typeof(TRootType), master));
            }
            public TabbedBuilder<TRootType> Pop()
            {
                return WithMsg(new PopMsg(typeof(TRootType)));
            }
            public TabbedBuilder<TRootType> Remove<T>()
            {
                return Remove(typeof(T));
            }
            public TabbedBuilder<TRootType> Remove(Type master)
            {
                return WithMsg(new RemoveMsg(typeof(TRootType), master));
            }

            public TabbedBuilder<TRootType> Reset()
            {
                return WithMsg(new ResetMsg(typeof(TRootType)));
            }
            /// <summary>
            /// Pushes each type through Push in array order, so on root R, WithChildren(typeof(A),
            /// typeof(B)) adds PushMsg(R, A) and then PushMsg(R, B). An empty array adds nothing, a
            /// null array throws when enumerated, and self always ends up as this.
            /// </summary>
            public TabbedBuilder<TRootType> WithChildren(params Type[] children)
            {
                TabbedBuilder<TRootType> self = this;
                foreach (var type in children)
                {
                    self = Push(type);
                }
                return self;
            }
            
            /// <summary>
            /// Yields the whole shared list, including messages added by other builders on the same
            /// context.
            /// </summary>
            public static implicit operator Lst<INavMsg>(TabbedBuilder<TRootType> masterBuilder)
            {
                return masterBuilder.And._Msgs.Freeze();
            }

            public Lst<INavMsg> GetMsgs()
            {
                return And._Msgs.Freeze();
            }
        }

        /// <summary>
        /// Records popup steps; these messages carry no root, only a view-model type where one is
        /// needed.
        /// </summary>
        public class PopupBuilder
        {
            public TContext And { get; }

            public PopupBuilder(TContext context)
            {
                And = context;
            }
            
            PopupBuilder WithMsg(INavMsg msg)
            {
                And._Msgs.Add(msg);
                return this;
            }

            public PopupBuilder Push<T>()
            {
                return Push(typeof(T));
            }
            public PopupBuilder Push(Type viewModel)
            {
                // Safe keeps its default of true; UnsafePush below passes false.
                return WithMsg(new PushPopupMsg(viewModel));
            }
            
            public PopupBuilder UnsafePush<T>()
            {
                return UnsafePush(typeof(T));
            }
            public PopupBuilder UnsafePush(Type viewModel)
            {
                return WithMsg(new PushPopupMsg(viewModel, false));
            }

            public PopupBuilder Pop()
            {
                // The PopPopupMsg names no popup; PopAll below emits PopAllPopupMsg instead.
                return WithMsg(new PopPopupMsg());
            }

            public PopupBuilder PopAll()
            {
                return WithMsg(new PopAllPopupMsg());
            }
            
            public PopupBuilder Remove<T>()
            {
                return Remove(typeof(T));
            }
            
            public PopupBuilder Remove(Type viewModel)
            {
                // The popup to remove is identified only by its view-model type.
                return WithMsg(new RemovePopupMsg(viewModel));
            }
            
            /// <summary>
            /// Yields the whole shared list, not only the popup messages.
            /// </summary>
            public static implicit operator Lst<INavMsg>(PopupBuilder masterBuilder)
            {
                return masterBuilder.And._Msgs.Freeze();
            }

            public Lst<INavMsg> GetMsgs()
            {
                return And._Msgs.Freeze();
            }
        }

        /// <summary>
        /// Records modal steps; like PopupBuilder it has no root, and it offers no Remove, only
        /// PopModal and PopAll.
        /// </summary>
        public class ModalBuilder
        {
            public TContext And { get; }

            public ModalBuilder(TContext context)
            {
                And = context;
            }
            
            ModalBuilder WithMsg(INavMsg msg)
            {
                And._Msgs.Add(msg);
                return this;
            }

            public ModalBuilder Push<T>()
            {
                return Push(typeof(T));
            }
            public ModalBuilder Push(Type viewModel)
            {
                // Safe keeps its default of true; UnsafePush below passes false.
                return WithMsg(new PushModalMsg(viewModel));
            }
            
            public ModalBuilder UnsafePush<T>()
            {
                return UnsafePush(typeof(T));
            }
            public ModalBuilder UnsafePush(Type viewModel)
            {
                return WithMsg(new PushModalMsg(viewModel, false));
            }

            public ModalBuilder PopModal()
            {
                return WithMsg(new PopModalMsg());
            }

            public ModalBuilder PopAll()
            {
                return WithMsg(new PopAllModalsMsg());
            }
            
            /// <summary>
            /// Yields the whole shared list, not only the modal messages.
            /// </summary>
            public static implicit operator Lst<INavMsg>(ModalBuilder masterBuilder)
            {
                return masterBuilder.And._Msgs.Freeze();
            }

            public Lst<INavMsg> GetMsgs()
            {
                return And._Msgs.Freeze();
            }
        }
    }
}
