/*
 * Builds the data template for extra flyout menu entries. Each CustomMenuOption becomes an
 * IconWrapper that shows the option's icon with its display name as content, and tapping it runs
 * the flyout view model's command for that option.
 */
using eBill.Forms.Controls;
using eBill.Forms.Converters;
using eBill.Models;
using eBill.ViewModels.Document;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.Notices;
using eBill.ViewModels.Utilities;
using MediatR;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Initialization
{
    public partial class MainFlyoutPage : FlyoutPage
    {
        /// <summary>
        /// Template for an additional menu option shown in the flyout
        /// </summary>
        private static DataTemplate CreateAdditionalMenuItemTemplate()
        {
            // The factory runs once for each item, so every option gets its own label and wrapper.
            return new DataTemplate
            (
                () =>
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, nameof(CustomMenuOption.DisplayName));

                    var icon = new IconWrapper();

                    // The command comes from the nearest ancestor whose binding context is a
                    // MainFlyoutViewModel, because the item's own binding context is the option,
                    // not the view model.
                    icon.SetBinding
                    (
                        IconWrapper.CommandProperty,
                        new Binding
                        (
                            "AdditionalMenuItemCommand",
                            source: new RelativeBindingSource
                            (
                                RelativeBindingSourceMode.FindAncestorBindingContext,
                                typeof(MainFlyoutViewModel)
                            )
                        )
                    );

                    // Binding to "." passes the whole CustomMenuOption as the command parameter.
                    icon.SetBinding(IconWrapper.CommandParameterProperty, new Binding("."));

                    icon.SetBinding
                    (
                        IconWrapper.IconProperty,
                        new Binding(nameof(CustomMenuOption.IconUnicode), converter: new UnicodeStringToEscapedConverter())
                    );

                    icon.SetBinding(IconWrapper.IconFontProperty, nameof(CustomMenuOption.IconFont));

                    icon.Content = label;

                    return icon;
                }
            );
        }
    }
}
