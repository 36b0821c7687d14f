/*
 * Converts enum values into what the app shows or branches on. These are whether a payment type is
 * a bank account, a card type's display name, and user-facing reasons for failed account creation
 * and registration. Each method is a stateless mapping, and each switch falls back to a generic
 * retry message for values it does not list.
 */
using eBill.Models;
using eBill.Models.Registration;
using eBill.ViewModels.Payments;

namespace eBill.ViewModels.Extensions
{
    /// <summary>
    /// IsBankEnum counts only Checking and Savings as bank types. Card and every card brand return
    /// false.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary> Bank accounts are paid through the "bank" routes, everything else as cards. </summary>
        public static bool IsBankEnum(this PaymentType type) =>
            type == PaymentType.Checking || type == PaymentType.Savings;

        /// <summary>
        /// Only American Express gets a spaced name. Every other type uses its enum name as is, so
        /// Visa gives "Visa" and MasterCard gives "MasterCard".
        /// </summary>
        public static string ToReadableString(this CreditCard.CreditCardType type) =>
            type == CreditCard.CreditCardType.AmericanExpress ? "American Express" : type.ToString();

        /// <summary>
        /// Any status not listed, including a success value if one is passed, gets the generic
        /// "Registration failed" text. The result is therefore only meaningful once a failure is
        /// known.
        /// </summary>
        public static string ToFailureReason(this CreateUserStatus status)
        {
            switch (status)
            {
                case CreateUserStatus.FailedInvalidCharacter: return "The user name or password contains an invalid character.";
                case CreateUserStatus.FailedUserNameAlreadyExists: return "That user name is already taken.";
                case CreateUserStatus.FailedInvalidNameLength: return "The user name is not a valid length.";
                case CreateUserStatus.FailedInvalidPasswordLength: return "The password is not a valid length.";
                case CreateUserStatus.FailedInvalidWebAnswerLength: return "The security answer is not a valid length.";
                case CreateUserStatus.FailedInvalidEmailAddress: return "The email address is not valid.";
                case CreateUserStatus.FailedInvalidAmount: return "The amount due does not match the account.";
                case CreateUserStatus.FailedAccountInUseByOther: return "This account is already registered to another user.";
                // Shares its wording with RegistrationStatus.SelfEnrollmentNotAllowed below, so
                // both registration paths show the same text for this case.
                case CreateUserStatus.FailedSelfEnrollmentNotAllowed: return "This account cannot be registered online. Please contact your provider.";
                case CreateUserStatus.FailedAccountInactive: return "This account is inactive.";
                case CreateUserStatus.FailedInvalidSecurityQuestion: return "The security question is not valid.";
                case CreateUserStatus.FailedRegistrationProcessNotStarted: return "Registration was not started. Please start again.";
                case CreateUserStatus.FailedIncorrectCode: return "The verification code is incorrect.";
                case CreateUserStatus.FailedPasswordMinimumRequirementsNotMet: return "The password does not meet the minimum requirements.";
                case CreateUserStatus.FailedExternalLoginAlreadyExists: return "A login already exists for this account.";
                // Like RegistrationStatus.CodeExpired, this tells the user to start again rather
                // than re-enter the code.
                case CreateUserStatus.FailedCodeExpired: return "The verification code has expired. Please start again.";
                default: return "Registration failed. Please try again.";
            }
        }

        /// <summary>
        /// Follows the same pattern for the registration lookup and verification steps. An unlisted
        /// status, such as a success value, falls through to the generic failure text.
        /// </summary>
        public static string ToFailureReason(this RegistrationStatus status)
        {
            switch (status)
            {
                case RegistrationStatus.InvalidPhoneNumber: return "The phone number is not valid.";
                case RegistrationStatus.InvalidInvoiceNumber: return "The invoice number is not valid.";
                case RegistrationStatus.AmountDueRequired: return "The amount due is required.";
                case RegistrationStatus.InvalidInvoiceOrAmountDue: return "The invoice number or amount due is not correct.";
                case RegistrationStatus.SpecifyPhoneOrInvoiceOnly: return "Enter either a phone number or an invoice number.";
                case RegistrationStatus.NoAccount: return "No account was found.";
                case RegistrationStatus.AlreadyInUse: return "This account is already registered.";
                case RegistrationStatus.MustBeWireless: return "The phone number must be a wireless number.";
                case RegistrationStatus.InactiveService: return "The service is inactive.";
                case RegistrationStatus.NoPrimaryContactPhone: return "The account has no primary contact phone.";
                // An SMTP error reaches the user only as the verification email not being sent,
                // with no server detail in the text.
                case RegistrationStatus.SmtpError: return "The verification email could not be sent.";
                case RegistrationStatus.InvalidCode: return "The verification code is incorrect.";
                case RegistrationStatus.NoCodeExists: return "No verification code was sent. Please start again.";
                case RegistrationStatus.SelfEnrollmentNotAllowed: return "This account cannot be registered online. Please contact your provider.";
                case RegistrationStatus.InactiveAccount: return "This account is inactive.";
                case RegistrationStatus.CodeExpired: return "The verification code has expired. Please start again.";
                default: return "Registration failed. Please try again.";
            }
        }
    }
}
