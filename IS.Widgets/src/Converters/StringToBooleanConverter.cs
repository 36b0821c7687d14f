namespace IS.Widgets.Converters
{
    /// <summary>
    /// Null or empty text gives EmptyValue; any other text gives its opposite.
    /// </summary>
    public class StringToBooleanConverter : ConverterBase<string, bool>
    {
        public bool EmptyValue { get; set; }

        protected override bool AllowNulls => true;

        protected override bool Convert(string value) => string.IsNullOrEmpty(value) ? EmptyValue : !EmptyValue;
    }
}
