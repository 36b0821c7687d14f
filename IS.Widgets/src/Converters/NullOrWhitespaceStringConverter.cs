namespace IS.Widgets.Converters
{
    /// <summary>
    /// Blank text, null included, is shown as ReplacementString; other text passes unchanged.
    /// </summary>
    public class NullOrWhitespaceStringConverter : ConverterBase<string, string>
    {
        public string ReplacementString { get; set; }

        protected override bool AllowNulls => true;

        protected override string Convert(string value) => string.IsNullOrWhiteSpace(value) ? ReplacementString : value;
    }
}
