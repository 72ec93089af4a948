using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Obsalin.Host;
using Xunit;

namespace Obsalin.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// One folder shared by all tests; each test writes pages under its own names, so files
        /// left from earlier runs are overwritten rather than reused.
        /// </summary>
        private static readonly string Pages = Path.Combine(Path.GetTempPath(), "obsalin-pages");

        /// <summary>
        /// The nesting of the list page's next-page button, after four other children of the body.
        /// </summary>
        private const string Pager = "<div><div><div><div><div><p></p><p></p><div><div><div><div><div><b></b><b></b><b></b><b></b><b></b><b></b>";

        private static string Page(string name, string body)
        {
            Directory.CreateDirectory(Pages);
            File.WriteAllText(Path.Combine(Pages, name), "<html><body>" + body + "</body></html>");
            // Gives the same URI that Url returns for the page's name without ".html", so logged
            // addresses can be matched exactly.
            return new Uri(Path.Combine(Pages, name)).AbsoluteUri;
        }

        private static string Ads(params string[] names)
        {
            // The links are relative, so they resolve next to the list page and equal Url(name).
            return string.Concat(names.Select(name => $"<div class='ad-list-item normal'><a href='{name}.html'>Ad {name}</a></div>"));
        }

        private static string Url(string name)
        {
            return new Uri(Path.Combine(Pages, name + ".html")).AbsoluteUri;
        }

        /// <summary>
        /// Writes the account's session file as a user edits it, then starts the host with the plug-in.
        /// </summary>
        private static FrmMenu Open(string id, Action<AppSession> edit)
        {
            // Each test uses its own id, so its session file starts from this test's edit and not
            // from another test's run.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sessions", "T-" + id + ".json");
            // Zero intervals keep a run from waiting between pages unless a test sets them.
            var session = new AppSession("T", "T", new AppSettings { IntervalNextPageMin = 0, IntervalNextPageMax = 0, IntervalDetailMin = 0, IntervalDetailMax = 0 });
            edit(session);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written before Start, because the new form loads the account's session from this
            // file.
            File.WriteAllText(path, JsonConvert.SerializeObject(session));
            return Start(id);
        }

        private static FrmMenu Start(string id)
        {
            return Ui.Run(() =>
            {
                var menu = new FrmMenu(new Account { Code = "T", Id = id });
                menu.Show();
                return menu;
            });
        }

        private static FrmEncuentra24Colombia Form(FrmMenu menu)
        {
            return ((AppPlugin)menu.Plugin).FrmPlugin;
        }

        private static T Field<T>(FrmEncuentra24Colombia form, string name)
        {
            // GetField gives null for an unknown name, so a misspelt field fails here with a
            // NullReferenceException.
            return (T)typeof(FrmEncuentra24Colombia).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static bool Logged(FrmMenu menu, string message)
        {
            return Ui.Run(() => Form(menu).Session.Logs.Any(log => log.Message.StartsWith(message)));
        }

        private static void Until(Func<bool> done, int seconds = 60)
        {
            // Only the 100 ms sleeps are counted, so time spent inside done() does not count
            // toward the limit.
            for (int waited = 0; !done(); waited += 100)
            {
                Assert.True(waited < seconds * 1000, "timed out");
                Thread.Sleep(100);
            }
        }

        private static void Close(FrmMenu menu)
        {
            Ui.Run(menu.Close);
        }

        [Fact]
        public void Load_NamesTheAccountAndShowsThePluginFormInItsWindow()
        {
            var menu = Ui.Run(() => new FrmMenu(new Account { Code = "T", Id = "load" }));
            var plugin = (AppPlugin)menu.Plugin;

            Assert.StartsWith("T", plugin.Name());
            Assert.EndsWith("load", plugin.Name());
            Assert.Contains(plugin.FrmPlugin, plugin.PluginForm().Controls.Cast<Control>());
            // This menu is never shown and never closed, so the plug-in form is disposed here.
            Ui.Run(plugin.PluginForm().Dispose);
        }

        [Fact]
        public void Run_FromTheHostsStart_VisitsEveryTargetAndSavesTheSession()
        {
            var list = Page("run.html", Ads("run1", "run2"));
            var menu = Open("run", s => { s.Cfg.FilterUrls = list; s.TargetLimit = 2; });
            var session = Form(menu).Session;

            Assert.False(Ui.Run(() => menu.Plugin.Start()).IsFaulted);
            Until(() => Logged(menu, LangText.Current.Completed.Replace("{Total}", "T")));

            Assert.True(Logged(menu, "7 - " + Url("run1") + " - " + LangText.Current.LinkToUserNotFound));
            Assert.True(Logged(menu, "7 - " + Url("run2") + " - " + LangText.Current.LinkToUserNotFound));
            var saved = JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(Form(menu).SessionPath));
            // The visited ads are recorded in list order, and the processed targets are removed
            // from the saved session.
            Assert.Equal(new[] { Url("run1"), Url("run2") }, saved.ListIds);
            Assert.Empty(saved.Targets);
            Assert.False(session.IsProcessing);
            Close(menu);
        }

        [Fact]
        public void Stop_DuringARun_EndsItAndClosesThePluginForm()
        {
            var list = Page("stop.html", Ads("stop1", "stop2", "stop3"));
            // A nonzero detail interval leaves a pause after the first ad in which Stop can
            // arrive.
            var menu = Open("stop", s => { s.Cfg.FilterUrls = list; s.TargetLimit = 3; s.Cfg.IntervalDetailMin = s.Cfg.IntervalDetailMax = 2; });
            var form = Form(menu);

            Ui.Run(() => menu.Plugin.Start());
            Until(() => Logged(menu, "7 - " + Url("stop1")));
            // Stop is only sent once no modal form is open, so it does not run inside a message
            // box's loop.
            Until(() => Ui.Run(() => Application.OpenForms.Cast<Form>().All(open => !open.Modal)));
            Ui.Run(menu.Plugin.Stop);
            Assert.False(form.Session.IsProcessing);
            Assert.True(form.IsDisposed);
            // Waits past the detail interval to show that no further ad is visited after Stop.
            Thread.Sleep(3000);
            Assert.False(Logged(menu, "7 - " + Url("stop2")));
            // The plug-in form is disposed by Stop, so a second Start faults.
            Assert.True(Ui.Run(() => menu.Plugin.Start()).IsFaulted);
            Close(menu);
        }

        [Fact]
        public void ResetCount_ClearsTheResultsAndTellsTheMenuZero()
        {
            var menu = Open("reset", s => s.Results.AddRange(new[] { new Lead { Name = "a" }, new Lead { Name = "b" } }));
            var form = Form(menu);
            Assert.Equal(2, form.Session.Results.Count);
            // Set to a nonzero value first, so the "0" checked below can only come from
            // ResetCount.
            Ui.Run(() => menu.LblCount.Text = "2");

            Ui.Run(menu.Plugin.ResetCount);

            Assert.Empty(form.Session.Results);
            Assert.Equal("0", menu.LblCount.Text);
            Assert.Empty(JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(form.SessionPath)).Results);
            Close(menu);
        }

        [Fact]
        public void Translate_SetsCaptionsAndGridHeadersFromTheCurrentLanguage()
        {
            var menu = Open("translate", s => { });
            var form = Form(menu);
            // LangText.Current is static; the finally restores the default texts so later tests
            // still match the logged messages.
            try
            {
                LangText.Current = new LangText { Start = "Mulai", Logs = "Catatan", Message = "Pesan", Phone = "Telepon" };
                Ui.Run(form.TranslateForm);

                Assert.Equal("Mulai", Field<Button>(form, "BtnProses").Text);
                Assert.Equal("Catatan", Field<TabPage>(form, "TabLogs").Text);
                Assert.Equal("Pesan", Field<LogGrid>(form, "Log").Columns["Message"].HeaderText);
                Assert.Equal("Telepon", Field<ResultGrid>(form, "Result").Columns["Phone"].HeaderText);
            }
            finally
            {
                LangText.Current = new LangText();
            }
            Close(menu);
        }

        [Fact]
        public void PageParse_AfterAListWithoutAdsEndsTheRun_LogsEachSliderImageAndAddsOneRow()
        {
            string slide = "<div class='post__photoview-item'><div class='post__photoview-item-image'><img src='{0}.png'></div></div>";
            var page = Page("parse.html", "<div class='post__photoview_slider owl-carousel'>" + string.Format(slide, "one") + string.Format(slide, "two") + "</div>");
            var menu = Open("parse", s => { s.Cfg.FilterUrls = page; s.IsLoadImage = true; });
            var form = Form(menu);

            Ui.Run(() => menu.Plugin.Start());
            // The page has no ads, so the list phase ends with no targets and the page stays
            // loaded for the direct parse below.
            Until(() => Ui.Run(() => form.Session.Logs.Count > 0 && !form.Session.IsProcessing), 10);
            Assert.Empty(form.Session.Targets);

            Ui.Run(form.GetDetailFromHtml);
            Until(() => Ui.Run(() => form.Session.Results.Count) == 1);
            Assert.True(Logged(menu, "one.png"));
            Assert.True(Logged(menu, "two.png"));
            Close(menu);
        }

        [Fact]
        public void Session_SavedByOneFormIsLoadedByTheNextOfTheSameAccount()
        {
            var menu = Open("session", s => { });
            var form = Form(menu);
            Ui.Run(() =>
            {
                form.Session.Cfg.FilterUrls = "file:///tmp/list.html?c=";
                form.Session.Targets.Add(new LeadTarget { Url = "file:///tmp/ad.html", Name = "ad" });
                form.AddLog("saved");
                form.SaveSession(true);
            });
            Close(menu);

            // Started without Open, so the session comes from the file the previous form saved
            // rather than a fresh one.
            var next = Form(Start("session")).Session;
            Assert.Equal("file:///tmp/list.html?c=", next.Cfg.FilterUrls);
            Assert.Equal("file:///tmp/ad.html", next.Targets.Single().Url);
            Assert.Equal("saved", next.Logs.Single().Message);
        }

        [Fact]
        public void ListPhase_PagesOnThroughTheNextButton_SkippingKnownLinksAndKeepingTheLimit()
        {
            Page("page2.html", Ads("page3", "page4", "page5"));
            string next = "<button onclick=\"location='page2.html'\">go</button>";
            var list = Page("page1.html", Ads("page1", "page2") + "<p></p><p></p><p></p>" + Pager + next + string.Concat(Enumerable.Repeat("</div>", 10)) + "<a style='position:fixed;top:3000px'>Next</a>");
            // page2 is already known, so it is skipped. With a limit of 3, page1 is taken from the
            // first list, then page3 and page4 from the second, and page5 is dropped.
            var menu = Open("page", s => { s.Cfg.FilterUrls = list; s.TargetLimit = 3; s.ListIds.Add(Url("page2")); s.Cfg.IntervalNextPageMin = s.Cfg.IntervalNextPageMax = 2; });
            var form = Form(menu);

            Ui.Run(Field<Button>(form, "BtnProses").PerformClick);
            Until(() => Logged(menu, LangText.Current.Completed.Replace("{Total}", "T")));

            Assert.Equal(new[] { Url("page2"), Url("page1"), Url("page3"), Url("page4") }, form.Session.ListIds);
            Assert.True(Logged(menu, "7 - " + Url("page4")));
            Assert.False(Logged(menu, "7 - " + Url("page2")));
            Close(menu);
        }

        [Fact]
        public void ListPhase_WithoutANextLink_ScrollsOnUntilTheNextButtonAppears()
        {
            Page("steps2.html", Ads("steps2"));
            // The button is inserted only after scrolling past 5050 px, which the 20000 px spacer
            // below makes possible.
            string appear = "<script>onscroll = () => { if (scrollY > 5050 && !document.querySelector('button')) document.querySelector('b').parentNode.insertAdjacentHTML('beforeend', \"<button onclick=\\\"location='steps2.html'\\\">go</button>\"); };</script>";
            var list = Page("steps1.html", Ads("steps1") + "<p></p><p></p><p></p><p></p>" + Pager + string.Concat(Enumerable.Repeat("</div>", 10)) + "<div style='height:20000px'></div>" + appear);
            // Long intervals and a 90 s timeout leave room for several scroll steps before the
            // button appears.
            var menu = Open("steps", s => { s.Cfg.FilterUrls = list; s.TargetLimit = 2; s.Cfg.IntervalNextPageMin = s.Cfg.IntervalNextPageMax = 30; });
            var form = Form(menu);

            Ui.Run(() => menu.Plugin.Start());
            Until(() => Logged(menu, LangText.Current.Completed.Replace("{Total}", "T")), 90);

            Assert.Equal(new[] { Url("steps1"), Url("steps2") }, form.Session.ListIds);
            Close(menu);
        }

        [Fact]
        public void DetailLoop_AFailureIsLoggedWithItsStepAndEndsTheRun()
        {
            var list = Page("fail.html", "");
            // This target is not a URI, so the detail step fails: it is logged as step 3, no
            // completion is logged, and the target stays in the session.
            var menu = Open("fail", s => { s.Cfg.FilterUrls = list; s.Targets.Add(new LeadTarget { Url = "not an address" }); });
            var form = Form(menu);

            Ui.Run(() => menu.Plugin.Start());
            Until(() => Logged(menu, string.Format(LangText.Current.ErrorDetail, 3, "")) && !Ui.Run(() => form.Session.IsProcessing), 10);

            Assert.False(Logged(menu, LangText.Current.Completed.Replace("{Total}", "T")));
            Assert.Single(form.Session.Targets);
            Close(menu);
        }
    }
}
