/*
 * Builds this page's visual tree at runtime by loading the XAML tied to the BeginBillPayPage type
 * onto the current instance.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using eBill.Forms.Extensions;
using eBill.Forms.Resources.Animations.Effects;
using eBill.Forms.Resources.Images;
using eBill.Forms.Resources.Theme;
using eBill.Forms.Services;
using eBill.Forms.Views.Controls;
using eBill.Forms.Views.Grids;
using eBill.ViewModels.Payments;
using eBill.Forms.BasePages;
using eBill.Models;
using IS.Widgets;

namespace eBill.Forms.Payments
{
	public partial class BeginBillPayPage : BasePage
	{
		void __InitComponentRuntime()
		{
			// The XAML is applied to this existing page object rather than creating a new one.
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(BeginBillPayPage));
		}
	}
}
