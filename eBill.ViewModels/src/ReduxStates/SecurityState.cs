/*
 * Holds the list of security questions with flags for loading them, changing the chosen question
 * and changing the password; the default state has an empty list and all flags false.
 */
using eBill.Models.Account;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class SecurityState
    {
        public Lst<SecurityQuestion> SecurityQuestions { get; }
        public bool LoadingSecurityQuestions { get; }
        public bool ChangingSecurityQuestion { get; }
        public bool ChangingPassword { get; }

        public SecurityState(
            Lst<SecurityQuestion> securityQuestions,
            bool loadingSecurityQuestions,
            bool changingSecurityQuestion,
            bool changingPassword
            )
        {
            SecurityQuestions = securityQuestions;
            LoadingSecurityQuestions = loadingSecurityQuestions;
            ChangingSecurityQuestion = changingSecurityQuestion;
            ChangingPassword = changingPassword;
        }
    }
}
