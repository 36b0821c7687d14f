namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// A number shown as a picker item (payment days, Wi-Fi channels).
    /// </summary>
    public class IntWrapper
    {
        public int Value { get; }

        public IntWrapper(int value)
        {
            Value = value;
        }

        public override string ToString() => Value.ToString();
    }
}
