using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace Obsalin
{
    public class DevToolsDomImpl
    {
        private IDocument Document;

        public void LoadFromHtml(string html)
        {
            Document = new HtmlParser().ParseDocument(html ?? "");
        }

        public IHtmlCollection<IElement> QuerySelectorAll(string selectors)
        {
            return Document.QuerySelectorAll(selectors);
        }
    }
}
