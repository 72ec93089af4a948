// Stand-in for the WebView2 browser control, a renderer that does not run here: the page is loaded
// and its scripts run in Debian's chromium, headless, driven by PuppeteerSharp.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : System.Windows.Forms.Control
    {
        public Core.CoreWebView2 CoreWebView2 { get; } = new Core.CoreWebView2();

        protected override void Dispose(bool disposing)
        {
            CoreWebView2.Close();
            base.Dispose(disposing);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private readonly Lazy<Task<IPage>> page = new Lazy<Task<IPage>>(Launch);

        internal Task<IPage> Page => page.Value;

        public event EventHandler NavigationCompleted;

        private static async Task<IPage> Launch()
        {
            var browser = await Puppeteer.LaunchAsync(new LaunchOptions
            {
                ExecutablePath = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator).Select(folder => Path.Combine(folder, "chromium")).First(File.Exists),
                Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--no-first-run" }
            });
            return (await browser.PagesAsync())[0];
        }

        public void Navigate(string uri)
        {
            _ = GoTo(new Uri(uri).AbsoluteUri);
        }

        private async Task GoTo(string address)
        {
            try
            {
                await (await Page).GoToAsync(address);
            }
            finally
            {
                // Raised with empty arguments after success and failure alike. In WebView2 the
                // arguments are CoreWebView2NavigationCompletedEventArgs, which tell the two apart
                // through IsSuccess.
                NavigationCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        public async Task<string> ExecuteScriptAsync(string javaScript)
        {
            return await (await Page).EvaluateFunctionAsync<string>("s => { const r = (0, eval)(s); return JSON.stringify(r instanceof Promise ? {} : r) ?? 'null'; }", javaScript);
        }

        internal void Close()
        {
            if (page.IsValueCreated && page.Value.Status == TaskStatus.RanToCompletion)
            {
                Task.Run(() => page.Value.Result.Browser.CloseAsync()).Wait(5000);
            }
        }
    }
}
