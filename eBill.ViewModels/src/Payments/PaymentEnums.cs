namespace eBill.ViewModels.Payments
{
    /// <summary>
    /// A saved payment method's kind; the numbers are the letters the server uses for bank account
    /// types and card types, so those enums cast to it.
    /// </summary>
    public enum PaymentType
    {
        Card = 0,
        AmericanExpress = 'A',
        Checking = 'C',
        Discover = 'D',
        MasterCard = 'M',
        Savings = 'S',
        Visa = 'V'
    }

    /// <summary> How much of the bill a payment covers. </summary>
    public enum PayAmountType
    {
        Full,
        Overdue,
        SpecifyAmount
    }

    /// <summary>
    /// The payment-methods screen's state. The second names are those the page switches on.
    /// </summary>
    public enum PaymentViewModelStatus
    {
        LoadingData,
        Loaded,
        LoadingError,
        RemovingPaymentMethod,

        NoActivePaymentMethods = LoadingData,
        ActivePaymentMethodsReady = Loaded,
        PaymentMethodsLoadError = LoadingError,
        DeletingPaymentMethod = RemovingPaymentMethod
    }
}
