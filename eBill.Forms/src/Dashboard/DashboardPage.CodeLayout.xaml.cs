/*
 * Builds the dashboard view in code, binding labels, panels and buttons by path to view-model
 * values and commands. Appearing runs the main activity command and plays the animation; unloading
 * disposes the AutoPay modal first.
 */
using System;
using eBill.Forms.BasePages;

using eBill.Forms.MainFlow;
using eBill.Forms.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eBill.Forms.Dashboard{
	public partial class DashboardPage : BasePage {
		/// <summary>
		/// Kept as a field because OnAppearing plays it after InitializeComponent has created it.
		/// </summary>
		private Lottie.Forms.AnimationView TasksCompletedAnimation;

		public DashboardPage() {
			InitializeComponent();
			UISuppressKeyboardEnabled = true;
		}

		private void InitializeComponent() {
			ControlTemplate = new ControlTemplate(() => new ContentPresenter());

			var accountStatusLabel = new Label();
			accountStatusLabel.SetBinding(Label.TextProperty, "AccountStatus.Value");

			var refreshButton = CreateCommandButton("Refresh", "LoadAccountDataCommand");
			var signOutButton = CreateCommandButton("Sign out", "SignOutCommand");
			var homepageButton = CreateCommandButton("Homepage", "OpenHomepageCommand");

			var prepaidPanel = new StackLayout();
			prepaidPanel.SetBinding(VisualElement.IsVisibleProperty, "IsPrepaidPlan.Value");

			var paymentManagementButton = CreateCommandButton("Manage payments", "ShowPaymentManagementCommand");

			var upcomingPurchaseLabel = new Label { Text = "Upcoming purchase" };
			upcomingPurchaseLabel.SetBinding(VisualElement.IsVisibleProperty, "HasUpcomingPrepaidPurchase.Value");

			var upcomingPurchasePanel = new StackLayout();
			upcomingPurchasePanel.SetBinding(VisualElement.IsVisibleProperty, "HasUpcomingPrepaidPurchase.Value");

			var paymentHistoryButton = CreateCommandButton("Payment history", "ShowPaymentHistoryCommand");

			var lastPaymentDateLabel = new Label();
			lastPaymentDateLabel.SetBinding(Label.TextProperty, "LastPaymentDate.Value", stringFormat: "{0:d}");

			var eCommButton = CreateCommandButton("Buy online", "OpenECommCommand");

			var prepaidPlansLayout = new StackLayout();
			BindableLayout.SetItemTemplate(prepaidPlansLayout, new DataTemplate(() => {
				var planLabel = new Label();
				planLabel.SetBinding(Label.TextProperty, ".");
				return planLabel;
			}));
			prepaidPlansLayout.SetBinding(BindableLayout.ItemsSourceProperty, "PrepaidPlans.Value");

			upcomingPurchasePanel.Children.Add(paymentHistoryButton);
			upcomingPurchasePanel.Children.Add(lastPaymentDateLabel);
			upcomingPurchasePanel.Children.Add(eCommButton);
			upcomingPurchasePanel.Children.Add(prepaidPlansLayout);

			prepaidPanel.Children.Add(paymentManagementButton);
			prepaidPanel.Children.Add(upcomingPurchaseLabel);
			prepaidPanel.Children.Add(upcomingPurchasePanel);

			var billPayButton = CreateCommandButton("Pay bill", "ShowBillPayCommand");

			var currentPaymentLabel = new Label();
			currentPaymentLabel.SetBinding(Label.TextProperty, "CurrentPayment.Value", stringFormat: "{0:C}");

			var paymentDueDateLabel = new Label();
			paymentDueDateLabel.SetBinding(Label.TextProperty, "PaymentDueDate.Value", stringFormat: "{0:d}");

			var autoPayButton = CreateCommandButton("Set up AutoPay", "SetupAutoPayCommand");

			var paperlessLabel = new Label { Text = "Paperless invoices" };
			paperlessLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEnrolledInPaperlessInvoices.Value");

			var invoicePreferencesButton = CreateCommandButton("Invoice preferences", "ViewInvoicePreferencesCommand");

			var newNoticesLabel = new Label { Text = "New notices" };
			newNoticesLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNewNotices.Value");

			var noticesButton = CreateCommandButton("Notices", "ShowNoticesCommand");

			TasksCompletedAnimation = new Lottie.Forms.AnimationView();
			TasksCompletedAnimation.SetBinding(VisualElement.IsVisibleProperty, "TasksComplete.Value");

			var stack = new StackLayout();
			stack.Children.Add(accountStatusLabel);
			stack.Children.Add(refreshButton);
			stack.Children.Add(signOutButton);
			stack.Children.Add(homepageButton);
			stack.Children.Add(prepaidPanel);
			stack.Children.Add(billPayButton);
			stack.Children.Add(currentPaymentLabel);
			stack.Children.Add(paymentDueDateLabel);
			stack.Children.Add(autoPayButton);
			stack.Children.Add(paperlessLabel);
			stack.Children.Add(invoicePreferencesButton);
			stack.Children.Add(newNoticesLabel);
			stack.Children.Add(noticesButton);
			stack.Children.Add(TasksCompletedAnimation);

			Content = new ScrollView { Content = stack };
		}

		/// <summary>
		/// Only Command is bound; the label text stays fixed.
		/// </summary>
		private static Button CreateCommandButton(string text, string commandPath) {
			var button = new Button { Text = text };
			button.SetBinding(Button.CommandProperty, commandPath);
			return button;
		}

		private void OnExitApplicationTapped(object sender, EventArgs args) {
			Essentials.Terminate();
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			ViewModel
				.MainActivityCommand
				.Execute();

			TasksCompletedAnimation
				.Play();
		}

		protected override void OnPageUnloaded() {
			ViewModel
				.DisposeAutoPaySetupModal();

			base.OnPageUnloaded();
		}
	}
}
