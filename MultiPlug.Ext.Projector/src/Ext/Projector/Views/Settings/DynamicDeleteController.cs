/*
 * Handles a POST to dashboard/delete. It looks up the app whose Id text equals the id query value,
 * removes it from Core's app list and redirects to the referring page. A missing or unknown id
 * leaves the list unchanged.
 */
using MultiPlug.Ext.Projector.Views.Dynamic;
using MultiPlug.Base.Http;
using System.Linq;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        [MultiPlug.Base.Attribute.Route("dashboard/delete")]
        class DynamicDeleteController : Controller
        {
                public Response Post()
                {
                        DynamicApp webapp = null;

                        var dic = Context.QueryString.FirstOrDefault(q => q.Key == "id");

                        if (!dic.Equals(default(System.Collections.Generic.KeyValuePair<string, string>)))
                        {
                                webapp = Core.Instance.Apps.Find(t => { return t.Id.ToString() == dic.Value; });
                        }

                        if (webapp != null)
                        {
                                // Only the list entry is removed; the dashboard file and its
                                // folder stay on disk, and no apps-updated event is raised here.
                                Core.Instance.Apps.Remove(webapp);
                        }

                        return new Response
                        {
                                StatusCode = System.Net.HttpStatusCode.Found,
                                Location = Context.Referrer
                        };
                }               
        }
}
