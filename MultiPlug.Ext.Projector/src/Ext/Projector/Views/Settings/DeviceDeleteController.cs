/*
 * Handles a POST to device/delete. It finds the cast device whose Guid equals the id query value,
 * disconnects it, removes it from Core and redirects to the referring page. An unknown id changes
 * nothing but still redirects.
 */
using MultiPlug.Base.Http;
using System.Linq;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        [MultiPlug.Base.Attribute.Route("device/delete")]
        class DeviceDeleteController : Controller
        {
                public Response Post()
                {
                        // First throws when the query has no id key, so such a request fails
                        // instead of redirecting.
                        var deviceId = Context.QueryString.First(q => q.Key == "id");

                        var device = Core.Instance.ChromecastDevices.Find(d => { return d.Guid == deviceId.Value; });

                        if (device != null)
                        {
                                device.Disconnect();

                                Core.Instance.ChromecastDevices.Remove(device);
                        }

                        return new Response
                        {
                                StatusCode = System.Net.HttpStatusCode.Found,
                                Location = Context.Referrer
                        };
                }
        }
}
