/*
 * Adapts the shared Core to the host's extension contract. The constructor subscribes to Core's
 * change events and re-raises them as this class's own events, reading fresh data from Core each
 * time. Load only queues configuration; Initialise later applies each queued entry to Core and
 * empties the queue, so settings take effect only when Load runs before Initialise. Save hands
 * back the Core instance itself, and Stop disconnects every cast device.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using MultiPlug.Base.Exchange;
using MultiPlug.Extension.Core;
using MultiPlug.Extension.Projector.Views.Assets;
using MultiPlug.Ext.Projector.Views.Settings;

using MultiPlug.Extension.Core.Views;

namespace MultiPlug.Ext.Projector
{
        public class Projector : ExtensionBase
        {
                public override event System.EventHandler<List<Event>> EventsUpdated;
                public override event System.EventHandler<List<Subscription>> SubscriptionsUpdated;
                public override event System.EventHandler<MultiPlugType<ViewBase[]>> AppsUpdated;

                /// <summary>
                /// Configurations waiting for Initialise; the queue is cleared once they are
                /// applied.
                /// </summary>
                private List<Models.Load.Root> m_LoadQ = new List<Models.Load.Root>();

                AssetsEndpoint m_AssetsEndpoint = new AssetsEndpoint();
                SettingsApp m_SettingsView = new SettingsApp();

                public Projector()
                {
                        Core.Instance.EventsUpdated += CoreEventsUpdated;
                        Core.Instance.SubscriptionsUpdated += Instance_SubscriptionsUpdated;
                        Core.Instance.WebAppsUpdated += OnWebAppsUpdated;
                }

                private void Instance_SubscriptionsUpdated(object sender, List<Subscription> e)
                {
                        SubscriptionsUpdated?.Invoke(this, e);
                }

                /// <summary>
                /// The argument holds only Core's apps, so the full set, including the settings and
                /// assets views, is rebuilt through Apps.
                /// </summary>
                private void OnWebAppsUpdated(object sender, IEnumerable<ViewBase> e)
                {
                        AppsUpdated?.Invoke(this, Apps);
                }

                /// <summary>
                /// The argument is not used, because Core can pass null here; the list is read
                /// again from Core.Instance.Events.
                /// </summary>
                private void CoreEventsUpdated(object sender, List<Event> e)
                {
                        EventsUpdated?.Invoke(this, Core.Instance.Events);
                }

                /// <summary>
                /// Copies Core's apps into a new list and appends the settings view and the assets
                /// endpoint last; with two dashboards, the array has four entries.
                /// </summary>
                public override MultiPlugType<ViewBase[]> Apps
                {
                        get
                        {
                                var Apps = new List<ViewBase>(Core.Instance.Apps);
                                Apps.Add(m_SettingsView);
                                Apps.Add(m_AssetsEndpoint);
                                return new MultiPlugType<ViewBase[]>() { Value = Apps.ToArray() };
                        }
                }

                public override List<Event> Events
                {
                        get
                        {
                                return Core.Instance.Events;
                        }
                }

                public override List<Subscription> Subscriptions
                {
                        get
                        {
                                return Core.Instance.Subscriptions;
                        }
                }

                public override void Initialise()
                {
                        // Within each entry, devices are applied before apps and discovery.
                        // Sections that are null in an entry are skipped, so a partial entry
                        // changes only what it contains.
                        m_LoadQ.ForEach(LoadObject =>
                        {
                                if (LoadObject.ChromecastDevices != null)
                                {
                                        Core.Instance.Update(LoadObject.ChromecastDevices.Select(Device => Device.Properties).ToList());                                
                                }

                                if (LoadObject.Apps != null)
                                {
                                        Core.Instance.Update(LoadObject.Apps.Select(App => App.Properties).ToArray());
                                }

                                if (LoadObject.Discovery != null)
                                {
                                        Core.Instance.Discovery.UpdateProperties(LoadObject.Discovery.Properties);
                                }                                
                        });

                        m_LoadQ.Clear();
                }

                public void Load(Models.Load.Root config)
                {
                        m_LoadQ.Add(config);
                }

                /// <summary>
                /// Reads each stored entry as what Save wrote; Initialise applies them.
                /// </summary>
                public override void Load(KeyValuesJson[] config)
                {
                        // Each entry's Values string is parsed as a whole Root. A parse failure
                        // throws out of this method, so the entries after it are not queued.
                        foreach (var Entry in config)
                        {
                                Load(JsonConvert.DeserializeObject<Models.Load.Root>(Entry.Values));
                        }
                }

                /// <summary>
                /// Writes the exception's full text to Core's trace log, which also publishes it
                /// through the log event when it has subscribers.
                /// </summary>
                public override void OnUnhandledException(System.UnhandledExceptionEventArgs args)
                {
                        Core.Instance.LogAppendLine(args.ExceptionObject.ToString());
                }

                /// <summary>
                /// Returns the live Core object itself; its DataMember properties are the ones
                /// marked for storage.
                /// </summary>
                public override object Save()
                {
                        return Core.Instance;
                }

                public override void Start()
                {
                }

                public override void Stop()
                {
                        // Disconnects each device but keeps it in the list.
                        Core.Instance.ChromecastDevices.ForEach(d => { d.Disconnect(); });
                }
        }
}
