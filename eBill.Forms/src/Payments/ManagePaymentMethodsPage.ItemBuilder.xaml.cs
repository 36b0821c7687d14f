/*
 * Builds one list entry for a saved payment method and appends it to the page's ListView. Fields
 * from an observable stream of payment wrappers fill a three-row, two-column grid inside a stack
 * layout, and a tap on the stack invokes the wrapper's select command.
 */
using System;
using System.Reactive.Linq;
using eBill.Forms.BasePages;
using eBill.ViewModels.Payments;
using ImageButton = eBill.Forms.Controls.ImageButton;
using IS.Essentials.Interfaces;
using IS.Forms.Bindables.Edits;
using IS.Forms.Bindables.MenuItems;
using IS.Forms.Helpers;
using Reactive.Bindings;
using System.Linq.Expressions;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;

using eBill.Forms.Resources; using eBill.Forms;
using ScrollView = IS.Widgets.ScrollView;
using ViewExtensions = IS.Forms.Helpers.ViewExtensions;

namespace eBill.Forms.Payments
{
    public partial class ManagePaymentMethodsPage : BasePage
    {
        /// <summary>
        /// The label bindings use obs as their source, so each wrapper pushed on the stream
        /// refreshes their text; one call adds one entry.
        /// </summary>
        void buildItem(IObservable<PaymentWrapper> obs)
        {
            // Column 0 stretches for the text labels and column 1 sizes to the icon.
            var grid = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Auto}
                }
            };
            
            // This visibility binding gives no source, so LastFour resolves against the view's
            // binding context rather than obs.
            var mainView = new StackLayout
            {
                Spacing = 10
            }.Bind(
                    IS.Forms.Helpers.ViewExtensions.VisibilityPropertyProperty,
                    nameof(ViewModel.PaymentWrapper.LastFour),
                    BindingMode.OneWay
                ).Add(1.ToRow(), 0.ToColumn(), grid);
            #region Labels
            // Each convert formats from the whole wrapper: LastFour "1234" shows "Card ending in
            // 1234", a bank account named "Checking" shows "Name on Bank Account: Checking", and a
            // null ExpirationDate shows "Expiration: N/A".
            grid.Add(0.ToRow(), 0.ToColumn(), new Label { 
               FontAttributes = FontAttributes.Bold
            }.Bind(nameof(PaymentWrapper.LastFour),
                BindingMode.OneWay,
                source: obs,
                convert: (a) => $"Card ending in {a.LastFour}"))
            .Add(0.ToRow(), 1.ToColumn(), new ContentView().Add(new Image().With(a => ViewExtensions.SetBinding(a,
                Image.SourceProperty,
                nameof(PaymentWrapper.IconString)))))
            .Add(1.ToRow(), 0.ToColumn(), new Label().Bind(
                    nameof(PaymentWrapper.Name),
                    BindingMode.OneWay,
                source: obs,
                convert: (a) => $"{(a.Type == PaymentType.Card ? "Card Nickname: " : "Name on Bank Account:")} {a.Name}")
            
            )
            .Add(2.ToRow(), 0.ToColumn(),new Label().Bind(
                nameof(PaymentWrapper.ExpirationDate),
                BindingMode.OneWay,
                source: obs,
                convert: (a) => $"{(a.ExpirationDate == null ? "Expiration: N/A" : "Expires: " + a.ExpirationDate.Value.ToString("MM/yy"))}" )
            )
            .AddAutoSplitter()
            ;
            #endregion
            
            // The tap calls the wrapper's SelectCommand with CommandParm as its parameter, both
            // taken from obs.
            mainView
                .BindTapGestureRecognizer(obs, nameof(PaymentWrapper.SelectCommand), 
                    nameof(PaymentWrapper.CommandParm));
            
            this.ListView.AddItem(mainView);
            
        }
    }
}
