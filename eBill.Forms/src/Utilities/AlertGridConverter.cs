/*
 * Picks grid column definitions from a string: null, empty or whitespace text gives a star column
 * plus a zero-width one, which collapses the second slot. Any other text gives two equal star
 * columns separated by a one-unit-wide column.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using IS.Widgets.Converters;

namespace eBill.Forms.Utilities
{
	public class AlertGridConverter : ConverterBase<string, ColumnDefinitionCollection>
	{
        protected override bool AllowNulls => true;

		protected override ColumnDefinitionCollection Convert(string value)
		{
            return string.IsNullOrWhiteSpace(value)
                ? new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0) }
                }
                : new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star }
                };
        }
	}

	
}
