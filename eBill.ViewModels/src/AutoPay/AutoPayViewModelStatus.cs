namespace eBill.ViewModels.AutoPay
{
    /// <summary>
    /// The auto pay screen's state. The second names are those the page switches on.
    /// </summary>
    public enum AutoPayViewModelStatus
    {
        LoadingData,
        Loaded,
        LoadingError,
        SettingAutoPay,
        DisableAutoPay,

        Loading = LoadingData,
        Error = LoadingError,
        SettingUp = SettingAutoPay,
        Disabling = DisableAutoPay
    }
}
