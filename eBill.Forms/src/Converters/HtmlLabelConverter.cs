/*
 * Wraps a string in a fixed HTML page with a device-width, non-zoomable viewport, putting the
 * value inside the body's single div.
 */
using System;
using IS.Widgets.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class HtmlLabelConverter : ConverterBase<string, string>
    {

        string GetTemplate()
        {
            return @"
<html>
    <head>
        <meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>
        <style>
            div {
                overflow:visible;
            }
        </style>
    </head>
    <body>
        <div>_DATA_NOT_FOUND_</div>
    </body>
</html>
";
        }
        protected override string Convert(string value)
        {
            // The value is inserted without escaping, so any markup in it becomes part of the
            // page.
            return GetTemplate().Replace("_DATA_NOT_FOUND_", value);
        }
    }
}
