namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// Reads the account id (the "aid" claim) from the login token.
    /// </summary>
    public interface ITokenParser
    {
        int AccountID { get; }

        int ParseToken(string token);
    }
}
