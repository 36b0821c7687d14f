/*
 * Adds to DashboardPage a code-built item template for prepaid plans, using the CommunityToolkit
 * Markup Bind extension instead of XAML.
 */
using eBill.Models.Account;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace eBill.Forms.Dashboard
{
    public partial class DashboardPage
    {
        /// <summary>
        /// Each item renders as a vertical stack of three labels bound by name to Service,
        /// Description and Price, so each item's binding context must expose those properties.
        /// </summary>
        private static DataTemplate CreatePrepaidPlanTemplate()
        {
            return new DataTemplate(() => new StackLayout
            {
                Children =
                {
                    new Label()
                        .Bind(Label.TextProperty, nameof(PrepaidPlanItem.Service)),

                    new Label()
                        .Bind(Label.TextProperty, nameof(PrepaidPlanItem.Description)),

                    new Label()
                        .Bind(Label.TextProperty, nameof(PrepaidPlanItem.Price))
                }
            });
        }
    }
}
