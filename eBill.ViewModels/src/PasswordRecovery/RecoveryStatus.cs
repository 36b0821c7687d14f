namespace eBill.ViewModels.PasswordRecovery
{
    /// <summary>
    /// The steps of password recovery: each entry step is followed by the step that sends it to the
    /// server. The second names are those the views switch on while a step is sent.
    /// </summary>
    public enum RecoveryStatus
    {
        EnteringEmail,
        Lookup,
        ChoosingRecoveryOption,
        SendCode,
        EnteringCode,
        ValidateCode,
        EnteringRecoveryAnswer,
        ValidateRecoveryQuestion,
        EnteringNewPassword,
        SetPassword,
        Complete,

        Requesting = Lookup,
        RequestingCode = SendCode,
        ValidatingCode = ValidateCode,
        CorrectAnswer = ValidateRecoveryQuestion,
        SettingPassword = SetPassword
    }
}
