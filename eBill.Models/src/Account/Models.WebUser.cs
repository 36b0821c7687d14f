/*
 * Describes the signed-in web user: the login name, primary and extra email addresses, the chosen
 * security question, and the billing accounts open to the user, each known by id, name and number.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace eBill.Models.Account
{
    public class WebUser
    {
        public string Username { get; set; }
        public string PrimaryEmail { get; set; }
        public List<string> SecondaryEmails { get; set; }
        public SecurityQuestion SecurityQuestion { get; set; }
        public List<AvailableAccount> AvailableAccounts { get; set; }
    }

    public class AvailableAccount
    {
        public int AccountID { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }

    public class SecurityQuestion
    {
        /// <summary>
        /// Only the question's id and text are kept here; no answer is held.
        /// </summary>
        public int QuestionId { get; set; }
        public string Question { get; set; }
    }
}
