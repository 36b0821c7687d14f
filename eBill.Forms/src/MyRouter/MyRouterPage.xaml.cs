/*
 * Fades in ActionLayout whenever the bound router view model has a selected router and device
 * loading is complete, and ties that subscription to the view model's Disposables.
 */
using System;
using eBill.Forms.BasePages;
using eBill.ViewModels.MyRouter;
using eBill.ViewModels.Base;
using Reactive.Bindings.Extensions;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter
{
    /// <inheritdoc />
    /// <summary>
    /// Page for viewing and managing the router
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRouterPage : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyRouterPage"/> class.
        /// </summary>
        public MyRouterPage()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, gets no subscription.
            if (!(BindingContext is MyRouterViewModel vm))
                return;
            
            // CombineLatest emits once both sources have produced a value, then again on each
            // change to either.
            vm.Routers.SelectedItem.CombineLatest(vm.LoadingDevices, (device, state) => device != null && state == LoadState.Complete)
                .Subscribe(async shouldAnimate =>
                {
                    if (shouldAnimate)
                    {
                        // Opacity is set to zero instantly so the 500 ms fade always starts fully
                        // transparent.
                        await ActionLayout.FadeTo(0, 0);
                        await ActionLayout.FadeTo(1, 500);
                    }
                }).AddTo(vm.Disposables);
        }
    }
}
