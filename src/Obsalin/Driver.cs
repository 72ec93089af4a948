using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public class Driver
    {
        private readonly Microsoft.Web.WebView2.WinForms.WebView2 WebView;

        public Driver(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            WebView = webView;
        }

        /// <summary>
        /// The first element the selector finds, or null; an error gives null too when ignoreErrors is set.
        /// </summary>
        public async Task<HtmlElement> FindElementSafe(string selector, bool ignoreErrors)
        {
            try
            {
                var elements = await WebView.GetListElements("document.querySelector(" + JsonConvert.SerializeObject(selector) + ")");
                return elements.FirstOrDefault();
            }
            catch (Exception) when (ignoreErrors)
            {
                return null;
            }
        }

        public async Task<HtmlElement> WaitElementSafe(string selector, bool ignoreErrors, int timeoutMs)
        {
            var element = await FindElementSafe(selector, ignoreErrors);
            for (int waited = 0; element == null && waited < timeoutMs; waited += 250)
            {
                await Task.Delay(250);
                element = await FindElementSafe(selector, ignoreErrors);
            }
            return element;
        }
    }

    public static class WebView2Extensions
    {
        public static Task<List<HtmlElement>> GetListElements(this Microsoft.Web.WebView2.WinForms.WebView2 webView, string javaScript)
        {
            return webView.CoreWebView2.EvaluateElementsAsync(javaScript);
        }

        public static async Task<string> GetString(this Microsoft.Web.WebView2.WinForms.WebView2 webView, string javaScript)
        {
            return JsonConvert.DeserializeObject<string>(await webView.CoreWebView2.ExecuteScriptAsync(javaScript));
        }
    }
}
