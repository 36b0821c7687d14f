/*
 * Inverts a bound bool; a null binding value gives false.
 */
namespace IS.Widgets.Converters
{
    public class NegateBooleanConverter : ConverterBase<bool, bool>
    {
        protected override bool Convert(bool value) => !value;
    }
}
