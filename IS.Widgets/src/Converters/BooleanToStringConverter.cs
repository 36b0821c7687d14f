/*
 * Shows TrueString for true and FalseString for false; a null binding value gives null.
 */
namespace IS.Widgets.Converters
{
    public class BooleanToStringConverter : ConverterBase<bool, string>
    {
        public string TrueString { get; set; }

        public string FalseString { get; set; }

        protected override string Convert(bool value) => value ? TrueString : FalseString;
    }
}
