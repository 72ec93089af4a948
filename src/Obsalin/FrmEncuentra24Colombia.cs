/*
 * Drives an embedded WebView2 browser to collect classified-listing links for a chosen category,
 * then moves on to a detail phase. The constructor restores saved results, logs and settings from
 * Session into the grids and controls. Start copies the controls back into Session and opens the
 * category's filter URL. It then reads listing items page by page, recording each new URL in
 * Session.ListIds and Session.Targets until the limit is reached. GetCategoryId supplies the URL
 * suffix, ScrollAndNextPage advances the page, and GetList reads the items.
 */
#region Imports

using AngleSharp;
using AngleSharp.Html.Dom;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WebView2.DevTools.Dom;

#endregion Imports

namespace Obsalin;

public partial class FrmEncuentra24Colombia : FrmWithCallBack
{
    /// <summary>
    /// Builds the browser and driver wrappers over MainWeb, fills the result and log grids from the
    /// session, then links the session to those grids' data lists before showing the saved settings
    /// in the controls.
    /// </summary>
    public FrmEncuentra24Colombia(Account account, object frmMenu) : base(account, frmMenu)
    {
        InitializeComponent();
        Browser = new Browser(MainWeb);
        Driver = new Driver(MainWeb);
        Session.Results.ForEach(Result.AddData);
        Session.Logs.ForEach(Log.AddData);
        Session.SetData(Result.Datas, Log.Datas);
        CmbCategory.Text = Session.Category;
        NumLimit.Value = Session.TargetLimit;
        IsDebug.Checked = Session.IsDebug;
        IsLoadImages.Checked = Session.IsLoadImage;
        TranslateForm();
    }

    /// <summary>
    /// Starts a run on the UI thread: the list phase collects targets, then GetDetail visits them.
    /// </summary>
    public void Start()
    {
        // The settings are copied into Session before the queued work runs, so the run uses the
        // values shown when Start was called.
        Session.Category = CmbCategory.Text;
        Session.TargetLimit = (int)NumLimit.Value;
        Session.IsDebug = IsDebug.Checked;
        Session.IsLoadImage = IsLoadImages.Checked;
        // BeginInvoke queues the async body on the UI thread and returns at once, so Start does
        // not wait for the run to finish.
        BeginInvoke(new Action(async () =>
        {
            Session.IsProcessing = true;
            timerSaveSetting.Enabled = true;
            try
            {
                // Appends the category's id to the configured filter URL; a category that
                // GetCategoryId does not match adds an empty suffix, and the wait is limited to
                // 30000 ms.
                await Browser.NavigateAndWaitAsync(Session.Cfg.FilterUrls + GetCategoryId(Session.Category), 30000);
                bool isNew = true;
                // Paging stops when processing is switched off, a page yields no unseen URL, or
                // the target limit is reached. For example, with a limit of 50 and 20 items per
                // page, pages add 20, 20 and then 10, and the loop exits.
                while (Session.IsProcessing && isNew && Session.Targets.Count < Session.TargetLimit)
                {
                    isNew = false;
                    foreach (var element in await GetList())
                    {
                        // Uses the first anchor's href, or the item's own href, and returns an
                        // empty string when neither exists.
                        string url = await element.EvaluateFunctionAsync<string>("(el) => (el.querySelector('a') || el).href ?? ''", element);
                        // URLs already in ListIds are skipped, which keeps duplicates out of
                        // Targets across pages and across runs that share the session.
                        if (Session.Targets.Count >= Session.TargetLimit || Session.ListIds.Contains(url)) continue;
                        string name = await element.EvaluateFunctionAsync<string>("(el) => el.innerText", element);
                        Session.ListIds.Add(url);
                        Session.Targets.Add(new LeadTarget { Url = url, Name = name });
                        isNew = true;
                    }
                    if (isNew && Session.Targets.Count < Session.TargetLimit)
                    {
                        // ScrollAndNextPage is async void and is not awaited, so the following
                        // random delay is the only pause before the list is read again.
                        ScrollAndNextPage();
                        // Waits a random number of seconds between the configured minimum and
                        // maximum, converted to milliseconds.
                        await Task.Delay(new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax) * 1000);
                    }
                }
                await GetDetail();
            }
            catch (Exception ex)
            {
                // Any failure while listing or in GetDetail is logged with 0 as the first format
                // argument and sent to the debug log.
                AddLog(string.Format(LangText.Current.ErrorDetail, 0, ex.Message), "Error", true);
            }
            // Runs whether the run succeeded or an exception was caught, and the settings-save
            // timer is switched off with it.
            StopScrape();
            timerSaveSetting.Enabled = false;
        }));
    }

    public void ResetCount()
    {
        // Empties the result grid, refreshes it, saves the session, and then reports a count of
        // "0" to the menu form through a dynamic call that is resolved only at runtime.
        Result.Datas.Clear();
        Result.Refresh();
        SaveSession(false);
        ((dynamic)FrmMenu).sendCountent(Account, "0");
    }

    public void LogImage(string src, bool addToDebug)
    {
        // Image URLs are logged only while the load-images option is checked.
        if (IsLoadImages.Checked) AddLog(src, "Image", addToDebug);
    }

    public void ShowWaiting(int inSecond)
    {
        // Invoke blocks the calling thread until the modal message box is closed on the UI thread.
        this.Invoke(new Action(() =>
        {
            MessageBox.Show($"Waiting for {inSecond} Second");
        }));
    }

    public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
    {
        // Does nothing when the log control is null.
        this.Log?.AddData(ToolName, Message, Category, AddToDebug);
    }

    /// <summary>
    /// Maps a category label to the id appended to the filter URL. Some labels map to themselves,
    /// and an unmatched label returns an empty string.
    /// </summary>
    private string GetCategoryId(string Category)
    {
        string result = "";
        switch (Category)
        {
            case "木":
                result = "木";
                break;

            case "蝻蝐蝜蝗蝜蝊蜙蝫蝘蟔蝚蝜蝊":
                result = "";
                break;

            case "ᶁᶣᶾᶨᶴᶲᶥᶾᶢᷱᶿᶤᶴᶧᶾᶢ":
                result = "ᶂᶎᶣᶟᶣᶙᶎᶣᶢ";
                break;

            case "壆塃":
                result = "壆塃";
                break;

            case "ℓ™ℤ℩ℨÅℨ℠↪Ω":
                result = "ശിശരധഡ഼ഽഺരല";
                break;

            case "ⅻ⅗ⅅ⅕⅙⅂⅗ⅅ№ℐ№ⅷ⅘⅟⅛⅗⅚⅓ⅅ":
                result = "ⅻⅅ⅕⅙";
                break;

            case "⮼⮄⮔⮓⮝⮔⮂⯑⮹⮞⮖⮐⮃⯑⮻⮐⮃⮕⬜⮟":
                result = "⮞⮜⯑⮼⮔⮓⮝⮔";
                break;

            case "個傼倵倯倥倧偪偦個倩倢倧偦偠偦倇倴倲倣":
                result = "個傼倵倯";
                break;

            case "휯휃휂휟휘휞휙휏휏휅힟휂":
                result = "휯휃휂휟";
                break;

            case "\u0098\u00A0µ¤²áçá\u0083\u00A0³¢®²":
                result = "µ¤²á";
                break;

            case "呕栞栜栘栐栞樰栘栖栔枠栞":
                result = "呕栞栜栘栐栞樰栘栖栔枠栞";
                break;

            case "个㵚层":
                result = "个㵚层";
                break;

            case "事":
                result = "⍧⍨⍳⍨⍥⍯⍩⍵⌫⍥⍧⍵⍯⍠⍯⍥⍧⍢⍩⍵⌫⍨⍣⍡⍩⍥⍯⍩⍵⌫⍵⍣⍴⍰⍯⍥⍯⍩⍵";
                break;

            case "즀즶즱즰즬즰짣짥짣즆즧즶즠즢즠즪줰즭":
                result = "짥즧즶즬즲즰";
                break;

            case "壣壋壜壍壏壀壍塃壏墎壣壏壗壁壜壇壝壚壏":
                result = "壣壋壜壍";
                break;

            case "젒젰젼젡젰좠젰젢족젂젾젽져젵젰젣져젵젰젵":
                result = "～ｑｊｑ｜ｖｐｌ２｜ｓ～ｌｖｙｖ｜～｛ｐｌ２ｌｖｑ２ｙｖｑｚｌ２｛ｚ２ｓｊ｜ｍｐ";
                break;

            case "農":
                result = "農";
                break;

            case "밾밢밡밨밶밡밤밺벣벎밢벍밦밤밷벎":
                result = "밾밢밡밨밶밡밤밺벣벎밢벍밦밤밷벎";
                break;
        }
        return result;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public void TranslateForm()
    {
        // Applies the current language's texts to all labels, buttons, menu items and tabs, so
        // calling it again relabels the form.
        var T = LangText.Current;
        //Labels
        LblCategory.Text = T.Category;
        LblLimitResults.Text = T.LimitResults;
        LblData.Text = T.Data;
        LblSaveToList.Text = T.SaveToList;
        //Checkbox
        LblOptions.Text = T.Options;
        IsDebug.Text = T.IsDebug;
        IsLoadImages.Text = T.IsLoadImages;
        //Buttons
        BtnProses.Text = T.Start;
        BtnContinue.Text = T.Continue;
        BtnExportToExcel.Text = T.ExportToExcel;
        BtnOtherOptions.Text = T.OtherOptions;
        BtnActions.Text = T.Actions;
        MnClearCache.Text = T.ClearCache;
        MnTest.Text = T.Test;
        //Tabs
        TabProcess.Text = T.Process;
        TabResult.Text = T.Results;
        TabLogs.Text = T.Logs;
        // The log and result controls translate their own headers and skip this step when null.
        this.Log?.Translate();
        Result?.Translate();
    }

    #region Web Automation

    public async void ScrollAndNextPage()
    {
        // The script first searches for the last link containing "Next", scrolling in 100 px steps
        // at 500 ms intervals, and gives up after 50 tries. It then clicks a button found by a
        // fixed CSS path, scrolling further and retrying only after that give-up. Any script error
        // ends the loop.
        await MainWeb.CoreWebView2.ExecuteScriptAsync("(async () => {\r\n  const delay = ms => new Promise(resolve => setTimeout(resolve, ms));\r\n\r\n  const isVisibleInScroller = (el) => {\r\n    const viewport = window.innerHeight || document.documentElement.clientHeight;\r\n    const rect = el.getBoundingClientRect();\r\n    return (\r\n      rect.top >= 0 && rect.top <= viewport ||\r\n      rect.bottom >= 0 && rect.bottom <= viewport ||\r\n      rect.top <= 0 && rect.bottom >= viewport\r\n    );\r\n  };\r\n\r\n  const dispatchLower = (el) => {\r\n    if (!el) return false;\r\n\r\n    try {\r\n      // Scroll elemen menjadi sejajar tengah viewport\r\n      el.scrollIntoView({\r\n        behavior: 'smooth',\r\n        block: 'center',\r\n        inline: 'nearest'\r\n      });\r\n      return !isVisibleInScroller(el);\r\n\r\n    } catch (err) {\r\n      return false;\r\n    }\r\n  }\r\n\r\n  const nyklik = async () => {\r\n    const selector = 'body > div:nth-child(6) > div > div > div > div > div:nth-child(3) > div > div > div > div > button:nth-child(7)';\r\n    const element = document.querySelector(selector);\r\n\r\n    if (!element) {     \r\n      return false;\r\n    }\r\n    // Scroll elemen menjadi sejajar tengah viewport\r\n    element.scrollIntoView({\r\n      behavior: 'smooth',\r\n      block: 'center',\r\n      inline: 'nearest'\r\n    });\r\n    element.click();\r\n    return true;\r\n  }\r\n\r\n  let isStop = false;\r\n  let lower = 0;\r\n  let stepScroll = false;\r\n  let ls = -5;\r\n  while (!isStop) {\r\n    try {\r\n      if (ls < 0) {\r\n        console.log('{{##Step 1##}}');\r\n        const el = document.evaluate(\"(//a[contains(., 'Next')])[last()]\", document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;\r\n        if (!dispatchLower(el)) {\r\n          window.scrollBy(0, 100);\r\n        } else {\r\n          lower = 0;\r\n          ls = ls * -1;\r\n        }\r\n        await delay(500);\r\n        lower = lower + 1;\r\n\r\n        if (lower >= 50) {\r\n          ls = ls * -1;\r\n          stepScroll = true;\r\n        }\r\n      } else {\r\n        console.log('{{##Step 2##}}');\r\n        const clicked = await nyklik();\r\n\r\n        if (clicked) {\r\n          isStop = true;\r\n          break;\r\n        }\r\n\r\n        if (stepScroll) {\r\n          if (!(await nyklik())) {\r\n            window.scrollBy(0, 100);\r\n            await delay(500);\r\n          } else {\r\n            isStop = true;\r\n          }\r\n        } else {\r\n          isStop = true;\r\n        }\r\n      }\r\n    } catch {\r\n      isStop = true;\r\n      break;\r\n    }\r\n  }  \r\n})();");
    }

    public async Task<List<WebView2.DevTools.Dom.HtmlElement>> GetList()
    {
        // Only elements with both the ad-list-item and normal classes count as listing items.
        return await MainWeb.GetListElements("document.querySelectorAll('.ad-list-item.normal')");
    }

    public async void GetDetailFromHtml()
    {
        // Parses a snapshot of the whole page's HTML rather than querying the live DOM.
        var Html = await MainWeb.GetString("document.querySelector('html').outerHTML");
        var dom = new DevToolsDomImpl();
        var Data = new Dictionary<string, object>();

        dom.LoadFromHtml(Html);
        try
        {
            try
            {
                // Logs the src of each image in the photo slider; any exception here is swallowed,
                // so the result is still added.
                var Images = dom.QuerySelectorAll(".post__photoview_slider.owl-carousel .post__photoview-item .post__photoview-item-image img");
                for (var I = 0; I < Images.Length; I++)
                {
                    var Item = Images[I];
                    var ItemSrc = Item.Attributes.Where(x => x.Name == "src").FirstOrDefault().Value;
                    LogImage(ItemSrc, true);
                }
            }
            catch { }

            // Data holds only this type-name entry when it is passed to Result.
            Data["__type"] = "KiosDataScrapingImport.Entities.DataSwipeImport, KiosDataScrapingImport.Entities";

            Result.AddResult(Data);
        }
        catch (Exception E)
        {
            // Errors are logged with the full exception text under the default Info category.
            this.AddLog(E.ToString());
        }
    }

    #endregion Web Automation
}
