/*
 * XAML markup extension that builds a dictionary from six key objects to the six matching
 * LayoutState values. The result is meant to be the converter parameter of ObjectToStateExtension.
 */
namespace eBill.Forms.Extensions
{
    using System;
    using System.Collections.Generic;
    using global::Xamarin.CommunityToolkit.UI.Views;
    using global::Xamarin.Forms.Xaml;

    public class StateMappingExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Dictionary<object, LayoutState>()
            {
                {this.None, LayoutState.None},
                {this.Loading, LayoutState.Loading},
                {this.Saving, LayoutState.Saving},
                {this.Success, LayoutState.Success},
                {this.Error, LayoutState.Error},
                {this.Empty, LayoutState.Empty}
            };
        }

        /// <summary>
        /// Each key defaults to its own new object, so an unset key matches no real bound value.
        /// Setting two keys to equal values makes the dictionary initializer throw on the
        /// duplicate.
        /// </summary>
        public object None { get; set; } = new();
        public object Loading { get; set; } = new();
        public object Saving { get; set; } = new();
        public object Success { get; set; } = new();
        public object Error { get; set; } = new();
        public object Empty { get; set; } = new();
    }
}
