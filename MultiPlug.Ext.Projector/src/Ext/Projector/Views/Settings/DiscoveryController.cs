/*
 * Serves the discovery settings page. Get copies the current ids and descriptions of the discovery
 * subscription, the start discovery event and the discovered event into a view model and renders
 * the discovery template. Post builds new discovery properties from the submitted model, passes
 * them to Discovery.UpdateProperties and then redirects the browser.
 */
using MultiPlug.Ext.Projector.Models;
using MultiPlug.Ext.Projector.Properties;
using MultiPlug.Base.Http;
using MultiPlug.Base.Exchange;
using System;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        [MultiPlug.Base.Attribute.Route("Discovery")]
        class DiscoveryController : Controller
        {        

                /// <summary>
                /// This page supplies no event or subscription lists, so both are left null.
                /// </summary>
                public Response Get()
                {
                        return new Response
                        {                                
                                Model = new DiscoveryViewModel
                                {
                                        DiscoverySubscription = Core.Instance.Discovery.Properties.DiscoverySubscription.Id,
                                        StartDeviceDiscoveryEventId = Core.Instance.Discovery.Properties.StartDeviceDiscovery.Id,
                                        StartDeviceDiscoveryEventDescription = Core.Instance.Discovery.Properties.StartDeviceDiscovery.Description,
                                        DeviceDiscoveredEventId = Core.Instance.Discovery.Properties.DiscoveredEvent.Id,
                                        DeviceDiscoveredEventDescription = Core.Instance.Discovery.Properties.DiscoveredEvent.Description
                                },
                                ModelType = typeof(DiscoveryViewModel),
                                Template = new System.Collections.Generic.KeyValuePair<string, string>("ProjectorDiscoveryView", Resources.Discovery),
                                HeadMarkUp = "",
                                Events = null,
                                Subscriptions = null
                        };
                    
                }

                /// <summary>
                /// Only Id and Description are set on the new objects; other fields such as Guid
                /// stay at their defaults, and how they combine with the current values is decided
                /// inside UpdateProperties.
                /// </summary>
                public Response Post(DiscoveryViewModel theModel)
                {

                        Core.Instance.Discovery.UpdateProperties(new DiscoveryModel
                        {
                                DiscoverySubscription = new Subscription { Id = theModel.DiscoverySubscription },
                                DiscoveredEvent = new Event { Id = theModel.DeviceDiscoveredEventId, Description = theModel.DeviceDiscoveredEventDescription },
                                StartDeviceDiscovery = new EventExternal { Id = theModel.StartDeviceDiscoveryEventId,   Description = theModel.StartDeviceDiscoveryEventDescription }
                        });      

                        // Removing discovery/ from the referrer sends the browser to the parent
                        // page; for example, a/discovery/ becomes a/. String.Replace is case
                        // sensitive, so a referrer containing Discovery/ is left unchanged.
                        return new Response
                        {
                                StatusCode = System.Net.HttpStatusCode.MovedPermanently,
                                Location = new Uri(Context.Referrer.ToString().Replace("discovery/", ""))
                        };
                }
        }
}
