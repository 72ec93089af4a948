using System;
using System.Threading.Tasks;

namespace Obsalin
{
    public class Browser
    {
        public readonly Microsoft.Web.WebView2.WinForms.WebView2 WebView;

        public Browser(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            WebView = webView;
        }

        /// <summary>
        /// Opens the address and waits until its page has loaded, at most timeoutMs.
        /// </summary>
        public async Task NavigateAndWaitAsync(string url, int timeoutMs)
        {
            var loaded = new TaskCompletionSource<bool>();
            EventHandler completed = (sender, e) => loaded.TrySetResult(true);
            WebView.CoreWebView2.NavigationCompleted += completed;
            try
            {
                WebView.CoreWebView2.Navigate(url);
                await Task.WhenAny(loaded.Task, Task.Delay(timeoutMs));
            }
            finally
            {
                WebView.CoreWebView2.NavigationCompleted -= completed;
            }
        }
    }
}
