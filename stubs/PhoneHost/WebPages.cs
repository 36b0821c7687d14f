// Stands in for the Android WebView renderer and the script bridge of the app's web views: loads a
// view's address with the view's own headers (again when they change) and reports Navigating/Navigated, shows the page's
// form fields (a page without a form: its text), posts a form, and hands the callback the response
// names ({"method":.., "parameters":..}, the JSON body or a JSON script element that the page's
// script sends) to the bridge, as the page's script would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace PhoneHost
{
    public sealed class WebPages
    {
        static readonly HttpClient Http = new HttpClient();

        readonly ConditionalWeakTable<WebView, Shown> _shown = new ConditionalWeakTable<WebView, Shown>();

        /// <summary>The headers a view sends with its requests (a custom web view's own property).</summary>
        public Func<WebView, IDictionary<string, string>> HeadersOf { get; set; } = view => null;

        /// <summary>Hands a page's callback JSON to the view's script bridge.</summary>
        public Action<WebView, string> Bridge { get; set; } = (view, json) => { };

        sealed class Shown
        {
            public WebViewSource Source;
            public IDictionary<string, string> Headers;
            public string Url;
            public string Status = "";
            public HtmlDocument Page;
        }

        public void Draw(WebView view, int depth, Func<int, string, Element, Action, ScreenLine> add)
        {
            var shown = _shown.GetValue(view, v =>
            {
                ((IWebViewController)v).ReloadRequested += (sender, e) => Load(v);
                return new Shown();
            });
            // The page is only loaded here, when the host draws the view, whereas the
            // Xamarin.Forms Android renderer loads as soon as Source changes. Headers are compared
            // by reference, so a change made inside the same dictionary brings no reload.
            if (shown.Source != view.Source || shown.Headers != HeadersOf(view))
                Load(view);

            var title = shown.Page?.DocumentNode.SelectSingleNode("//title")?.InnerText.Trim();
            add(depth, $"[web {shown.Url ?? "(no address)"}] {shown.Status}{(string.IsNullOrEmpty(title) ? "" : " - " + title)}", view, null);
            foreach (var field in Fields(FormOf(shown)))
                add(depth + 1, $"{field.Key} = {field.Value}", view, null);
            if (FormOf(shown) == null)
                foreach (var text in Texts(shown.Page))
                    add(depth + 1, text, view, null);
        }

        void Load(WebView view)
        {
            var shown = _shown.GetOrCreateValue(view);
            var source = shown.Source = view.Source;
            shown.Headers = HeadersOf(view);
            shown.Page = null;
            if (source is HtmlWebViewSource html)
            {
                shown.Url = html.BaseUrl;
                Show(view, shown, source, html.BaseUrl, html.Html, "loaded");
                return;
            }

            var url = (source as UrlWebViewSource)?.Url;
            shown.Url = url;
            if (url == null)
                return;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)view).SendNavigating(navigating);
            if (navigating.Cancel)
            {
                shown.Status = "cancelled";
                return;
            }

            shown.Status = "loading";
            // Unlike an Android WebView, the page is fetched with HttpClient and only parsed:
            // nothing is rendered and no script on it runs.
            _ = Fetch(view, shown, source, new HttpRequestMessage(HttpMethod.Get, url));
        }

        /// <summary>Posts the page's form with the given fields over its own values, as its submit button would.</summary>
        public async Task Submit(WebView view, IDictionary<string, string> values)
        {
            var shown = _shown.GetOrCreateValue(view);
            var form = FormOf(shown) ?? throw new InvalidOperationException("the web page has no form");
            var fields = Fields(form);
            foreach (var value in values)
                fields[value.Key] = value.Value;

            var action = new Uri(new Uri(shown.Url), form.GetAttributeValue("action", shown.Url));
            var content = new FormUrlEncodedContent(fields);
            var request = string.Equals(form.GetAttributeValue("method", "get"), "post", StringComparison.OrdinalIgnoreCase)
                ? new HttpRequestMessage(HttpMethod.Post, action) { Content = content }
                : new HttpRequestMessage(HttpMethod.Get, new UriBuilder(action) { Query = await content.ReadAsStringAsync() }.Uri);
            var body = await Fetch(view, shown, shown.Source, request);
            var callback = body == null ? null : Callback(body);
            if (callback != null)
                Bridge(view, callback);
        }

        async Task<string> Fetch(WebView view, Shown shown, WebViewSource source, HttpRequestMessage request)
        {
            foreach (var header in HeadersOf(view) ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            string body = null, status;
            var result = WebNavigationResult.Success;
            try
            {
                using (var response = await Http.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    status = response.IsSuccessStatusCode ? "loaded" : $"failed: {(int)response.StatusCode}";
                    if (!response.IsSuccessStatusCode)
                        result = WebNavigationResult.Failure;
                }
            }
            catch (HttpRequestException e)
            {
                status = "failed: " + e.Message;
                result = WebNavigationResult.Failure;
            }

            await Device.InvokeOnMainThreadAsync(() =>
            {
                // A response that arrives after the view was given another source is dropped, so
                // an older load cannot overwrite the newer page.
                if (shown.Source != source)
                    return;
                shown.Url = request.RequestUri.ToString();
                if (result == WebNavigationResult.Success)
                    Show(view, shown, source, shown.Url, body, status);
                else
                {
                    shown.Status = status;
                    ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, shown.Url, result));
                }
            });
            return body;
        }

        static void Show(WebView view, Shown shown, WebViewSource source, string url, string html, string status)
        {
            shown.Page = new HtmlDocument();
            shown.Page.LoadHtml(html ?? "");
            shown.Status = status;
            ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        static HtmlNode FormOf(Shown shown) => shown.Page?.DocumentNode.SelectSingleNode("//form");

        /// <summary>What a page without a form shows: its headings, paragraphs, table rows (cells split by " | ") and preformatted lines; an inline page may have no body.</summary>
        static IEnumerable<string> Texts(HtmlDocument page) =>
            (page?.DocumentNode.SelectNodes("//*[self::h1 or self::h2 or self::h3 or self::p or self::tr or self::pre]") ?? Enumerable.Empty<HtmlNode>())
                .SelectMany(block => block.Name == "tr"
                    ? new[] { string.Join(" | ", block.ChildNodes.Where(cell => cell.Name == "td" || cell.Name == "th").Select(cell => HtmlEntity.DeEntitize(cell.InnerText).Trim())) }
                    : block.Name == "pre" ? HtmlEntity.DeEntitize(block.InnerText).Split('\n') : new[] { HtmlEntity.DeEntitize(block.InnerText) })
                .Select(text => text.Trim())
                .Where(text => text.Length > 0);

        /// <summary>The named fields a form sends, with the values it starts with.</summary>
        static Dictionary<string, string> Fields(HtmlNode form)
        {
            var fields = new Dictionary<string, string>();
            foreach (var input in form?.SelectNodes(".//input|.//select|.//textarea") ?? Enumerable.Empty<HtmlNode>())
            {
                var name = input.GetAttributeValue("name", null);
                var type = input.GetAttributeValue("type", "text").ToLowerInvariant();
                if (name == null || type == "submit" || type == "button" || ((type == "checkbox" || type == "radio") && !input.Attributes.Contains("checked")))
                    continue;
                fields[name] = input.Name == "select"
                    ? (input.SelectSingleNode(".//option[@selected]") ?? input.SelectSingleNode(".//option"))?.GetAttributeValue("value", "") ?? ""
                    : input.Name == "textarea" ? HtmlEntity.DeEntitize(input.InnerText) : input.GetAttributeValue("value", "");
            }

            return fields;
        }

        /// <summary>The callback a response names: its JSON body, or a JSON script element of its page that the page's script sends.</summary>
        static string Callback(string body)
        {
            var page = new HtmlDocument();
            page.LoadHtml(body);
            var candidates = new[] { body }.Concat((page.DocumentNode.SelectNodes("//script") ?? Enumerable.Empty<HtmlNode>()).Select(script => script.InnerText));
            // Stands in for the page's script, which never runs here. The body itself is tried
            // first, then each script element, and the first JSON object that has a "method" key
            // is sent, as compact JSON.
            return candidates.Select(Parse).OfType<JObject>().FirstOrDefault(json => json["method"] != null)?.ToString(Formatting.None);
        }

        static JToken Parse(string text)
        {
            try
            {
                return JToken.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
