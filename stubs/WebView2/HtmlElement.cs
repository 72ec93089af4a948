// Stand-in for WebView2's DevTools DOM: elements of the page in chromium, through PuppeteerSharp.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using PuppeteerSharp;

namespace WebView2.DevTools.Dom
{
    public class HtmlElement
    {
        private readonly IPage page;
        private readonly IElementHandle handle;

        internal HtmlElement(IPage page, IElementHandle handle)
        {
            this.page = page;
            this.handle = handle;
        }

        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
        {
            return page.EvaluateFunctionAsync<T>(script, args.Select(a => a is HtmlElement e ? e.handle : a).ToArray());
        }

        public Task ScrollIntoViewIfNeededAsync(bool? centerIfNeeded)
        {
            return handle.EvaluateFunctionAsync("(el, c) => el.scrollIntoViewIfNeeded(c ?? true)", centerIfNeeded);
        }
    }

    public static class DevToolsContext
    {
        /// <summary>
        /// Evaluates an expression that gives an element, a list of elements or null.
        /// </summary>
        public static async Task<List<HtmlElement>> EvaluateElementsAsync(this CoreWebView2 coreWebView2, string expression)
        {
            var page = await coreWebView2.Page;
            var list = await page.EvaluateFunctionHandleAsync("s => { const r = (0, eval)(s); return r == null ? [] : r instanceof Node ? [r] : Array.from(r); }", expression);
            var items = await list.GetPropertiesAsync();
            return items.Values.OfType<IElementHandle>().Select(e => new HtmlElement(page, e)).ToList();
        }
    }
}
