/*
 * Serves the dashboard editor. Get looks up an app by the id query value and fills a form model
 * from its properties and the file text at its local path; with no match, it builds a blank model
 * with a new Guid and a default path under the dashboards folder. Post reads the bracketed form
 * keys, rejects a local path outside the dashboards folder, writes the submitted source there and
 * sends one app record to Core.Update, which updates or creates the app. The private helpers turn
 * the bracketed keys into event and subscription lists.
 */
using MultiPlug.Ext.Projector.Models;
using MultiPlug.Ext.Projector.Properties;
using MultiPlug.Ext.Projector.Views.Dynamic;
using MultiPlug.Base.Http;
using System.Collections.Generic;
using MultiPlug.Base.Exchange;
using System.IO;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        [MultiPlug.Base.Attribute.Route("dashboard")]
        class DynamicController : Controller
        {
                public Response Get()
                {
                        DynamicApp webapp = null;

                        var dic = Context.QueryString.FirstOrDefault(q => q.Key == "id");

                        // FirstOrDefault yields a default pair with a null key when id is absent,
                        // so the comparison with default tells a missing id from a present one.
                        if (!dic.Equals(default(KeyValuePair<string, string>)))
                        {
                                webapp = Core.Instance.Apps.Find(t => { return t.Id.ToString() == dic.Value; });
                        }

                        MultiPlug.Ext.Projector.Models.DynamicAppData webappData = null;

                        if (webapp != null)
                        {
                                string source;
                                // A failed read does not stop the page; the exception message is
                                // placed in an HTML comment and used as the source text.
                                try
                                {
                                        using (var sr = new StreamReader(new FileStream(webapp.Properties.LocalPath, FileMode.Open, FileAccess.Read), System.Text.Encoding.UTF8))
                                        {
                                                source = sr.ReadToEnd();
                                        }
                                }
                                catch(Exception exception)
                                {
                                        source = $"<!-- { exception.Message } -->";
                                }

                                webappData = new MultiPlug.Ext.Projector.Models.DynamicAppData
                                {
                                        Events = webapp.Properties.Events,
                                        Subscriptions = webapp.Properties.Subscriptions,
                                        Name = webapp.Properties.Name,
                                        Guid = webapp.Properties.Guid,
                                        Source = source,
                                        SourceTemplateId = webapp.Properties.SourceTemplateId,
                                        LocalPath = webapp.Properties.LocalPath,
                                        RemotePath = webapp.Properties.RemotePath
                                };
                        }
                        else
                        {
                                // One fresh Guid serves as the app Guid, the template id and the
                                // folder name, so the new file path is dashboards\<that
                                // guid>\index.cshtml under the base directory.
                                string NewId = Guid.NewGuid().ToString();

                                webappData = new MultiPlug.Ext.Projector.Models.DynamicAppData
                                {
                                        Guid = NewId,
                                        Name = "",
                                        Events = new List<EventExternal>(),
                                        Subscriptions = new List<Subscription>(),
                                        LocalPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dashboards\\" + NewId + "\\index.cshtml"),
                                        RemotePath = "http://",
                                        Source = "",
                                        SourceTemplateId = NewId
                                };
                        }

                        return new Response
                        {
                                Model = webappData,
                                ModelType = typeof(Models.DynamicAppData),
                                Template = new KeyValuePair<string, string>(webappData.Guid + "SettingsViewContents", Resources.DynamicApp)
                        };
                }

                public Response Post()
                {
                        // Captures the text inside each pair of square brackets in a form key,
                        // matching lazily so adjacent brackets are separate matches. The code
                        // reads index 1 as the field name and index 2 as a Guid; for a key such as
                        // a[b][eventid][g1], those are eventid and g1.
                        string GUIDPattern = @"\[(.*?)\]";

                        List<KeyValuePair<MatchCollection, string>> Matches = new List<KeyValuePair<MatchCollection, string>>();
                        foreach (var form in Context.FormData)
                        {
                                MatchCollection m = Regex.Matches(form.Key, GUIDPattern);
                                // Form keys without brackets are dropped.
                                if (m.Count > 0)
                                {
                                        Matches.Add(new KeyValuePair<MatchCollection, string>(m, form.Value));
                                }
                        }

                        // Each lookup takes the first entry whose field name matches; a field
                        // absent from the form gives a default pair whose Value is null.
                        KeyValuePair<MatchCollection, string> idm = Matches.Find(m => {  return m.Key[1].Groups[1].Value == "guid"; });

                        KeyValuePair<MatchCollection, string> dnam = Matches.Find(m => { return m.Key[1].Groups[1].Value == "name"; });

                        KeyValuePair<MatchCollection, string> localpath = Matches.Find(m => { return m.Key[1].Groups[1].Value == "localpath"; });

                        KeyValuePair<MatchCollection, string> remotepath = Matches.Find(m => { return m.Key[1].Groups[1].Value == "remotepath"; });

                        KeyValuePair<MatchCollection, string> source = Matches.Find(m => { return m.Key[1].Groups[1].Value == "source"; });

                        // Stays empty unless the stored file exists and its text differs from the
                        // submitted source; in that case it becomes a new Guid, passed on as
                        // SourceTemplateId.
                        var hasDashboardSourceUpdated = "";

                        // The file is kept inside the dashboards folder, where Get places a new one.
                        var dashboardsDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dashboards")) + Path.DirectorySeparatorChar;
                        // GetFullPath resolves segments such as .. before the ordinal prefix test,
                        // and the trailing separator on dashboardsDir keeps a sibling folder such
                        // as dashboardsX from passing.
                        if (!Path.GetFullPath(localpath.Value).StartsWith(dashboardsDir, StringComparison.Ordinal))
                        {
                                return new Response { StatusCode = System.Net.HttpStatusCode.BadRequest };
                        }

                        // Creates the per-dashboard folder when it is missing, so that
                        // WriteAllText below can create the file.
                        var dashboardDir = Path.GetDirectoryName(localpath.Value);

                        if (!Directory.Exists(dashboardDir))
                        {
                                Directory.CreateDirectory(dashboardDir);
                        }

                        if (File.Exists(localpath.Value))
                        {
                                // Errors while reading the old file are ignored and leave the
                                // change flag empty.
                                try
                                {
                                        using (var sr = new StreamReader(new FileStream(localpath.Value, FileMode.Open, FileAccess.Read), System.Text.Encoding.UTF8))
                                        {
                                                if(!sr.ReadToEnd().Equals(source.Value))
                                                {
                                                        hasDashboardSourceUpdated = Guid.NewGuid().ToString();
                                                }                                                
                                        }
                                }
                                catch {    }
                        }

                        // The file is rewritten on every post, whether or not its text changed.
                        File.WriteAllText(localpath.Value, source.Value);
                        
                        Core.Instance.Update(new MultiPlug.Ext.Projector.Models.DynamicAppData[] {
                                new Models.DynamicAppData {
                                        // Name falls back to the submitted Guid when the name
                                        // field is empty.
                                        Guid = idm.Value,
                                        Name = dnam.Value != "" ? dnam.Value : idm.Value,
                                        Events = PopulateEvents(Matches),
                                        Subscriptions = PopulateSubscriptions(Matches),
                                        LocalPath = localpath.Value,
                                        RemotePath = remotepath.Value,
                                        SourceTemplateId = hasDashboardSourceUpdated
                                }
                        });

                        // Resolving ?id= against the referrer replaces its query, so the editor
                        // reopens on the dashboard just saved.
                        return new Response
                        {
                                Location = new System.Uri(Context.Referrer, "?id=" + idm.Value),
                                StatusCode = System.Net.HttpStatusCode.MovedPermanently
                        };
                }

                /// <summary>
                /// Each entry whose field name is subid becomes a subscription, with the third
                /// bracket as its Guid and the field value as its Id. With no such entries, the
                /// result is an empty list.
                /// </summary>
                private List<Subscription> PopulateSubscriptions(List<KeyValuePair<MatchCollection, string>> theForm)
                {
                        var SubIdMatches = theForm.FindAll(m => { return m.Key[1].Groups[1].Value == "subid"; });
                        if (SubIdMatches == null)
                        {
                                return new List<Subscription>();
                        }

                        return SubIdMatches.Select(s => { return new Subscription { Guid = s.Key[2].Groups[1].Value, Id = s.Value }; }).ToList();
                }

                /// <summary>
                /// Returns the value of the entry whose field name and Guid both match, or an empty
                /// string when none does. The comparison with default works because a found entry
                /// always holds a non-null MatchCollection.
                /// </summary>
                private string FindInForm(List<KeyValuePair<MatchCollection, string>> theForm, string theGuid, string theId)
                {

                        var Record = theForm.Find(m => { return m.Key[1].Groups[1].Value == theId && m.Key[2].Groups[1].Value == theGuid; });

                        if (!Record.Equals(default(KeyValuePair<MatchCollection, string>)))
                        {
                                return Record.Value;
                        }
                        return "";

                }

                /// <summary>
                /// Builds one event per eventid entry and pairs it with the eventdes entry that
                /// carries the same Guid. For a[x][eventid][g1]=Start and
                /// a[x][eventdes][g1]=Begins, the result is one event with Id Start and Description
                /// Begins; a missing description becomes an empty string.
                /// </summary>
                private List<EventExternal> PopulateEvents(List<KeyValuePair<MatchCollection, string>> theForm)
                {
                        var Events = new List<EventExternal>();

                        var eventIdMatches = theForm.FindAll(m => { return m.Key[1].Groups[1].Value == "eventid"; });

                        if(eventIdMatches != null)
                        {
                                
                                foreach (var eventIdMatch in eventIdMatches)
                                {                                        
                                        var guid =  eventIdMatch.Key[2].Groups[1].Value;
                                        var id = eventIdMatch.Value;

                                        Events.Add(new EventExternal { Guid = guid, Id = id, Description = FindInForm(theForm, guid, "eventdes") });
                                }
                        }

                        return Events;
                }
        }
}
