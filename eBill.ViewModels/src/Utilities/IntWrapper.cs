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

        // A picker finds the selected number among its items by value, not by instance.
        public override bool Equals(object obj) => obj is IntWrapper other && other.GetType() == GetType() && other.Value == Value;

        public override int GetHashCode() => Value;
    }
}
