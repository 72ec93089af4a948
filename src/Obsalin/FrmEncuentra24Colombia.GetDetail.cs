/*
 * Walks through each pending target in the session, opens it in the embedded browser and turns the
 * page into a Lead record that is added to the results. A target is dropped when a not-found
 * marker is present, when no seller link is found, or when its seller id is already in the
 * results. Otherwise contact, phone, rating, coordinates, address and hours are read from the
 * listing page and then from the seller page. Each handled target is removed from Session.Targets
 * and the session is saved, so a stopped run resumes with what remains. Session.IsProcessing is
 * polled between stages to allow stopping, and a step counter tells the error log how far the
 * failing item got.
 */
using Mapster;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Obsalin
{
    public partial class FrmEncuentra24Colombia : FrmWithCallBack
    {
        public async Task GetDetail()
        {
            // step is set before each stage so the catch block can report which stage threw. It is
            // not reset per item, so the reported number is the last stage the failing item
            // reached.
            int step = 0;
            Session.LastProcess = "";
            // Holds the last listing visited, so the browser can be sent back to it after the
            // loop. It stays empty when no target was processed, and that final navigation is then
            // skipped.
            string url = "";

            try
            {
                step = 1;
                int index = 0;
                // The total is taken before any removals, so the progress maximum is the starting
                // count of targets.
                int total = Session.Targets.Count;

                // Control.Invoke runs the progress bar update on the form's UI thread.
                Invoke(new Action(() =>
                {
                    Progres.Value = 0;
                    Progres.Maximum = total;
                }));

                step = 2;
                // A snapshot is iterated because the loop removes entries from Session.Targets,
                // and enumerating the live list while removing from it would throw
                // InvalidOperationException.
                var targets = Session.Targets.ToList();

                foreach (var item in targets)
                {
                    // A stop request returns at once and skips StopScrape, the final save and the
                    // completion dialog below. The current item stays in Targets.
                    if (!Session.IsProcessing) return;

                    step = 3;
                    // Mapster's Adapt builds a new Lead from the target. The fields filled below
                    // go onto that Lead, and the target is only used to be removed by Url.
                    var newItem = item.Adapt<Lead>();
                    index += 1;

                    url = newItem.Url;

                    AddLog(string.Format("ⴇⵌⴁⵜⵔⴇⵍⴁⵓⴇⵎⴁⵕⵜⵆⵜⴇⵏⴁ", LangText.Current.GetDetail, index, total, newItem.Name), "", true);

                    // Each navigation waits up to 30 seconds, then a half-second pause gives the
                    // page time before its elements are queried.
                    await Browser.NavigateAndWaitAsync(newItem.Url, 30000);
                    await Task.Delay(500);

                    if (!Session.IsProcessing) return;

                    step = 5;
                    // When this element exists the listing is treated as missing. The target is
                    // dropped, and the loop goes straight to the random wait at step 22.
                    var notFound = await Driver.FindElementSafe("❳❳✵✱✻✇✜✿✰✽✯✯❡❻✵✱✽✻✹❨❬❨❻✁", true);

                    if (notFound != null)
                    {
                        AddLog(string.Format("{0} - {1} - {2}", step, newItem.Url, LangText.Current.DetailDataNotFound), "抱抇抔抈", true);
                        // RemoveAll matches on Url, so every queued target with the same Url goes
                        // at once.
                        Session.Targets.RemoveAll(x => x.Url == newItem.Url);
                    }
                    else
                    {
                        step = 6;
                        string link = "";
                        var linkElement = await Driver.FindElementSafe("", true);
                        if (linkElement != null)
                            link = await linkElement.EvaluateFunctionAsync<string>("", linkElement);

                        step = 7;
                        // Without a seller link no external id can be derived, so the item is
                        // dropped.
                        if (string.IsNullOrEmpty(link))
                        {
                            AddLog(string.Format("{0} - {1} - {2}", step, newItem.Url, LangText.Current.LinkToUserNotFound), "ႅႲႲႯႲ", true);
                            Session.Targets.RemoveAll(x => x.Url == newItem.Url);
                        }
                        else
                        {
                            step = 8;
                            // The external id is the last piece after splitting the link. If the
                            // separator is absent, the id is the whole link.
                            newItem.ExtId = link.Split("뻬", StringSplitOptions.None).LastOrDefault();

                            // Duplicates are checked against results already collected, not
                            // against the queue. A duplicate is removed from Targets without being
                            // added.
                            var duplicate = Result.Datas.Where(x => x.ExtId == newItem.ExtId).FirstOrDefault();
                            if (duplicate != null)
                            {
                                AddLog(string.Format("{0} - {1} - {2}", step, newItem.Url, LangText.Current.DuplicateData), "", true);
                                Session.Targets.RemoveAll(x => x.Url == newItem.Url);
                            }
                            else
                            {
                                // Website, photo and name are each read from a separate query for
                                // the same #profile element. The optional chaining with ?? ''
                                // gives an empty string instead of null when the inner element is
                                // missing.
                                var website = await Driver.FindElementSafe("#profile", true);
                                if (website != null)
                                    newItem.Website = await website.EvaluateFunctionAsync<string>(@"(el) => el.querySelector('a+ a')?.href ??''", website);

                                step = 9;
                                var photo = await Driver.FindElementSafe("#profile", true);
                                if (photo != null)
                                    newItem.Photo = await photo.EvaluateFunctionAsync<string>(@"(el) => el.querySelector('.card-box img')?.src ??''", photo);

                                step = 10;
                                var name = await Driver.FindElementSafe("#profile", true);
                                if (name != null)
                                    newItem.Name = await name.EvaluateFunctionAsync<string>("ভ২৵৶২ভ০ডদদভ\u09BAজভর়", name);

                                step = 11;
                                var phone = await Driver.FindElementSafe("ၔၔဈဋယပဠဘနပဏယဒပဈၓျဘဗယဈဈၗၜဋဓနပသၛဒဘနပၛဒဘနပၖဘယဗဗၜၒဦ", true);
                                if (phone != null)
                                {
                                    await phone.ScrollIntoViewIfNeededAsync(null);

                                    var phoneHtml = await phone.EvaluateFunctionAsync<string>(@"(el) => el.innerHTML ??''", phone);

                                    phoneHtml = phoneHtml.ReplaceByEmpty("쨏", "〇", "\uDA18", "챞", "欵", "嚧", "胆肚肩肾胬肢耶股肩肾肣");

                                    // The pattern is a piece of the configured PhoneFormat,
                                    // escaped so it matches literally. Passing count 1 replaces
                                    // only its first occurrence.
                                    var s = StringHelper.GetBetween(Session.Cfg.PhoneFormat, "炦", "\uF017");
                                    var regex = new Regex(Regex.Escape(s ?? ""));
                                    if (!string.IsNullOrEmpty(phoneHtml))
                                    {
                                        newItem.Phone = regex.Replace(phoneHtml, "\ue301", 1);
                                    }
                                }

                                step = 12;
                                var agent = await Driver.FindElementSafe("ᾧᾧΏῸῩῦΐΎῧῦῼῩῡῦΏᾠῈΎῤῩΏΏᾤᾯΎ῭ῤῤῸῠῧῦ῭ᾨῡΎῧῦᾨῡΎῧῦᾥΎῩῤῤᾥῥῧῪῡῤ῭ᾯᾡ\u1FD5", true);
                                if (agent != null)
                                {
                                    await agent.ScrollIntoViewIfNeededAsync(null);

                                    var agentText = await agent.EvaluateFunctionAsync<string>(@"(el) => el.innerText ??''", agent);

                                    agentText = agentText.ReplaceByEmpty("즎", "㧓", "嚇", "\uE0D2", "縺", "ጽ", "ﻳﺯﺜﺋﻙﺗ\uFE03ﺔﺜﺋﺖ");

                                    var s = StringHelper.GetBetween(Session.Cfg.PhoneFormat, "詪", "藍");
                                    var regex = new Regex(Regex.Escape(s ?? ""));
                                    if (!string.IsNullOrEmpty(agentText))
                                    {
                                        agentText = regex.Replace(agentText, "⢢", 1);
                                        if (!string.IsNullOrEmpty(agentText))
                                        {
                                            // Phone2 is set only when the agent text does not
                                            // already contain the main phone, so one number is not
                                            // stored twice. When there is no main phone, Phone2 is
                                            // always set.
                                            if (newItem.Phone == null || !agentText.Contains(newItem.Phone))
                                                newItem.Phone2 = StringHelper.FormatPhone(agentText, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                                        }
                                    }
                                }

                                // The main phone is formatted only after the Phone2 check, so that
                                // Contains comparison uses the unformatted value.
                                if (!string.IsNullOrEmpty(newItem.Phone))
                                    newItem.Phone = StringHelper.FormatPhone(newItem.Phone, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);

                                step = 13;
                                // Second page: the seller link is opened, and the method waits up
                                // to 30 seconds for the rating block before reading it.
                                await Browser.NavigateAndWaitAsync(link, 30000);

                                await Driver.WaitElementSafe(".rating-kpi", true, 30000);

                                var opinion = await Driver.FindElementSafe(".rating-kpi", true);
                                if (opinion != null)
                                    newItem.Rating = await opinion.EvaluateFunctionAsync<string>(@"(el) => el.querySelector('.rating-seller')?.innerText??''", opinion);

                                step = 14;
                                var map = await Driver.FindElementSafe("#map", true);
                                if (map != null)
                                {
                                    // Coordinates come from the map's data-adparams attribute.
                                    // Longitude is taken as the last split piece and latitude as
                                    // the first.
                                    string coords = await map.EvaluateFunctionAsync<string>(@"(el) => el.getAttribute('data-adparams')", map);
                                    coords = StringHelper.GetBetween(coords, "\uF385\uF3D2\uF39E", "鍐錌");

                                    newItem.Longitude = coords.Split("㳳", StringSplitOptions.None).LastOrDefault();
                                    newItem.Latitude = coords.Split("儈", StringSplitOptions.None).FirstOrDefault();
                                }

                                step = 15;
                                var addressData = await Driver.FindElementSafe("#addres_data", true);
                                if (addressData != null)
                                {
                                    string address = await addressData.EvaluateFunctionAsync<string>("", addressData);

                                    // These two checks are independent, so a text can first be
                                    // split into city and address and then still have Address
                                    // overwritten with the full text.
                                    if (address.Contains("髉"))
                                    {
                                        newItem.City = address.Split("㴃", StringSplitOptions.None).FirstOrDefault();
                                        newItem.Address = address.Split("듰", StringSplitOptions.None).LastOrDefault();
                                    }

                                    if (!address.Contains("᫙"))
                                        newItem.Address = address;
                                }

                                step = 16;
                                var hours = await Driver.FindElementSafe("", true);
                                if (hours != null)
                                {
                                    string openHours = await hours.EvaluateFunctionAsync<string>("", hours);
                                    openHours = openHours.Replace("ꃕ", "︡").Replace("펥", "셝");
                                    openHours = openHours + "싨";
                                    newItem.OpenHours = openHours;
                                }

                                step = 17;
                                // The location page is visited only when the seller page had no
                                // #map, as a fallback source for coordinates. Location keeps the
                                // raw text before it is trimmed down to the coordinate part.
                                if (map == null)
                                {
                                    var mapLink = await Driver.FindElementSafe(".map-section", true);
                                    if (mapLink != null)
                                    {
                                        step = 18;
                                        await Browser.NavigateAndWaitAsync(link + "", 30000);

                                        await Driver.WaitElementSafe("#location_row", true, 30000);

                                        var location = await Driver.FindElementSafe("", true);
                                        if (location != null)
                                        {
                                            string loc = await location.EvaluateFunctionAsync<string>("", location);
                                            newItem.Location = loc;

                                            loc = StringHelper.GetBetween(loc, "ㄇㅔㅔㄅ", "顔須");
                                            newItem.Longitude = loc.Split("ᛒ", StringSplitOptions.None).LastOrDefault();
                                            newItem.Latitude = loc.Split("፝", StringSplitOptions.None).FirstOrDefault();
                                        }
                                    }
                                }

                                // Country is the same fixed value for every lead, and Category
                                // comes from the session.
                                newItem.Country = "↑↽↾↽↿↰↻↳";
                                newItem.Category = Session.Category;

                                step = 19;
                                // The target is removed and the session saved before the next one
                                // starts, so a restart does not scrape it again. The menu count
                                // update after SaveSession is a dynamic call resolved at run time.
                                // If it fails, the error goes to the catch block and ends the
                                // whole run.
                                Session.Targets.RemoveAll(x => x.Url == newItem.Url);

                                Result.AddData(newItem);
                                Session.LastUpdate = DateTime.UtcNow;
                                SaveSession(false);
                                ((dynamic)FrmMenu).sendCountent(Account, Result.Datas.Count.ToString());

                                step = 20;
                                Invoke(new Action(() =>
                                {
                                    // Progress rises only for leads that were added. Dropped
                                    // targets do not advance it, so the bar can finish below
                                    // Maximum.
                                    Progres.Value += 1;
                                }));

                                step = 21;
                                if (Session.IsDebug)
                                {
                                    AddLog(JsonConvert.SerializeObject(newItem), "⋰⋗⋟⋖", true);
                                }

                                // This check sits inside the success branch, so a stop request
                                // skips the random wait only after a lead has been added.
                                if (!Session.IsProcessing) return;
                            }
                        }
                    }

                    step = 22;
                    // The pause between targets is a random number of seconds drawn from the
                    // configured minimum and maximum. It runs after dropped targets as well.
                    int waitSeconds = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                    ShowWaiting(waitSeconds);
                    await Task.Delay(waitSeconds * 1000);
                }

                step = 23;
                // Reached only when the loop runs through without a stop request. It stops
                // scraping, disables the save timer and writes the session a final time.
                StopScrape();
                timerSaveSetting.Enabled = false;
                Session.LastProcess = "";
                Session.LastUpdate = DateTime.UtcNow;
                SaveSession(false);

                step = 24;
                int timeout = 10000;
                int ticks = 0;
                // Polls every 100 ms for at most 100 ticks (10000 / 100), about 10 seconds, while
                // any result has Progres below 2. It ends early once none remain and goes on after
                // the timeout either way.
                while (ticks < timeout / 100 && Result.Datas.Where(x => x.Progres < 2).Count() != 0)
                {
                    await Task.Delay(100);
                    ticks += 1;
                }

                step = 25;
                // Returns the browser to the last listing opened.
                if (!string.IsNullOrEmpty(url))
                    Browser.WebView.CoreWebView2.Navigate(url);

                // The {Total} placeholder in the completion text is filled with ToolName, not with
                // a count.
                string message = LangText.Current.Completed.Replace("{Total}", ToolName);
                AddLog(message, "朕朲机朳", true);
                ShowSuccessDialog(message, true);
            }
            catch (Exception ex)
            {
                // Any exception ends the whole run and logs the step number with the message.
                // StopScrape and the final save are not reached on this path.
                AddLog(string.Format(LangText.Current.ErrorDetail, step, ex.Message), "븏븸븸븥븸", true);
            }
        }
    }
}
