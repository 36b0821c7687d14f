/*
 * Turns a short HTML fragment into a FormattedString with one span per top-level node.
 * HtmlAgilityPack parses the fragment, and each direct child of the document root is matched by
 * tag name. Bold, italic and underline tags get matching styles. Anchors with an href become
 * tappable blue underlined links. Everything else, plain text nodes included, becomes an unstyled
 * span of its inner text. The Label argument, when present, supplies the font size for the bold
 * and italic spans.
 */
using IS.Widgets.Converters;
using System.Windows.Input;
using HtmlAgilityPack;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class HtmlToSpansConverter : ConverterBase<string, Label, FormattedString>
    {
        private ICommand _navigationCommand = new Command<string>((string url) =>
        {
            if (!url.StartsWith("http"))
            {
                url = "http://" + url;
            }

            Launcher.OpenAsync(new System.Uri(url));
        });

        protected override FormattedString Convert(string value, Label label)
        {
            var span = new FormattedString();

            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(value);
            // Only direct children of the root are visited, and nested tags collapse into the
            // enclosing span's InnerText, so bold text inside an italic tag shows only as italic.
            foreach (var section in htmlDocument.DocumentNode.ChildNodes)
            {
                if (section.Name == "b" || section.Name == "strong")
                {
                    span.Spans.Add(CreateBoldSpan(section, label));
                }
                else if (section.Name == "i" || section.Name == "em")
                {
                    span.Spans.Add(CreateItalicSpan(section, label));
                }
                else if (section.Name == "u" || section.Name == "ins")
                {
                    span.Spans.Add(CreateUnderlineSpan(section, label));
                }
                else if (section.Name == "a")
                {
                    span.Spans.Add(CreateAnchorSpan(section));
                }
                else
                {
                    span.Spans.Add(new Span()
                    {
                        Text = section.InnerText
                    });
                }
            }
            return span;
        }

        private Span CreateUnderlineSpan(HtmlNode section, Label label)
        {
            return new Span()
            {
                Text = section.InnerText,
                TextDecorations = TextDecorations.Underline,
            };
        }

        private Span CreateAnchorSpan(HtmlNode section)
        {
            var label = new Span()
            {
                Text = section.InnerText,
            };
            // An anchor without an href stays plain text with no tap handler or link styling.
            var href = section.GetAttributeValue("href", string.Empty);
            if (!string.IsNullOrEmpty(href))
            {
                label.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = _navigationCommand,
                    CommandParameter = href
                });
                label.TextColor = Color.Blue;
                label.TextDecorations = TextDecorations.Underline;
            }
            return label;
        }

        private Span CreateBoldSpan(HtmlNode section, Label label)
        {
            var span = new Span()
            {
                Text = section.InnerText,
                FontAttributes = FontAttributes.Bold,
            };
            // A null Label leaves the span at its default font size; the underline span never
            // copies the size.
            if (label != null)
            {
                span.FontSize = label.FontSize;
            }
            return span;
        }

        private Span CreateItalicSpan(HtmlNode section, Label label)
        {
            var span = new Span()
            {
                Text = section.InnerText,
                FontAttributes = FontAttributes.Italic,
            };
            if (label != null)
            {
                span.FontSize = label.FontSize;
            }
            return span;
        }
    }
}
