namespace IS.Widgets.Converters
{
    /// <summary>
    /// Null gives NullValue; any other value gives its opposite.
    /// </summary>
    public class NullToBooleanConverter : ConverterBase<object, bool>
    {
        public bool NullValue { get; set; }

        protected override bool AllowNulls => true;

        protected override bool Convert(object value) => value == null ? NullValue : !NullValue;
    }
}
