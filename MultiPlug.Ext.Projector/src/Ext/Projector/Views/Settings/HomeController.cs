/*
 * Serves the settings home page and takes the device settings posted from it. Get builds a
 * snapshot of Core.Instance's devices, dashboards and log under the template id
 * "ProjectorHomeView". Post hands one device's form to Core.Instance.Update and sends the browser
 * back to the page it came from.
 */
using MultiPlug.Base.Http;
using MultiPlug.Ext.Projector.Models;
using MultiPlug.Ext.Projector.Properties;
using System.Collections.Generic;
using System.Linq;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        [MultiPlug.Base.Attribute.Route("")]
        class HomeController : Controller
        {
                public Response Get()
                {
                        return new Response
                        {
                                Model = new HomeModel
                                {
                                        Devices = Core.Instance.ChromecastDevices.Select(d => d.Properties).ToArray(),
                                        Dashboards = Core.Instance.Apps.Select(a => a.Properties).ToArray(),
                                        Log = Core.Instance.Log
                                },
                                ModelType = typeof(HomeModel),
                                Template = new KeyValuePair<string, string>("ProjectorHomeView", Resources.Home)
                        };
                }

                /// <summary>
                /// Takes one device's settings from its form.
                /// </summary>
                public Response Post(ChromecastView theModel)
                {
                        // The single model is wrapped in a list because Update takes a list.
                        Core.Instance.Update(new List<ChromecastView> { theModel });

                        // A 302 to the referrer makes the browser reload the page with a GET after
                        // the form post.
                        return new Response
                        {
                                StatusCode = System.Net.HttpStatusCode.Found,
                                Location = Context.Referrer
                        };
                }
        }
}
