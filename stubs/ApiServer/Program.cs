// Stands in for the company's server (its REST API under {ApiUrl}/api, the hosted card form, the
// usage page, invoice and notice PDFs) and for the company-lookup gateway
// (/api/companies/branding/lookup), which can't be had here. Each company's ApiUrl is
// {this server}/{company id}. The state is loaded from seed.json beside the program and kept in
// memory. Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
// Options: --Seed <file>, --MinAppVersion <version> (overrides the seed's minimum app version),
// --TokenKey <text> (signs the tokens, so a run with the same key takes the logins of an earlier run).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ApiServer;
using eBill.Models;
using eBill.Models.Account;
using eBill.Models.PasswordRecovery;
using eBill.Models.Registration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AddressModel = eBill.Models.Account.ContactAddress;
using PR = eBill.Models.EBillErrorCodes.PasswordRecovery;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddSimpleConsole(o => o.SingleLine = true).AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var log = app.Logger;
var seedPath = app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
var minVersion = ParseVersion(app.Configuration["MinAppVersion"] ?? seed.MinAppVersion) ?? new Version(0, 0);
foreach (var a in seed.Accounts) a.PaymentAccount.PaymentDueDate = DateTime.Today.AddDays(a.DueInDays);
var notices = seed.Companies.Where(c => c.Settings.BillStuffer != null)
    .ToDictionary(c => c.Id, c => Documents.Pdf(c.Settings.BillStuffer.Label, new[] { c.Name, c.Settings.BillStuffer.Description }));
foreach (var c in seed.Companies.Where(c => notices.ContainsKey(c.Id))) c.Settings.BillStuffer.SizeInBytes = notices[c.Id].Length;

var tokens = new Dictionary<string, Session>();
var paySessions = new Dictionary<Guid, PaySession>();
var recoveries = new Dictionary<Guid, Recovery>();
var cardForms = new Dictionary<Guid, Session>();
var jwtKey = app.Configuration["TokenKey"] is string tokenKey ? SHA256.HashData(Encoding.UTF8.GetBytes(tokenKey)) : RandomNumberGenerator.GetBytes(32);
var gate = new SemaphoreSlim(1);
var nextId = 5000;
const string AppAgent = "eBill Mobile App/";

// One request at a time (the state is plain lists); the app's version travels in its User-Agent.
app.Use(async (ctx, next) =>
{
    await gate.WaitAsync();
    try
    {
        var agent = ctx.Request.Headers.UserAgent.ToString();
        var version = agent.StartsWith(AppAgent) ? ParseVersion(agent.Substring(AppAgent.Length).Split(' ')[0]) : null;
        if (version != null && version < minVersion)
            await Fail(426, 100, $"App version {version} is no longer supported; {minVersion} or later is required.").ExecuteAsync(ctx);
        else
            await next();
    }
    finally { gate.Release(); }
    log.LogInformation("{Method} {Path}{Query} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
});

// ---- gateway, images, notices (no auth) ----
app.MapGet("/api/companies/branding/lookup", (HttpContext ctx) =>
{
    string zip = ctx.Request.Query["zipCode"], token = ctx.Request.Query["BrandingToken"];
    var found = seed.Companies.Where(c => zip != null
        ? c.ZipCodes.Contains(zip.Trim())
        : token != null && string.Equals(c.BrandingToken, token.Replace("-", ""), StringComparison.OrdinalIgnoreCase));
    return Json(ctx, new
    {
        Companies = found.Select(c => new CompanyInfo("{base}/" + c.Id, c.Name, Theme(c, "Light")?.CompanyLogoUrl, Theme(c, "Dark")?.CompanyLogoUrl)).ToList()
    });
});
app.MapGet("/img/{name}", () => Results.Bytes(Documents.Png, "image/png"));
app.MapGet("/{company}/files/notice.pdf", (string company) =>
    notices.TryGetValue(company, out var pdf) ? Results.Bytes(pdf, "application/pdf") : Results.NotFound());

// ---- company API ----
var api = app.MapGroup("/{company}/api").AddEndpointFilter(async (f, next) =>
{
    var company = seed.Companies.FirstOrDefault(c => c.Id == (string)f.HttpContext.Request.RouteValues["company"]);
    if (company == null) return Results.NotFound();
    f.HttpContext.Items["company"] = company;
    return await next(f);
});
var authAny = api.MapGroup("").AddEndpointFilter(async (f, next) => Authorize(f.HttpContext, false) ?? await next(f));
var auth = api.MapGroup("").AddEndpointFilter(async (f, next) => Authorize(f.HttpContext, true) ?? await next(f));

api.MapGet("/v2/sitesettings", (HttpContext ctx) => Json(ctx, Co(ctx).Settings));

api.MapPost("/v2/security", (HttpContext ctx, LoginRequest r) =>
{
    var user = FindUser(Co(ctx), r.Username);
    if (user == null || user.Password != r.Password) return Fail(400, 100, "The username or password is incorrect.");
    if (!user.IsActive || user.Accounts.Count == 0) return Fail(400, 100, "This login has no active billing account. Please contact your provider.");
    return Json(ctx, new { AuthKey = Issue(new Session { Company = user.Company, Username = user.Username, Aid = user.Accounts[0] }) });
});

// ---- password recovery (anonymous; the code goes to the log as the e-mail or text would carry it) ----
api.MapGet("/v2/passwordrecovery/lookup", (HttpContext ctx) =>
{
    string email = ctx.Request.Query["Email"];
    var matches = seed.Users.Where(u => u.Company == Co(ctx).Id && Same(u.PrimaryEmail, email)).ToList();
    if (matches.Count == 0) return Fail(400, (int)PR.EMAIL_NOT_FOUND, "No login uses that e-mail address.");
    if (matches.Count > 1) return Fail(400, (int)PR.MULTIPLE_EMAIL_MATCHES, "More than one login uses that e-mail address. Please contact your provider.");
    var user = matches[0];
    if (!user.IsActive) return Fail(400, (int)PR.WEB_USER_INACTIVE, "This login is inactive. Please contact your provider.");
    if (user.Accounts.Count == 0) return Fail(400, (int)PR.NO_BILLING_ACCOUNT, "This login has no billing account. Please contact your provider.");
    var id = Guid.NewGuid();
    recoveries[id] = new Recovery { User = user, Started = DateTime.UtcNow };
    var options = new List<PasswordRecoveryContactOption> { new() { ContactMethod = PasswordRecoveryCodeMethod.Email, MaskedContactDisplayOption = MaskEmail(user.PrimaryEmail) } };
    if (!string.IsNullOrEmpty(user.Phone))
        options.Add(new() { ContactMethod = PasswordRecoveryCodeMethod.SMS, MaskedContactDisplayOption = "(***) ***-" + Digits(user.Phone)[^4..] });
    return Json(ctx, new PasswordRecoveryLookupResponse { SessionID = id, ContactOptions = options });
});
api.MapPost("/v2/passwordrecovery/sendcode", (HttpContext ctx, RecoveryRequest r) =>
{
    if (FindRecovery(r.SessionID, out var rec) is { } error) return error;
    var to = r.ContactMethod == PasswordRecoveryCodeMethod.Email ? rec.User.PrimaryEmail : rec.User.Phone;
    if (string.IsNullOrEmpty(to)) return Fail(400, (int)PR.CODE_FAILED_TO_SEND, "The code could not be sent that way.");
    rec.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
    rec.CodeOk = rec.AnswerOk = false;
    log.LogWarning("Recovery code for {User} sent by {Method} to {To}: {Code}", rec.User.Username, r.ContactMethod, to, rec.Code);
    return Results.Ok();
});
api.MapPost("/v2/passwordrecovery/validatecode", (HttpContext ctx, RecoveryRequest r) =>
{
    if (FindRecovery(r.SessionID, out var rec) is { } error) return error;
    if (rec.Code == null) return Fail(400, (int)PR.CODE_NEVER_SENT, "Please ask for a code first.");
    if (rec.Code != r.RecoveryCode?.Trim()) return Fail(400, (int)PR.CODE_INCORRECT, "The code is incorrect.");
    rec.CodeOk = true;
    return Json(ctx, new ValidateRecoveryCodeResponse
    {
        SecurityQuestion = Question(Co(ctx), rec.User.QuestionId)?.Question,
        SecurityQuestionRequired = rec.User.QuestionId != null,
        PasswordRequirement = Co(ctx).Settings.PasswordRequirements,
    });
});
api.MapPost("/v2/passwordrecovery/validaterecoveryquestion", (HttpContext ctx, RecoveryRequest r) =>
{
    if (FindRecovery(r.SessionID, out var rec) is { } error) return error;
    if (!rec.CodeOk) return Fail(400, (int)PR.CODE_NEVER_VERIFIED, "Please enter the code first.");
    if (rec.User.QuestionId == null) return Fail(400, (int)PR.NO_SECURITY_QUESTION_SET, "No security question is set for this login.");
    if (!Same(rec.User.Answer?.Trim(), r.Answer?.Trim())) return Fail(400, (int)PR.SECURITY_QUESTION_INCORRECT, "The answer is incorrect.");
    rec.AnswerOk = true;
    var p = Co(ctx).Settings.PasswordRequirements;
    return Json(ctx, new PasswordRecoveryValidateSecurityQuestionResponse { PasswordRequirementText = p.PasswordRequirementText, PasswordStrength = p.PasswordStrength, RegexPattern = p.RegexPattern });
});
api.MapPost("/v2/passwordrecovery/setpassword", (HttpContext ctx, RecoveryRequest r) =>
{
    if (FindRecovery(r.SessionID, out var rec) is { } error) return error;
    if (!rec.CodeOk) return Fail(400, (int)PR.CODE_NEVER_VERIFIED, "Please enter the code first.");
    if (rec.User.QuestionId != null && !rec.AnswerOk) return Fail(400, (int)PR.QUESTION_NEVER_VERIFIED, "Please answer the security question first.");
    if (!PasswordOk(Co(ctx), r.NewPassword)) return Fail(400, (int)PR.PASSWORD_REQUIREMENTS_NOT_MET, Co(ctx).Settings.PasswordRequirements.PasswordRequirementText);
    rec.User.Password = r.NewPassword;
    if (rec.User.Conflict == (int)ConflictCodes.PasswordResetRequired) rec.User.Conflict = null;
    recoveries.Remove(r.SessionID);
    return Results.Ok();
});

// ---- registration (anonymous, with the IS-ApiKey header) ----
api.MapPost("/Registration/Begin", (HttpContext ctx, BeginRegistrationRequest r) =>
{
    if (NoApiKey(ctx)) return Results.StatusCode(403);
    var co = Co(ctx);
    var reg = co.Registrations.FirstOrDefault(x => x.InvoiceNumber == r.InvoiceNumber?.Trim());
    var status =
        co.Settings.RegistrationSettings?.InvoiceRegistrationAllowed != true ? RegistrationStatus.SelfEnrollmentNotAllowed
        : string.IsNullOrWhiteSpace(r.InvoiceNumber) || reg == null ? RegistrationStatus.InvalidInvoiceNumber
        : r.AmountDue <= 0 ? RegistrationStatus.AmountDueRequired
        : Math.Round((decimal)r.AmountDue, 2) != reg.AmountDue ? RegistrationStatus.InvalidInvoiceOrAmountDue
        : seed.Users.Any(u => u.Accounts.Contains(reg.AccountID)) ? RegistrationStatus.AlreadyInUse
        : RegistrationStatus.Success;
    if (status == RegistrationStatus.Success) reg.Begun = true;
    return Json(ctx, new BeginRegistrationResponse { Status = status, TwoFactorMethod = TwoFactorAuthMethod.None });
});
api.MapGet("/Registration/SecurityQuestions", (HttpContext ctx) =>
    NoApiKey(ctx) ? Results.StatusCode(403) : Json(ctx, new LoadSecurityQuestionResult { Questions = Co(ctx).Settings.RegistrationSettings.AvailableSecurityQuestions }));
api.MapPost("/registration/create", (HttpContext ctx, CreateUserRequest r) =>
{
    if (NoApiKey(ctx)) return Results.StatusCode(403);
    var co = Co(ctx);
    var reg = co.Registrations.FirstOrDefault(x => x.InvoiceNumber == r.InvoiceNumber?.Trim());
    var qid = int.TryParse(r.SecurityQuestionId, out var id) ? id : -1;
    var status =
        reg == null || !reg.Begun ? CreateUserStatus.FailedRegistrationProcessNotStarted
        : !IsEmail(r.Email) ? CreateUserStatus.FailedInvalidEmailAddress
        : FindUser(co, r.Email) != null ? CreateUserStatus.FailedUserNameAlreadyExists
        : !PasswordOk(co, r.Password) ? CreateUserStatus.FailedPasswordMinimumRequirementsNotMet
        : Question(co, qid) == null ? CreateUserStatus.FailedInvalidSecurityQuestion
        : string.IsNullOrWhiteSpace(r.SecurityAnswer) ? CreateUserStatus.FailedInvalidWebAnswerLength
        : seed.Users.Any(u => u.Accounts.Contains(reg.AccountID)) ? CreateUserStatus.FailedAccountInUseByOther
        : CreateUserStatus.Succeeded;
    if (status == CreateUserStatus.Succeeded)
    {
        reg.Begun = false;
        seed.Users.Add(new User { Company = co.Id, Username = r.Email.Trim(), Password = r.Password, PrimaryEmail = r.Email.Trim(), QuestionId = qid, Answer = r.SecurityAnswer.Trim(), Accounts = { reg.AccountID } });
        log.LogWarning("Verification e-mail to {Email}: your {Company} login for account {Account} is ready.", r.Email, co.Name, reg.AccountID);
    }
    return Json(ctx, new { Status = status });
});

// ---- account ----
auth.MapGet("/v3/account", (HttpContext ctx) =>
{
    var (co, user, a) = (Co(ctx), Usr(ctx), Acc(ctx));
    a.PaymentAccount.RemainingDue = a.RemainingDue;
    a.PaymentAccount.AutoPay = a.AutoPayDay is int day ? new PaymentAccount.AutoPayInfo
    {
        PaymentDay = day, NextAutoPayDate = NextDay(day),
        CreditCard = a.PaymentMethods.CreditCards.FirstOrDefault(c => c.EnrolledInAutoPay),
        BankAccount = a.PaymentMethods.BankAccounts.FirstOrDefault(b => b.EnrolledInAutoPay),
    } : null;
    return Json(ctx, new AccountResponse
    {
        Messages = a.Messages,
        WebUser = new WebUser
        {
            Username = user.Username, PrimaryEmail = user.PrimaryEmail, SecondaryEmails = user.SecondaryEmails,
            SecurityQuestion = Question(co, user.QuestionId),
            AvailableAccounts = user.Accounts.Select(id => seed.Accounts.First(x => x.AccountID == id))
                .Select(x => new AvailableAccount { AccountID = x.AccountID, AccountName = x.AccountName, AccountNumber = x.AccountNumber }).ToList(),
        },
        AccountID = a.AccountID, AccountName = a.AccountName, AccountNumber = a.AccountNumber,
        InvoiceDeliveryMethod = a.InvoiceDeliveryMethod, PaymentAccount = a.PaymentAccount,
        CustomMessages = a.CustomMessages, PrepaidItems = a.PrepaidItems, AccountContacts = Contacts(ctx),
        IsContactManager = a.IsContactManager, IsRouterManager = a.IsRouterManager, CanManageInvoicePreferences = a.CanManageInvoicePreferences,
    });
});
auth.MapPost("/v3/account/change", (HttpContext ctx, ChangeAccountRequest r) =>
    Usr(ctx).Accounts.Contains(r.AccountId)
        ? Json(ctx, new ChangeAccountResponse { AuthKey = Issue(new Session { Company = Co(ctx).Id, Username = Usr(ctx).Username, Aid = r.AccountId }) })
        : Fail(400, 100, "That account is not available to this login."));
auth.MapPost("/v3/account/add", (HttpContext ctx, AddAccountRequest r) =>
{
    var (co, user) = (Co(ctx), Usr(ctx));
    var reg = co.Registrations.FirstOrDefault(x => x.InvoiceNumber == r.InvoiceId.ToString());
    if (reg == null || reg.AmountDue != Math.Round(r.AmountDue, 2)) return Fail(400, 100, "The invoice number and amount due don't match an account.");
    if (user.Accounts.Contains(reg.AccountID)) return Fail(400, 100, "That account is already linked to this login.");
    if (seed.Users.Any(u => u.Accounts.Contains(reg.AccountID))) return Fail(400, 100, "That account is registered to another login.");
    user.Accounts.Add(reg.AccountID);
    return Json(ctx, new ChangeAccountResponse { AuthKey = Issue(new Session { Company = co.Id, Username = user.Username, Aid = Se(ctx).Aid }) });
});
auth.MapGet("/v3/account/invoice", (HttpContext ctx) => Json(ctx, new InvoiceListResponse { Invoices = Acc(ctx).Invoices.Cast<Invoice>().ToList() }));
auth.MapGet("/v3/account/invoice/{id:int}", (HttpContext ctx, int id) =>
{
    var (co, a) = (Co(ctx), Acc(ctx));
    var bill = a.Invoices.FirstOrDefault(i => i.InvoiceID == id);
    if (bill == null || !bill.IsOnlineVersionAvailable) return Fail(400, 100, "That invoice is not available online.");
    return Results.Bytes(Documents.Pdf($"{co.Name} - Invoice {bill.InvoiceID}", new[]
    {
        $"Account: {a.AccountName} ({a.AccountNumber})", $"Billing period: {bill.BillingMonth}/{bill.BillingYear}", $"Amount: {bill.Amount:0.00}",
    }), "application/pdf");
});
auth.MapPost("/v3/account/invoice/preference", (HttpContext ctx, PreferenceRequest r) =>
{
    var (s, a) = (Co(ctx).Settings.InvoicePreferenceSettings, Acc(ctx));
    var offered = s == null || new[] { s.PaperOnlyDisplayText, s.WebOnlyDisplayText, s.PaperAndWebDisplayText }.All(string.IsNullOrEmpty) || r.InvoiceDeliveryMethod switch
    {
        InvoiceDeliveryMethod.PaperOnly => s.AllowPaperOnlyInvoicePreference,
        InvoiceDeliveryMethod.WebOnly => s.AllowWebOnlyInvoicePreference,
        InvoiceDeliveryMethod.Both => s.AllowPaperAndWebInvoicePreference,
        _ => false,
    };
    if (!a.CanManageInvoicePreferences || !offered) return Fail(400, 100, "That invoice delivery option is not offered.");
    a.InvoiceDeliveryMethod = r.InvoiceDeliveryMethod;
    return Results.Ok();
});

// ---- web user ----
auth.MapPost("/v2/webuser/emails", (HttpContext ctx, EmailRequest r) =>
{
    var user = Usr(ctx);
    if (!IsEmail(r.Email)) return Fail(400, 100, "Enter a valid e-mail address.");
    if (Same(user.PrimaryEmail, r.Email) || user.SecondaryEmails.Any(e => Same(e, r.Email))) return Fail(400, 100, "That e-mail address is already on this login.");
    user.SecondaryEmails.Add(r.Email.Trim());
    return Results.Ok();
});
auth.MapDelete("/v2/webuser/emails/{email}", (HttpContext ctx, string email) =>
    Usr(ctx).SecondaryEmails.RemoveAll(e => Same(e, Uri.UnescapeDataString(email))) > 0 ? Results.Ok() : Fail(400, 100, "That e-mail address is not on this login."));
// The primary e-mail (also a sign-in name); the route is the one the app's UpdatePrimaryEmail calls.
auth.MapPut("/v2/webuser/emails/primary", (HttpContext ctx, EmailRequest r) =>
{
    var user = Usr(ctx);
    if (!IsEmail(r.Email)) return Fail(400, 100, "Enter a valid e-mail address.");
    if (FindUser(Co(ctx), r.Email) is { } other && other != user) return Fail(400, 100, "That e-mail address is used by another login.");
    user.PrimaryEmail = r.Email.Trim();
    return Results.Ok();
});
authAny.MapPost("/v2/webuser/password", (HttpContext ctx, PasswordRequest r) =>
{
    var user = Usr(ctx);
    if (user.Password != r.OldPassword) return Fail(400, 100, "The current password is incorrect.");
    if (!PasswordOk(Co(ctx), r.NewPassword)) return Fail(400, 100, Co(ctx).Settings.PasswordRequirements.PasswordRequirementText);
    user.Password = r.NewPassword;
    if (user.Conflict == (int)ConflictCodes.PasswordResetRequired) user.Conflict = null;
    return Json(ctx, new ChangePasswordResponse { AuthKey = Issue(new Session { Company = user.Company, Username = user.Username, Aid = Se(ctx).Aid }) });
});
authAny.MapPost("/v2/webuser/securityquestion", (HttpContext ctx, QuestionRequest r) =>
{
    var user = Usr(ctx);
    if (Question(Co(ctx), r.QuestionId) == null) return Fail(400, 100, "Choose one of the offered security questions.");
    if (string.IsNullOrWhiteSpace(r.Answer)) return Fail(400, 100, "Enter an answer to the security question.");
    (user.QuestionId, user.Answer) = (r.QuestionId, r.Answer.Trim());
    if (user.Conflict == (int)ConflictCodes.SecurityQuestionChangeRequired) user.Conflict = null;
    return Results.Ok();
});

// ---- payments ----
auth.MapGet("/v2/payment/onetime", (HttpContext ctx) =>
{
    var a = Acc(ctx);
    var pa = a.PaymentAccount;
    return Json(ctx, new PaymentDetailsResponse
    {
        Messages = a.Messages, BalanceDue = pa.AmountDue, PendingAmount = pa.PendingPayments, RemainingBalance = a.RemainingDue,
        PaymentDueDate = pa.PaymentDueDate, CreditCardTransactionFee = a.CreditCardTransactionFee ?? new(),
        PastDue = a.PastDueAmount > 0 ? new PaymentDetailsResponse.PastDueNotice { PastDueAmount = a.PastDueAmount, DueDate = pa.PaymentDueDate.AddMonths(-1) } : null,
        AvailablePaymentMethods = Methods(a, pa.OneTimeCreditCardPaymentAllowed, pa.OneTimeBankAccountPaymentAllowed),
    });
});
auth.MapPost("/v2/payment/onetime", (HttpContext ctx, PaymentRequest r) =>
{
    var (co, a) = (Co(ctx), Acc(ctx));
    if (r.Amount <= 0 || decimal.Round(r.Amount, 2) != r.Amount) return Fail(400, (int)EBillErrorCodes.PayBill.INVALID_AMOUNT, "Enter an amount greater than zero.");
    if (PickMethod(a, r, a.PaymentAccount.OneTimeCreditCardPaymentAllowed, a.PaymentAccount.OneTimeBankAccountPaymentAllowed, out var card, out var bank) is { } error) return error;
    var fee = card == null || a.CreditCardTransactionFee == null ? 0m
        : decimal.Round(a.CreditCardTransactionFee.FixedAmount + r.Amount * a.CreditCardTransactionFee.VariablePercent / 100, 2);
    var id = NewPaySession(new PaySession { Kind = "OneTime", Aid = a.AccountID, Amount = r.Amount, Fee = fee, CreditCardId = card?.CreditCardID, BankAccountId = bank?.BankAccountID });
    return Json(ctx, new BeginPaymentResponse
    {
        PaymentSessionID = id, PaymentDate = DateTime.Today, BalanceBeforePayment = a.RemainingDue, PaymentAmount = r.Amount, TransactionFee = fee,
        BalanceAfterPayment = a.RemainingDue - r.Amount, PendingPayments = a.PaymentAccount.PendingPayments,
        PaymentType = card != null ? Account.Describe(card) : Account.Describe(bank), AccountNumber = a.AccountNumber, PaymentCompany = co.Name,
        CustomerName = a.AccountName, WebUsername = Usr(ctx).Username, TermsAndConditionsHTMLText = co.PaymentTermsHtml,
    });
});
auth.MapPost("/v2/payment/submit", (HttpContext ctx, SubmitRequest r) =>
{
    var a = Acc(ctx);
    if (!paySessions.TryGetValue(r.PaymentSessionID, out var p) || p.Aid != a.AccountID) return Fail(400, 100, "The payment session has expired. Please start again.");
    if (!r.AcceptTerms) return Fail(400, 100, "Please accept the terms and conditions.");
    if (!IsPng(r.ReviewSnapshotBase64EncodedData)) return Fail(400, 101, "The review snapshot is missing or is not a PNG image.");
    paySessions.Remove(r.PaymentSessionID);
    var method = a.PaymentMethods.CreditCards.Where(c => c.CreditCardID == p.CreditCardId).Select(Account.Describe)
        .Concat(a.PaymentMethods.BankAccounts.Where(b => b.BankAccountID == p.BankAccountId).Select(Account.Describe)).FirstOrDefault();
    if (method == null) return Fail(400, (int)EBillErrorCodes.PayBill.MISSING_PAYMENT_METHOD, "The payment method no longer exists.");
    if (p.Kind == "OneTime")
    {
        a.PaymentAccount.PendingPayments += p.Amount;
        a.PaymentAccount.LastPaymentDate = DateTime.Now;
        a.PastDueAmount = Math.Max(0, a.PastDueAmount - p.Amount);
        a.PastPayments.Insert(0, new PastPayment { PaymentAmount = p.Amount, PaymentTransactionDate = DateTime.Now, PaymentMethod = method, IsOnlinePayment = true });
    }
    else
    {
        foreach (var c in a.PaymentMethods.CreditCards) c.EnrolledInAutoPay = c.CreditCardID == p.CreditCardId;
        foreach (var b in a.PaymentMethods.BankAccounts) b.EnrolledInAutoPay = b.BankAccountID == p.BankAccountId;
        if (p.Kind == "AutoPay") a.AutoPayDay = p.Day;
        else foreach (var item in a.PrepaidItems) item.SelectedForAutoRenew = p.ServiceIds.Contains(item.ServiceID);
    }
    log.LogInformation("{Kind} accepted for account {Account}: {Amount} by {Method} (review snapshot {Size} bytes)", p.Kind, a.AccountID, p.Amount, method, r.ReviewSnapshotBase64EncodedData.Length * 3 / 4);
    return Results.Ok();
});
auth.MapGet("/v2/payment/methods", (HttpContext ctx) => Json(ctx, new PaymentMethodsResponse { PaymentMethods = Acc(ctx).PaymentMethods }));
auth.MapPost("/v2/payment/bank", (HttpContext ctx, BankRequest r) =>
{
    var a = Acc(ctx);
    var routing = Digits(r.BankRoutingNumber);
    var number = Digits(r.BankAccountNumber);
    if (!a.PaymentAccount.AllowNewACH || !a.PaymentMethods.AllowBankAccounts) return Fail(400, 100, "New bank accounts are not accepted.");
    if (string.IsNullOrWhiteSpace(r.NameOnBankAccount)) return Fail(400, 100, "Enter the account holder's name.");
    if (routing.Length != 9 || routing.Select((d, i) => (d - '0') * new[] { 3, 7, 1 }[i % 3]).Sum() % 10 != 0) return Fail(400, 100, "The routing number is not valid.");
    if (number.Length < 4 || number.Length > 17 || number != r.BankAccountNumber.Trim()) return Fail(400, 100, "The account number is not valid.");
    if (!Enum.IsDefined(r.AccountType)) return Fail(400, 100, "Choose checking or savings.");
    if (a.PaymentMethods.BankAccounts.Any(b => b.BankRoutingNumber == routing && b.LastFourBankAccountNumber == number[^4..])) return Fail(400, 100, "That bank account is already saved.");
    a.PaymentMethods.BankAccounts.Add(new BankAccount
    {
        BankAccountID = $"ba-{nextId++}", AccountType = r.AccountType, BankRoutingNumber = routing, LastFourBankAccountNumber = number[^4..],
        NameOnBankAccount = r.NameOnBankAccount.Trim(), BankName = seed.BankNames.GetValueOrDefault(routing, "Bank " + routing),
    });
    return Results.Ok();
});
auth.MapDelete("/v2/payment/bank/{id}", (HttpContext ctx, string id) => RemoveMethod(Acc(ctx), a => a.PaymentMethods.BankAccounts.FirstOrDefault(b => b.BankAccountID == id)?.EnrolledInAutoPay,
    a => a.PaymentMethods.BankAccounts.RemoveAll(b => b.BankAccountID == id)));
auth.MapDelete("/v2/payment/card/{id}", (HttpContext ctx, string id) => RemoveMethod(Acc(ctx), a => a.PaymentMethods.CreditCards.FirstOrDefault(c => c.CreditCardID == id)?.EnrolledInAutoPay,
    a => a.PaymentMethods.CreditCards.RemoveAll(c => c.CreditCardID == id)));
auth.MapPut("/v2/payment/creditcards/{id}", (HttpContext ctx, string id, CardUpdateRequest r) =>
{
    var a = Acc(ctx);
    var card = a.PaymentMethods.CreditCards.FirstOrDefault(c => c.CreditCardID == id);
    if (!a.PaymentMethods.AllowCreditCardUpdates) return Fail(400, 100, "Cards can't be changed.");
    if (card == null) return Fail(400, (int)EBillErrorCodes.PayBill.MISSING_PAYMENT_METHOD, "That card is not saved on this account.");
    if (string.IsNullOrWhiteSpace(r.NameOnCard)) return Fail(400, 100, "Enter the name on the card.");
    if (r.ExpireDate.Date < DateTime.Today) return Fail(400, 100, "The expiration date is in the past.");
    if (!Regex.IsMatch(r.ZipCode ?? "", @"^\d{5}$")) return Fail(400, 100, "Enter a 5-digit zip code.");
    if (!Regex.IsMatch(r.CVV ?? "", @"^\d{3,4}$")) return Fail(400, 100, "Enter the card's 3- or 4-digit security code.");
    (card.NameOnCard, card.ExpireDate, card.StreetAddress, card.ZipCode) = (r.NameOnCard.Trim(), r.ExpireDate.Date, r.StreetAddress?.Trim(), r.ZipCode);
    return Results.Ok();
});
auth.MapGet("/v2/payment/card/form", (HttpContext ctx) =>
{
    string theme = ctx.Request.Query["Theme"];
    var id = Guid.NewGuid();
    cardForms[id] = Se(ctx);
    return Results.Content(Documents.CardForm(Theme(Co(ctx), theme), id, theme), "text/html");
});
api.MapPost("/v2/payment/card/form", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    var theme = Theme(Co(ctx), form["Theme"]);
    IResult Answer(string method, string text, bool again = false) => Results.Content(Documents.CardResult(theme, method,
        method == "OnCardAdded" ? new { } : (object)new EBillError { ErrorCode = 100, UserMessage = text, DeveloperMessage = text }, text,
        again ? Documents.CardFormBody(Guid.Parse(form["FormSession"]), form["Theme"]) : ""), "text/html");
    if (!Guid.TryParse(form["FormSession"], out var formId) || !cardForms.TryGetValue(formId, out var session) || !tokens.ContainsValue(session))
        return Answer("OnHardError", "This form has expired. Please close it and try again.");
    var a = seed.Accounts.First(x => x.AccountID == session.Aid);
    var number = Digits(form["CardNumber"]);
    var type = number.StartsWith('4') ? CreditCard.CreditCardType.Visa
        : Regex.IsMatch(number, "^(5[1-5]|2[2-7])") ? CreditCard.CreditCardType.MasterCard
        : Regex.IsMatch(number, "^3[47]") ? CreditCard.CreditCardType.AmericanExpress
        : number.StartsWith('6') ? CreditCard.CreditCardType.Discover : (CreditCard.CreditCardType?)null;
    var expires = int.TryParse(form["ExpireMonth"], out var month) && month is >= 1 and <= 12 && int.TryParse(form["ExpireYear"], out var year) && year is > 2000 and < 2100
        ? new DateTime(year, month, DateTime.DaysInMonth(year, month)) : (DateTime?)null;
    var problem =
        !a.PaymentMethods.AllowCreditCards ? "Cards are not accepted."
        : string.IsNullOrWhiteSpace(form["NameOnCard"]) ? "Enter the name on the card."
        : number.Length is < 13 or > 19 || !Luhn(number) ? "The card number is not valid."
        : type == null ? "That card type is not accepted."
        : expires == null || expires < DateTime.Today ? "The expiration date is not valid or has passed."
        : !Regex.IsMatch(form["CVV"].ToString(), @"^\d{3,4}$") ? "Enter the card's 3- or 4-digit security code."
        : !Regex.IsMatch(form["ZipCode"].ToString(), @"^\d{5}$") ? "Enter a 5-digit zip code."
        : a.PaymentMethods.CreditCards.Any(c => c.CardType == type && c.LastFourCardNumber == number[^4..] && c.ExpireDate == expires) ? "That card is already saved."
        : null;
    if (problem != null) return Answer("OnSoftError", problem, again: true);
    cardForms.Remove(formId);
    a.PaymentMethods.CreditCards.Add(new CreditCard
    {
        CreditCardID = $"cc-{nextId++}", CardType = type.Value, NameOnCard = form["NameOnCard"].ToString().Trim(), LastFourCardNumber = number[^4..],
        StreetAddress = form["StreetAddress"].ToString().Trim(), ZipCode = form["ZipCode"], ExpireDate = expires.Value,
    });
    return Answer("OnCardAdded", $"{type} ending in {number[^4..]} was saved.");
});
auth.MapGet("/v2/payment/autopay", (HttpContext ctx) =>
{
    var a = Acc(ctx);
    return Json(ctx, new AutoPayDetailsResponse
    {
        Messages = a.Messages, IsAutoPayEnabled = a.AutoPayDay != null, CurrentAutoPayDay = a.AutoPayDay,
        AvailablePaymentMethods = Methods(a, a.PaymentAccount.RecurringCreditCardPaymentAllowed, a.PaymentAccount.RecurringBankAccountPaymentAllowed),
        AvailableACHDrawDays = a.AvailableACHDrawDays ?? Array.Empty<int>(), AvailableCardChargeDays = a.AvailableCardChargeDays ?? Array.Empty<int>(),
        DefaultACHDay = a.DefaultACHDay, DefaultCCDay = a.DefaultCCDay,
    });
});
auth.MapPost("/v2/payment/autopay", (HttpContext ctx, PaymentRequest r) =>
{
    var (co, a) = (Co(ctx), Acc(ctx));
    if (PickMethod(a, r, a.PaymentAccount.RecurringCreditCardPaymentAllowed, a.PaymentAccount.RecurringBankAccountPaymentAllowed, out var card, out var bank) is { } error) return error;
    if (!(card != null ? a.AvailableCardChargeDays : a.AvailableACHDrawDays).Contains(r.AutopayDay)) return Fail(400, 100, "Choose one of the offered payment days.");
    var id = NewPaySession(new PaySession { Kind = "AutoPay", Aid = a.AccountID, Day = r.AutopayDay, CreditCardId = card?.CreditCardID, BankAccountId = bank?.BankAccountID });
    return Json(ctx, new BeginAutoPayResponse
    {
        PaymentSessionID = id, PaymentDate = NextDay(r.AutopayDay), PaymentType = card != null ? Account.Describe(card) : Account.Describe(bank),
        AccountNumber = a.AccountNumber, AutomaticPaymentDay = r.AutopayDay, PaymentCompany = co.Name, CustomerName = a.AccountName,
        WebUsername = Usr(ctx).Username, TermsAndConditionsHTMLText = co.PaymentTermsHtml,
    });
});
auth.MapPost("/v2/payment/autopay/disable", (HttpContext ctx) =>
{
    var a = Acc(ctx);
    if (!a.PaymentMethods.AllowAutopayCancellation) return Fail(400, 100, "AutoPay can't be turned off online. Please contact your provider.");
    if (a.AutoPayDay == null) return Fail(400, 100, "AutoPay is not on.");
    a.AutoPayDay = null;
    a.PaymentMethods.CreditCards.ForEach(c => c.EnrolledInAutoPay = false);
    a.PaymentMethods.BankAccounts.ForEach(b => b.EnrolledInAutoPay = false);
    return Results.Ok();
});
auth.MapPost("/v2/payment/autorenew", (HttpContext ctx, PaymentRequest r) =>
{
    var (co, a) = (Co(ctx), Acc(ctx));
    if (a.PrepaidItems == null || a.PrepaidItems.Count == 0) return Fail(400, 100, "This account has no prepaid services.");
    if (PickMethod(a, r, true, true, out var card, out var bank) is { } error) return error;
    var ids = r.ServiceIds ?? new List<int>();
    if (ids.Any(id => a.PrepaidItems.All(i => i.ServiceID != id))) return Fail(400, 100, "That service is not on this account.");
    var items = a.PrepaidItems.Where(i => ids.Contains(i.ServiceID)).ToList();
    var session = NewPaySession(new PaySession { Kind = "AutoRenew", Aid = a.AccountID, CreditCardId = card?.CreditCardID, BankAccountId = bank?.BankAccountID, ServiceIds = ids });
    return Json(ctx, new BeginAutoRenewResponse
    {
        PaymentSessionID = session, PaymentDate = items.Select(i => i.RenewDate?.Date).Where(d => d != null).DefaultIfEmpty(DateTime.Today).Min().Value,
        PaymentType = card != null ? Account.Describe(card) : Account.Describe(bank), AccountNumber = a.AccountNumber, PaymentCompany = co.Name,
        CustomerName = a.AccountName, WebUsername = Usr(ctx).Username, TermsAndConditionsHTMLText = co.PaymentTermsHtml,
        AutoRenewItems = items.Select(i => new AutoRenewItem { ServiceID = i.ServiceID, Service = i.Service, Description = i.Description, Price = i.Price, PrepayRenewalDay = i.RenewDate?.Day }).ToList(),
    });
});
auth.MapGet("/v2/paymenthistory", (HttpContext ctx) => Json(ctx, new GetPaymentHistoryResponse { PastPayments = Acc(ctx).PastPayments }));
auth.MapGet("/v2/deposits", (HttpContext ctx) => Json(ctx, new GetDepositDetailsResponse { Deposits = Acc(ctx).Deposits }));
auth.MapGet("/v2/usage/summary", (HttpContext ctx) => Results.Content(Documents.Usage(Theme(Co(ctx), "Light"), Acc(ctx)), "text/html"));

// ---- directory ----
auth.MapGet("/v2/directory/cities", (HttpContext ctx) => Json(ctx, new GetCitiesResponse { Cities = Co(ctx).Cities }));
auth.MapGet("/v2/directory/Search", (HttpContext ctx) =>
{
    var (co, q) = (Co(ctx), ctx.Request.Query);
    string last = q["LastName"].ToString().Trim(), first = q["FirstName"].ToString().Trim(), city = q["City"];
    if (!co.Settings.DirectoryEnabled) return Fail(400, 100, "The directory is not available.");
    if (last.Length < 2) return Fail(400, 100, "Enter at least two letters of the name.");
    var mode = Enum.TryParse<ListingTypes>(q["SearchMode"], true, out var m) ? m : ListingTypes.Unspecified;
    var hits = co.Directory.Where(l =>
    {
        var parts = l.Name.Split(',', 2);
        var nameOk = l.ListingType == ListingTypes.Residential
            ? parts[0].Trim().StartsWith(last, StringComparison.OrdinalIgnoreCase) && (first == "" || (parts.Length > 1 && parts[1].Trim().StartsWith(first, StringComparison.OrdinalIgnoreCase)))
            : l.Name.Split(' ', ',').Any(w => w.StartsWith(last, StringComparison.OrdinalIgnoreCase));
        return nameOk && (mode == ListingTypes.Unspecified || l.ListingType == mode) && (string.IsNullOrEmpty(city) || Same(l.City, city));
    }).ToList();
    var size = int.TryParse(q["PageSize"], out var n) && n > 0 ? n : 50;
    return Json(ctx, new DirectorySearchResponse { DirectoryListings = hits.Take(size).Cast<DirectoryListing>().ToList(), AlternateListings = new(), TotalDirectoryListingCount = hits.Count });
});

// ---- trouble tickets ----
auth.MapGet("/v2/services", (HttpContext ctx) => Json(ctx, new ServiceListResponse { Services = Acc(ctx).Services }));
auth.MapGet("/v2/troubletickets", (HttpContext ctx) => Json(ctx, new TroubleTicketListResponse { TroubleTickets = Acc(ctx).TroubleTickets }));
auth.MapPost("/v2/troubletickets/Submit", (HttpContext ctx, TicketRequest r) =>
{
    var (co, a) = (Co(ctx), Acc(ctx));
    var services = a.Services.Where(s => r.ServiceIds?.Contains(s.ServiceID) == true).ToList();
    if (!co.Settings.TroubleTicketEnabled) return Fail(400, 100, "Trouble tickets are not available.");
    if (services.Count == 0 || services.Count != r.ServiceIds.Distinct().Count()) return Fail(400, 100, "Choose at least one of your services.");
    if (string.IsNullOrWhiteSpace(r.ContactName)) return Fail(400, 100, "Enter a contact name.");
    if (Digits(r.ContactPhone).Length != 10) return Fail(400, 100, "Enter a 10-digit contact phone number.");
    if (string.IsNullOrWhiteSpace(r.Notes) || r.Notes.Length > 500) return Fail(400, 100, "Describe the problem in 1 to 500 characters.");
    var ticket = new TroubleTicket
    {
        TicketNumber = a.TroubleTickets.Select(t => t.TicketNumber).DefaultIfEmpty(9000).Max() + 1,
        TroubleDescription = $"{string.Join(", ", services.Select(s => s.ServiceName))}: {r.Notes.Trim()} (contact {r.ContactName.Trim()}, {r.ContactPhone})",
        ReportedDate = DateTime.Now, TicketStatus = Status.Pending,
    };
    a.TroubleTickets.Add(ticket);
    log.LogInformation("Trouble ticket {Number} opened for account {Account}", ticket.TicketNumber, a.AccountID);
    return Results.Ok();
});

// ---- contacts ----
auth.MapGet("/v2/contacts", (HttpContext ctx) => Json(ctx, new ContactListResponse { AccountContacts = Contacts(ctx) }));
auth.MapPost("/v2/contacts/validateAddress", (HttpContext ctx, ValidateAddressRequest r) =>
{
    var input = r.Address ?? new();
    var hit = Co(ctx).CertifiedAddresses.FirstOrDefault(c => AddressKey(c.AddressLine1) == AddressKey(input.AddressLine1) && AddressKey(c.AddressLine2) == AddressKey(input.AddressLine2)
        && Same(c.City?.Trim(), input.City?.Trim()) && Same(c.StateAbbreviation, input.StateAbbreviation?.Trim()) && Digits(c.PostalCode)[..5] == new string(Digits(input.PostalCode).Take(5).ToArray()));
    if (hit == null) return Fail(400, 100, "The address could not be verified.");
    var same = new[] { (hit.AddressLine1, input.AddressLine1), (hit.AddressLine2, input.AddressLine2), (hit.City, input.City), (hit.StateAbbreviation, input.StateAbbreviation), (hit.PostalCode, input.PostalCode) }
        .All(p => (p.Item1 ?? "") == (p.Item2 ?? ""));
    return Json(ctx, new ValidateContactResponse { AreSame = same, Corrected = hit });
});
auth.MapPost("/v2/contacts", (HttpContext ctx, NewContactUpdateRequest r) =>
{
    var a = Acc(ctx);
    var type = Co(ctx).Settings.AccountContactSettings?.ContactTypes?.FirstOrDefault(t => t.ContactTypeId == r.ContactTypeId);
    if (type == null || !type.AllowNewContacts) return Fail(400, 100, "Contacts of that type can't be added.");
    if (string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.LastName)) return Fail(400, 100, "Enter the contact's first and last name.");
    var contact = new AccountContact
    {
        ContactId = $"c-{nextId++}", ContactTypeId = type.ContactTypeId, ContactType = type.DisplayName, Name = $"{r.FirstName.Trim()} {r.LastName.Trim()}",
        IsEditable = true, IsDeletable = true,
    };
    if (SaveContact(ctx, contact, r) is { } error) return error;
    a.AccountContacts.Add(contact);
    return Results.Ok();
});
auth.MapPut("/v2/contacts/{id}", (HttpContext ctx, string id, ExistingContactUpdateRequest r) =>
{
    var contact = Acc(ctx).AccountContacts.FirstOrDefault(c => c.ContactId == id);
    if (contact == null || !contact.IsEditable) return Fail(400, 100, "That contact can't be changed.");
    return SaveContact(ctx, contact, r) ?? Results.Ok();
});
auth.MapDelete("/v2/contacts/{id}", (HttpContext ctx, string id) =>
{
    var a = Acc(ctx);
    var contact = a.AccountContacts.FirstOrDefault(c => c.ContactId == id);
    if (contact == null || !contact.IsDeletable) return Fail(400, 100, "That contact can't be deleted.");
    a.AccountContacts.Remove(contact);
    if (contact.WebUser != null) FindUser(Co(ctx), contact.WebUser.Username)?.Accounts.Remove(a.AccountID);
    return Results.Ok();
});

// ---- router ----
auth.MapGet("/myrouter/devices", (HttpContext ctx) =>
    Acc(ctx).IsRouterManager ? Json(ctx, new GetRoutersResponse { Devices = Acc(ctx).Devices }) : Fail(400, 100, "Router management is not available."));
auth.MapPost("/myrouter/devices/{id:long}", (HttpContext ctx, long id, SaveDeviceRequest r) =>
{
    var device = Acc(ctx).Devices.FirstOrDefault(d => d.DeviceID == id);
    var n = r.Device ?? new Device();
    if (device == null) return Fail(400, 100, "That device is not on this account.");
    var problem = CheckDevice(device, n);
    if (problem != null) return Fail(400, 100, problem);
    foreach (var w in n.WirelessNetworks ?? new())
    {
        var current = device.WirelessNetworks.First(x => x.Type == w.Type);
        (current.SSID, current.Password, current.Mode, current.Channel) = (w.SSID, w.Password, w.Mode, w.Channel);
    }
    if (n.LANSettings is { } lan)
        (device.LANSettings.DHCPEnabled, device.LANSettings.StartingDHCPAddress, device.LANSettings.EndingDHCPAddress, device.LANSettings.DNSServer, device.LANSettings.RouterIPAddress, device.LANSettings.SubnetMask)
            = (lan.DHCPEnabled, lan.StartingDHCPAddress, lan.EndingDHCPAddress, lan.DNSServer, lan.RouterIPAddress, lan.SubnetMask);
    // Only the edited section arrives filled; an empty list can't be told from an untouched one.
    if (n.IPAccessRestrictions?.Count > 0) device.IPAccessRestrictions = n.IPAccessRestrictions;
    if (n.DHCPReservations?.Count > 0) device.DHCPReservations = n.DHCPReservations;
    if (n.PortMappings?.Count > 0) device.PortMappings = n.PortMappings;
    return Results.Ok();
});
auth.MapPost("/myrouter/devices/{id:long}/reboot", (HttpContext ctx, long id) =>
{
    if (Acc(ctx).Devices.All(d => d.DeviceID != id)) return Fail(400, 100, "That device is not on this account.");
    log.LogInformation("Device {Device} rebooting", id);
    return Results.Ok();
});
auth.MapGet("/myrouter/devices/{id:long}/LANHosts", (HttpContext ctx, long id) =>
{
    var device = Acc(ctx).Devices.FirstOrDefault(d => d.DeviceID == id);
    if (device == null || !device.AllowAccessToLANHosts) return Fail(400, 100, "The connected devices of that router can't be shown.");
    return Json(ctx, new GetDeviceHostsResponse { Hosts = Acc(ctx).LANHosts.GetValueOrDefault(id) ?? new() });
});

app.Run();

// ---- helpers ----
Company Co(HttpContext ctx) => (Company)ctx.Items["company"];
Session Se(HttpContext ctx) => (Session)ctx.Items["session"];
User Usr(HttpContext ctx) => FindUser(Co(ctx), Se(ctx).Username);
Account Acc(HttpContext ctx) => seed.Accounts.First(a => a.AccountID == Se(ctx).Aid);

IResult Authorize(HttpContext ctx, bool conflicts)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ") || Known(header.Substring(7).Trim()) is not { } session || session.Company != Co(ctx).Id)
        return Results.Unauthorized();
    var user = FindUser(Co(ctx), session.Username);
    if (user == null || !user.IsActive || !user.Accounts.Contains(session.Aid)) return Results.Unauthorized();
    ctx.Items["session"] = session;
    if (conflicts && user.Conflict is int code)
        return Json(ctx, new ConflictMessage
        {
            ConflictCode = (ConflictCodes)code,
            Message = code == (int)ConflictCodes.PasswordResetRequired ? "Your password must be changed before you continue." : "Please choose a security question before you continue.",
        }, 409);
    return null;
}

// A token issued in this run, or one signed with this run's key in an earlier run.
Session Known(string token)
{
    var parts = token.Split('.');
    if (tokens.TryGetValue(token, out var session) || parts.Length != 3
        || parts[2] != WebEncoders.Base64UrlEncode(HMACSHA256.HashData(jwtKey, Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]))))
        return session;
    var claims = JsonConvert.DeserializeObject<Dictionary<string, object>>(Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(parts[1])));
    return tokens[token] = new Session { Company = (string)claims["cid"], Username = (string)claims["sub"], Aid = Convert.ToInt32(claims["aid"]) };
}

string Issue(Session session)
{
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
    var body = B64(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
    {
        sub = session.Username, aid = session.Aid, cid = session.Company, iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), jti = Guid.NewGuid().ToString("N"),
    })));
    var token = $"{head}.{body}.{B64(HMACSHA256.HashData(jwtKey, Encoding.UTF8.GetBytes(head + "." + body)))}";
    tokens[token] = session;
    return token;
}

IResult Json(HttpContext ctx, object value, int status = 200) =>
    Results.Text(JsonConvert.SerializeObject(value, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified }).Replace("{base}", $"{ctx.Request.Scheme}://{ctx.Request.Host}"), "application/json", Encoding.UTF8, status);

IResult Fail(int status, int code, string message) =>
    Results.Text(JsonConvert.SerializeObject(new EBillError { ErrorCode = code, UserMessage = message, DeveloperMessage = message }), "application/json", Encoding.UTF8, status);

User FindUser(Company co, string name) =>
    seed.Users.FirstOrDefault(u => u.Company == co.Id && (Same(u.Username, name?.Trim()) || Same(u.PrimaryEmail, name?.Trim())));

StyleGuide.Theme Theme(Company co, string name) =>
    co.Settings.StyleGuide.Themes.FirstOrDefault(t => Same(t.ThemeName, name)) ?? co.Settings.StyleGuide.Themes.FirstOrDefault();

SecurityQuestion Question(Company co, int? id) => co.Settings.RegistrationSettings.AvailableSecurityQuestions.FirstOrDefault(q => q.QuestionId == id);

bool PasswordOk(Company co, string password) => !string.IsNullOrEmpty(password) && Regex.IsMatch(password, co.Settings.PasswordRequirements.RegexPattern);

bool NoApiKey(HttpContext ctx) => string.IsNullOrWhiteSpace(ctx.Request.Headers["IS-ApiKey"]);

IResult FindRecovery(Guid id, out Recovery recovery)
{
    if (!recoveries.TryGetValue(id, out recovery)) return Fail(400, (int)PR.SESSION_DOES_NOT_EXIST, "The recovery session was not found. Please start again.");
    if (DateTime.UtcNow - recovery.Started > TimeSpan.FromMinutes(15)) return Fail(400, (int)PR.SESSION_EXPIRED, "The recovery session has expired. Please start again.");
    return null;
}

PaymentMethods Methods(Account a, bool cards, bool banks) => new()
{
    AllowCreditCards = a.PaymentMethods.AllowCreditCards && cards, AllowBankAccounts = a.PaymentMethods.AllowBankAccounts && banks,
    AllowAutopayCancellation = a.PaymentMethods.AllowAutopayCancellation, AllowCreditCardUpdates = a.PaymentMethods.AllowCreditCardUpdates,
    CreditCards = cards ? a.PaymentMethods.CreditCards : new(), BankAccounts = banks ? a.PaymentMethods.BankAccounts : new(),
};

IResult PickMethod(Account a, PaymentRequest r, bool cards, bool banks, out CreditCard card, out BankAccount bank)
{
    var m = Methods(a, cards, banks);
    card = m.AllowCreditCards ? m.CreditCards.FirstOrDefault(c => c.CreditCardID == r.CreditCardId) : null;
    bank = m.AllowBankAccounts ? m.BankAccounts.FirstOrDefault(b => b.BankAccountID == r.BankAccountId) : null;
    if ((card == null) == (bank == null)) return Fail(400, (int)EBillErrorCodes.PayBill.MISSING_PAYMENT_METHOD, "Choose one saved payment method.");
    if (card != null && card.ExpireDate < DateTime.Today) return Fail(400, (int)EBillErrorCodes.PayBill.MISSING_PAYMENT_METHOD, "That card has expired.");
    return null;
}

Guid NewPaySession(PaySession session)
{
    var id = Guid.NewGuid();
    paySessions[id] = session;
    return id;
}

IResult RemoveMethod(Account a, Func<Account, bool?> enrolled, Func<Account, int> remove)
{
    var autopay = enrolled(a);
    if (autopay == null) return Fail(400, (int)EBillErrorCodes.PayBill.MISSING_PAYMENT_METHOD, "That payment method is not saved on this account.");
    if (autopay == true && !a.PaymentMethods.AllowAutopayCancellation) return Fail(400, 100, "The AutoPay payment method can't be removed.");
    remove(a);
    if (autopay == true && a.AutoPayDay != null)
    {
        a.AutoPayDay = null;
        log.LogInformation("AutoPay stopped for account {Account}: its payment method was removed", a.AccountID);
    }
    return Results.NoContent();
}

List<AccountContact> Contacts(HttpContext ctx)
{
    foreach (var c in Acc(ctx).AccountContacts.Where(c => c.WebUser != null)) c.WebUser.IsCurrentUser = Same(c.WebUser.Username, Usr(ctx).Username);
    return Acc(ctx).AccountContacts;
}

IResult SaveContact(HttpContext ctx, AccountContact contact, UpdateContactRequest r)
{
    var (co, a) = (Co(ctx), Acc(ctx));
    var settings = co.Settings.AccountContactSettings;
    var type = settings.ContactTypes.FirstOrDefault(t => t.ContactTypeId == contact.ContactTypeId);
    ContactPhone Phone(UpdateContactRequest.ContactPhone p) => string.IsNullOrWhiteSpace(p?.Phone) ? null
        : new ContactPhone { Phone = p.Phone.Trim(), PhoneTypeId = p.PhoneTypeId, PhoneType = settings.ContactPhoneTypes.FirstOrDefault(t => t.PhoneTypeId == p.PhoneTypeId)?.DisplayName };
    var (primary, secondary, address) = (Phone(r.PrimaryPhone), Phone(r.SecondaryPhone), r.DeliveryAddress);
    if (primary == null) return Fail(400, 100, "Enter a primary phone number.");
    if (new[] { primary, secondary }.Any(p => p != null && (Digits(p.Phone).Length != 10 || p.PhoneType == null))) return Fail(400, 100, "Enter 10-digit phone numbers with a phone type.");
    if (!string.IsNullOrWhiteSpace(r.EmailAddress) && !IsEmail(r.EmailAddress)) return Fail(400, 100, "Enter a valid e-mail address.");
    if (address == null || string.IsNullOrWhiteSpace(address.AddressLine1) || string.IsNullOrWhiteSpace(address.City)
        || !Regex.IsMatch(address.StateAbbreviation ?? "", "^[A-Za-z]{2}$") || !Regex.IsMatch(address.PostalCode ?? "", @"^\d{5}(-\d{4})?$"))
        return Fail(400, 100, "Enter a full delivery address.");
    var web = r.WebUser;
    User login = null;
    if (!string.IsNullOrWhiteSpace(web?.Username))
    {
        if (!a.IsContactManager || contact.IsPrimary || type?.AllowWebUser != true) return Fail(400, 100, "This contact can't have a web login.");
        login = contact.WebUser == null ? null : FindUser(co, contact.WebUser.Username);
        var taken = FindUser(co, web.Username);
        if (taken != null && taken != login) return Fail(400, 100, "That username is already taken.");
        if ((login == null || !string.IsNullOrEmpty(web.Password)) && !PasswordOk(co, web.Password)) return Fail(400, 100, co.Settings.PasswordRequirements.PasswordRequirementText);
        if (login == null) seed.Users.Add(login = new User { Company = co.Id, Accounts = { a.AccountID } });
        login.Username = web.Username.Trim();
        login.PrimaryEmail = r.EmailAddress?.Trim() ?? login.PrimaryEmail ?? "";
        if (!string.IsNullOrEmpty(web.Password)) login.Password = web.Password;
        login.IsActive = web.IsActive;
    }
    (contact.PrimaryPhone, contact.SecondaryPhone, contact.EmailAddress) = (primary, secondary, string.IsNullOrWhiteSpace(r.EmailAddress) ? null : r.EmailAddress.Trim());
    contact.DeliveryAddress = new AddressModel
    {
        AddressLine1 = address.AddressLine1.Trim(), AddressLine2 = address.AddressLine2?.Trim(), City = address.City.Trim(),
        StateAbbreviation = address.StateAbbreviation.ToUpperInvariant(), PostalCode = address.PostalCode,
    };
    if (login != null) contact.WebUser = new AccountContact.ContactWebUser { Username = login.Username, IsActive = login.IsActive };
    return null;
}

string CheckDevice(Device device, Device n)
{
    static bool Ip(string s) => IPAddress.TryParse(s ?? "", out var ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
    static bool Mac(string s) => Regex.IsMatch(s ?? "", "^[0-9A-Fa-f]{12}$");
    foreach (var w in n.WirelessNetworks ?? new())
    {
        var current = device.WirelessNetworks.FirstOrDefault(x => x.Type == w.Type);
        var mode = current?.Modes.FirstOrDefault(m => m.ID == w.Mode);
        if (!device.AllowAccessToWirelessSettings || current == null) return "That wireless network can't be changed.";
        if (mode == null) return "Choose one of the offered security modes.";
        if (mode.RequiresSSID && string.IsNullOrWhiteSpace(w.SSID)) return "Enter a network name (SSID).";
        if (mode.RequiresPassword && (w.Password?.Length ?? 0) < 8) return "The wireless password needs at least 8 characters.";
        if (w.Channel != 0 && !current.AvailableChannels.Contains(w.Channel)) return "Choose one of the offered channels.";
    }
    if (n.LANSettings is { } lan && (!device.AllowAccessToLANSettings
        || new[] { lan.StartingDHCPAddress, lan.EndingDHCPAddress, lan.RouterIPAddress, lan.SubnetMask }.Any(s => !string.IsNullOrEmpty(s) && !Ip(s))
        || (lan.DNSServer ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Any(s => !Ip(s))))
        return "The LAN settings are not valid.";
    if (n.IPAccessRestrictions?.Count > 0 && (!device.AllowAccessToIPRestriction || n.IPAccessRestrictions.Any(x => !Mac(x.MACAddress) || x.StartTime >= x.EndTime)))
        return "The access restrictions are not valid.";
    if (n.DHCPReservations?.Count > 0 && (!device.AllowAccessToDHCPReservations || n.DHCPReservations.Any(x => !Mac(x.MACAddress) || !Ip(x.IPAddress))))
        return "The DHCP reservations are not valid.";
    if (n.PortMappings?.Count > 0 && (!device.AllowAccessToPortForwards || n.PortMappings.Any(x => x.ExternalPort is < 0 or > 65535 || x.InternalPort is < 0 or > 65535 || !Ip(x.InternalClient))))
        return "The port forwards are not valid.";
    return null;
}

static Version ParseVersion(string text)
{
    var v = (text ?? "").Split('-', '+')[0].Trim();
    return Version.TryParse(v.Contains('.') ? v : v + ".0", out var version) ? version : null;
}
static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
static bool IsEmail(string s) => Regex.IsMatch(s?.Trim() ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
static string MaskEmail(string e) => e.Length > 0 && e.Contains('@') ? e[0] + "***" + e[e.IndexOf('@')..] : "***";
static DateTime NextDay(int day)
{
    var today = DateTime.Today;
    var date = new DateTime(today.Year, today.Month, Math.Min(day, DateTime.DaysInMonth(today.Year, today.Month)));
    if (date > today) return date;
    var next = today.AddMonths(1);
    return new DateTime(next.Year, next.Month, Math.Min(day, DateTime.DaysInMonth(next.Year, next.Month)));
}
static bool Luhn(string digits) =>
    digits.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;
static bool IsPng(string base64)
{
    try { return Convert.FromBase64String(base64 ?? "").Take(8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }); }
    catch (FormatException) { return false; }
}
static string AddressKey(string line)
{
    var words = Regex.Replace((line ?? "").ToUpperInvariant(), @"[.,#]", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var shortForms = new Dictionary<string, string>
    {
        ["STREET"] = "ST", ["AVENUE"] = "AVE", ["ROAD"] = "RD", ["DRIVE"] = "DR", ["LANE"] = "LN", ["BOULEVARD"] = "BLVD", ["TERRACE"] = "TER",
        ["COURT"] = "CT", ["APARTMENT"] = "APT", ["SUITE"] = "STE", ["NORTH"] = "N", ["SOUTH"] = "S", ["EAST"] = "E", ["WEST"] = "W",
    };
    return string.Join(" ", words.Select(w => shortForms.GetValueOrDefault(w, w)));
}

record LoginRequest(string Username, string Password);
record RecoveryRequest(Guid SessionID, PasswordRecoveryCodeMethod ContactMethod, string RecoveryCode, string Answer, string NewPassword);
record BeginRegistrationRequest(string InvoiceNumber, double AmountDue);
record CreateUserRequest(string Email, string Password, string SecurityQuestionId, string SecurityAnswer, string InvoiceNumber);
record ChangeAccountRequest(int AccountId);
record AddAccountRequest(long InvoiceId, decimal AmountDue);
record PreferenceRequest(InvoiceDeliveryMethod InvoiceDeliveryMethod);
record EmailRequest(string Email);
record PasswordRequest(string OldPassword, string NewPassword);
record QuestionRequest(int QuestionId, string Answer);
record PaymentRequest(decimal Amount, string BankAccountId, string CreditCardId, int AutopayDay, List<int> ServiceIds);
record SubmitRequest(Guid PaymentSessionID, bool AcceptTerms, string ReviewSnapshotBase64EncodedData, string ReviewSnapshotFileExtension);
record BankRequest(string NameOnBankAccount, string BankRoutingNumber, string BankAccountNumber, BankAccountType AccountType);
record CardUpdateRequest(string CreditCardID, string NameOnCard, DateTime ExpireDate, string StreetAddress, string ZipCode, string CVV);
record TicketRequest(List<int> ServiceIds, string ContactName, string ContactPhone, string Notes);
record ValidateAddressRequest(eBill.Models.ContactAddress Address);
