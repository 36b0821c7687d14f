/*
 * Numbers the pages that can show a custom message from 1 to 22, and gives many pages a second
 * name that shares the same number.
 */
namespace eBill.Models
{
    public enum CustomMessageLocation
    {
        /// <summary>
        /// Numbering starts at 1, so default(CustomMessageLocation), which is 0, matches no page.
        /// </summary>
        Login = 1,
        Registration = 2,
        PasswordRecovery = 3,
        Directory = 4,
        QuickPay = 5,
        Overview = 6,
        Usage = 7,
        Invoices = 8,
        PaymentHistory = 9,
        OneTimePayment = 10,
        AutoPay = 11,
        ContactInformation = 12,
        ChangePassword = 13,
        ChangeUsernamePrimaryEmail = 14,
        CorrespondingEmails = 15,
        SecurityQuestion = 16,
        ManagePaymentOptions = 17,
        Sales = 18,
        Deposits = 19,
        TroubleTicket = 20,
        MyRouter = 21,
        Notices = 22,

        // The names the view models use for the same pages.
        FinishRegisterAccount = Registration,
        DirectorySearch = Directory,
        Dashboard = Overview,
        UsageSummary = Usage,
        Bills_TopOfList = Invoices,
        BillPay = OneTimePayment,
        AutomaticPayments = AutoPay,
        ManageContactInfo = ContactInformation,
        PasswordReset = ChangePassword,
        EmailPage = ChangeUsernamePrimaryEmail,
        EmailSave = CorrespondingEmails,
        Security = SecurityQuestion,
        PaymentManagement = ManagePaymentOptions,
        SubmitTroubleTicket = TroubleTicket,
        NoticeList = Notices
    }
}
