/*
 * Holds the account data returned for one billing account: its messages, web user, payment state,
 * inserts, custom messages, prepaid items and contacts, with flags for what the user may manage.
 * It also defines the invoice delivery choices, each with a second name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using eBill.Models.Alerts;

namespace eBill.Models.Account
{
    public class AccountResponse
    {
        public List<AlertMessage> Messages { get; set; }
        public WebUser WebUser { get; set; }
        public int AccountID { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public InvoiceDeliveryMethod InvoiceDeliveryMethod { get; set; }
        public PaymentAccount PaymentAccount { get; set; }

        /// <summary>
        /// BillStuffers and CustomMessages start as empty lists so they can be enumerated without a
        /// null check; the other lists stay null until assigned.
        /// </summary>
        public List<BillStuffer> BillStuffers { get; set; } = new List<BillStuffer>();

        public List<CustomMessage> CustomMessages { get; set; } = new List<CustomMessage>();

        public List<PrepaidPlanItem> PrepaidItems { get; set; }

        public List<AccountContact> AccountContacts { get; set; }

        public bool IsContactManager { get; set; }
        public bool IsRouterManager { get; set; }

        public bool CanManageInvoicePreferences { get; set; }
    }

    public enum InvoiceDeliveryMethod
    {
        PaperOnly = 0,
        WebOnly = 1,
        Both = 2,

        // The names the view models use for the same values.
        SendInvoice = PaperOnly,
        Paperless = WebOnly,
        PaperAndWeb = Both
    }
}
