/*
 * Holds a boolean the user flips with ToggleCommand, starting from whatever baseValue last
 * emitted; each new base value restarts from that value and drops earlier toggles.
 */
using RaltaTix.Functional;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace eBill.ViewModels.Base {
    public class ToggleProperty : IDisposable {
        public ReactiveCommand ToggleCommand { get; }

        public ReadOnlyReactiveProperty<bool> IsVisible { get; }

        public ReactiveProperty<bool> Toggled { get; }
        private readonly CompositeDisposable _Disposables = new CompositeDisposable();
        public ToggleProperty(
            IObservable<bool> baseValue,
            IObservable<bool> isVisible) {
            IsVisible = isVisible.ToReadOnlyReactiveProperty()
                                 .AddTo(_Disposables);

            ToggleCommand = new ReactiveCommand()
                        .AddTo(_Disposables);

            // Example: base false, two executions give true then false; if base then emits true,
            // Toggled becomes true and the next execution gives false. Toggled reads false until
            // baseValue emits.
            Toggled = baseValue
                      .Select(i => ToggleCommand
                                    .ScanImmediate(i, (curr, _) => !curr))
                      .Switch()
                      .ToReactiveProperty(false)
                      .AddTo(_Disposables);
        }

        public void Dispose() {
            _Disposables.Dispose();
        }
    }
}
