using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Error codes grouped into numeric ranges: 0 is success, Generic starts at 100, PasswordRecovery
/// at 10000 and PayBill at 20000. ErrorMessage relies on these range bounds, so a new range needs
/// both a new start constant and a new branch there.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedMember.Local")]
[SuppressMessage("Design", "CA1028:Enum Storage should be Int32")]
public static class EBillErrorCodes
{
    #region Private values

    //The error codes below 100 are used for non-specific things like SUCCESS = 0
    private const int GENERIC_START = 100;

    /// <summary>
    /// Password Recovery
    /// </summary>
    private const int PASSWORD_RECOVERY_START = 10000;

    /// <summary>
    /// Pay Bill
    /// </summary>
    private const int PAY_BILL_START = 20000;

    #endregion

    #region Generic Error Codes

    /// <summary>
    /// Indicates that the request was completed without error.
    /// </summary>
    public static int SUCCESS => 0;

    /// <summary>
    /// Starts at 100, so MODEL_BINDING_FAILURE is 101.
    /// </summary>
    public enum Generic
    {
        /// <summary>
        /// One of the required input elements was null.
        /// </summary>
        MISSING_DATA = GENERIC_START,

        /// <summary>
        /// This typically occurs when the incoming request is not decrypted properly, 
        /// and the structured data cannot be properly bound to the action parameters correctly.
        /// </summary>
        MODEL_BINDING_FAILURE,
    }

    #endregion //End Generic Error Codes

    /// <summary>
    /// Numbered from 10000 in declaration order, so inserting a member shifts every later code. Add
    /// new members at the end.
    /// </summary>
    public enum PasswordRecovery
    {
        /// <summary>
        /// The billing system does not contain an individual with that phone number or e-mail address.
        /// </summary>
        EMAIL_NOT_FOUND = PASSWORD_RECOVERY_START,

        /// <summary>
        /// The billing system contains multiple individuals with that e-mail address who have web-access. They may need additional information or take different steps to recover the password.
        /// </summary>
        MULTIPLE_EMAIL_MATCHES,

        /// <summary>
        /// Throw this if there are errors trying to retrieve security question. Separate from those for validating an answer.
        /// </summary>
        NO_SECURITY_QUESTION_SET,

        /// <summary>
        /// There was a problem with the customer account associated with this contact information.
        /// </summary>
        WEB_USER_INACTIVE,

        /// <summary>
        /// Value 10004.
        /// </summary>
        SESSION_DOES_NOT_EXIST,

        /// <summary>
        /// No billing profile was found for the customer account associated with this contact information.
        /// </summary>
        NO_BILLING_ACCOUNT,

        /// <summary>
        /// The code failed to send to the target.
        /// </summary>
        CODE_FAILED_TO_SEND,

        /// <summary>
        /// The recovery session has expired.
        /// </summary>
        SESSION_EXPIRED,

        /// <summary>
        /// The code entered does not match what was sent to the registrant.
        /// </summary>
        CODE_INCORRECT,

        /// <summary>
        /// The registrant attempted to validate the code before it was communicated to them via phone or e-mail.
        /// </summary>
        CODE_NEVER_SENT,

        /// <summary>
        /// The contact phone number was never successfully verified.
        /// </summary>
        CODE_NEVER_VERIFIED,

        /// <summary>
        /// The customer entered the wrong answer to the security question.
        /// </summary>
        SECURITY_QUESTION_INCORRECT,

        /// <summary>
        /// The customer entered a password that does not meet the password requirements of this site
        /// </summary>
        PASSWORD_REQUIREMENTS_NOT_MET,

        /// <summary>
        /// Registration session not found (indicates reset should start over).
        /// </summary>
        QUESTION_NEVER_VERIFIED,
    }

    #region Pay Bill Codes

    /// <summary>
    /// Starts at 20000, so MISSING_PAYMENT_METHOD is 20001.
    /// </summary>
    public enum PayBill
    {
        /// <summary>
        /// When binding the InitiatePaymentRequest, PaymentAmount could not be recognized as a valid amount for payment.
        /// </summary>
        INVALID_AMOUNT = PAY_BILL_START,

        /// <summary>
        /// A payment method is missing, or the method specified was not a valid choice.
        /// </summary>
        MISSING_PAYMENT_METHOD,
    }

    #endregion

    /// <summary>
    /// Returns the enum member name for a code. A code inside a range with no matching member
    /// prints as its number, for example 150 gives "150". Codes from 1 to 99 and negative codes
    /// give "Unknown".
    /// </summary>
    public static string ErrorMessage(int errorCode)
    {
        if (errorCode == SUCCESS)
        {
            return nameof(SUCCESS);
        }

        if (errorCode >= GENERIC_START && errorCode < PASSWORD_RECOVERY_START)
        {
            return ((Generic)errorCode).ToString();
        }

        if (errorCode >= PASSWORD_RECOVERY_START && errorCode < PAY_BILL_START)
        {
            return ((PasswordRecovery)errorCode).ToString();
        }

        // Anything at or above 20000 is treated as PayBill.
        return errorCode >= PAY_BILL_START ? ((PayBill)errorCode).ToString() : "Unknown";
    }
}
