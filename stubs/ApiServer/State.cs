// Stands in for the company's data store behind its server and the gateway's company register:
// the shape of seed.json and the in-memory state the endpoints in Program.cs read and change.
using System;
using System.Collections.Generic;
using System.Linq;
using eBill.Models;
using eBill.Models.Account;
using eBill.Models.Alerts;
using Newtonsoft.Json;

namespace ApiServer
{
    public class Seed
    {
        public string MinAppVersion { get; set; }
        public List<Company> Companies { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<Account> Accounts { get; set; } = new();
        /// <summary>Bank names by routing number, for bank accounts added by customers.</summary>
        public Dictionary<string, string> BankNames { get; set; } = new();
    }

    public class Company
    {
        /// <summary>The path segment of the company's ApiUrl ({base}/{Id}).</summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string BrandingToken { get; set; }
        public List<string> ZipCodes { get; set; } = new();
        public string PaymentTermsHtml { get; set; }
        public SiteSettingsResponse Settings { get; set; }
        public List<CityState> Cities { get; set; } = new();
        public List<Listing> Directory { get; set; } = new();
        /// <summary>The addresses the post office knows, in their certified form.</summary>
        public List<eBill.Models.ContactAddress> CertifiedAddresses { get; set; } = new();
        /// <summary>Invoices that register a new login or link an account to a login.</summary>
        public List<Registration> Registrations { get; set; } = new();
    }

    public class Listing : DirectoryListing
    {
        public string City { get; set; }
    }

    public class Registration
    {
        public string InvoiceNumber { get; set; }
        public decimal AmountDue { get; set; }
        public int AccountID { get; set; }
        [JsonIgnore] public bool Begun { get; set; }
    }

    public class User
    {
        public string Company { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string PrimaryEmail { get; set; }
        public List<string> SecondaryEmails { get; set; } = new();
        public int? QuestionId { get; set; }
        public string Answer { get; set; }
        public string Phone { get; set; }
        public bool IsActive { get; set; } = true;
        public List<int> Accounts { get; set; } = new();
        /// <summary>1: the password must change, 2: the security question must be set (ConflictCodes).</summary>
        public int? Conflict { get; set; }
    }

    public class Bill : Invoice
    {
        public decimal Amount { get; set; }
    }

    public class UsageLine
    {
        public string Service { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public decimal Charge { get; set; }
    }

    public class Account
    {
        public int AccountID { get; set; }
        public string Company { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public InvoiceDeliveryMethod InvoiceDeliveryMethod { get; set; }
        public bool IsContactManager { get; set; }
        public bool IsRouterManager { get; set; }
        public bool CanManageInvoicePreferences { get; set; }
        /// <summary>Balance and permissions; RemainingDue and AutoPay are worked out on every read.</summary>
        public PaymentAccount PaymentAccount { get; set; }
        /// <summary>The due date, as days from the server's start.</summary>
        public int DueInDays { get; set; }
        public decimal PastDueAmount { get; set; }
        public PaymentDetailsResponse.TransactionFee CreditCardTransactionFee { get; set; }
        public PaymentMethods PaymentMethods { get; set; }
        public int? AutoPayDay { get; set; }
        public int[] AvailableACHDrawDays { get; set; } = Array.Empty<int>();
        public int[] AvailableCardChargeDays { get; set; } = Array.Empty<int>();
        public int DefaultACHDay { get; set; }
        public int DefaultCCDay { get; set; }
        public List<AlertMessage> Messages { get; set; } = new();
        public List<CustomMessage> CustomMessages { get; set; } = new();
        public List<Bill> Invoices { get; set; } = new();
        public List<PastPayment> PastPayments { get; set; } = new();
        public List<DepositDetail> Deposits { get; set; } = new();
        public List<PrepaidPlanItem> PrepaidItems { get; set; }
        public List<AccountContact> AccountContacts { get; set; } = new();
        public List<Service> Services { get; set; } = new();
        public List<TroubleTicket> TroubleTickets { get; set; } = new();
        public List<Device> Devices { get; set; } = new();
        public Dictionary<long, List<LANDeviceHost>> LANHosts { get; set; } = new();
        public List<UsageLine> Usage { get; set; } = new();

        public decimal RemainingDue => Math.Max(0, PaymentAccount.AmountDue - PaymentAccount.PendingPayments);

        public static string Describe(CreditCard c) => $"{c.CardType} ending in {c.LastFourCardNumber}";
        public static string Describe(BankAccount b) => $"{b.AccountType} ending in {b.LastFourBankAccountNumber}";
    }

    public class Session
    {
        public string Company { get; set; }
        public string Username { get; set; }
        public int Aid { get; set; }
    }

    /// <summary>A payment, AutoPay or auto-renew step waiting for the customer to accept the terms.</summary>
    public class PaySession
    {
        public string Kind { get; set; }
        public int Aid { get; set; }
        public decimal Amount { get; set; }
        public decimal Fee { get; set; }
        public string CreditCardId { get; set; }
        public string BankAccountId { get; set; }
        public int Day { get; set; }
        public List<int> ServiceIds { get; set; }
    }

    public class Recovery
    {
        public User User { get; set; }
        public string Code { get; set; }
        public bool CodeOk { get; set; }
        public bool AnswerOk { get; set; }
        public DateTime Started { get; set; }
    }
}
