/*
 * Holds the extension's single shared state: cast devices, a discovery object, dashboard apps, a
 * trace log, and the fixed events and subscriptions it exposes. Callers reach it through Instance,
 * which creates the object on first read. The private constructor wires discovery change
 * notifications and builds the subscription list. The two Update overloads merge incoming settings
 * into the device list or the app list, either matching an existing entry or adding a new one.
 * Changes flow out through EventsUpdated, SubscriptionsUpdated and WebAppsUpdated, and Events is
 * rebuilt from its sources on each read.
 */
using System.Collections.Generic;
using MultiPlug.Base;
using MultiPlug.Ext.Projector.Views.Dynamic;
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.Projector.Views.Settings;
using System.Runtime.Serialization;
using System;
using MultiPlug.Extension.Core.Views;

namespace MultiPlug.Ext.Projector
{   
        public class Core : MultiPlugBase
        {
                public event EventHandler<List<Event>> EventsUpdated;
                public event EventHandler<List<Subscription>> SubscriptionsUpdated;
                public event EventHandler<IEnumerable<ViewBase>> WebAppsUpdated;

                [DataMember]
                public List<CastClient> ChromecastDevices { get; set; } = new List<CastClient>();

                [DataMember]
                public CastDiscovery Discovery
                {
                        get;
                        internal set;
                }

                /// <summary>
                /// Backing list for Apps. The getter returns this same list, so Add and Remove
                /// calls made by callers (Update here, DynamicDeleteController) change it directly.
                /// </summary>
                List<DynamicApp> m_Apps;

                [DataMember]
                public List<DynamicApp> Apps
                {
                        get
                        {
                                return m_Apps;
                        }
                }

                private static Core m_Instance;
                /// <summary>
                /// Created on first read and returned on every later read, so all callers share one
                /// Core.
                /// </summary>
                public static Core Instance
                {
                        get
                        {
                                if(m_Instance == null)
                                {
                                        m_Instance = new Core();
                                }
                                return m_Instance;
                        }
                }

                private LogService m_LogService = new LogService();

                private Core()
                {
                         // Discovery must exist before its Properties are read for the
                         // subscription list below. Its change notifications are routed to this
                         // object's own events.
                         Discovery = new CastDiscovery();
                        Discovery.EventsChanged += Discovery_EventsChanged;
                        Discovery.SubscriptionsChanged += Discovery_SubscriptionsChanged;

                        m_Apps = new List<DynamicApp>();

                        // Subscriptions is a get-only property, so the list reference is set once
                        // here; later code changes only its contents.
                        Subscriptions = new List<Subscription>();
                        Subscriptions.Add(Discovery.Properties.DiscoverySubscription);


                        SubscriptionFileUpdateA = new Subscription { Id = "1233", Guid = "c353d85c-635e-42cf-935c-8820e1a08366" };
                        Subscriptions.Add(SubscriptionFileUpdateA);

                        Subscriptions.Add(new Subscription { Id = "DEF", Guid = "f85c813a-cec9-49c8-9ca6-300547b40273" });        


                        // One helper object backs the button event directly (as its Object) and,
                        // through CRoute, both button subscriptions, so the ON and OFF
                        // subscriptions share a single route.
                        var ButtonEventHelper = new CEventableRouteON();



                        var ButtonRoute = new CRoute(ButtonEventHelper);

                        
                        // Only the ON event is created here; Events appends it last.
                        OnBtnEvent = new Event() { Id = "e739e491858c",
                                Guid = "4050df1f-40fd-4ca8-b37b-823356a3c72f",
                                Object = ButtonEventHelper,
                                Description = "System Event: Button ON"
                        };

                        OnBtnSub = new Subscription()
                        {
                                Id = "7899999",
                                Guid = "bfc226ab-9136-459d-bc07-b861877261c2",
                                Object = ButtonRoute,
                        };
                        Subscriptions.Add(OnBtnSub);

                        OffBtnSub = new Subscription()
                        {
                                Id = "7899998",
                                Guid = "a25a8db0-d659-4431-80af-b8e404102d25",
                                Object = ButtonRoute
                        };
                        Subscriptions.Add(OffBtnSub);
                }

                /// <summary>
                /// Re-raises a discovery subscription change, passing the full list held here
                /// rather than the discovery object's own.
                /// </summary>
                private void Discovery_SubscriptionsChanged(object sender, EventArgs e)
                {
                        SubscriptionsUpdated.Invoke(this, Subscriptions);
                }

                private void Discovery_EventsChanged(object sender, EventArgs e)
                {
                        EventsUpdated.Invoke(this, Events);
                }

                /// <summary>
                /// Matches each entry to an app by comparing the app's Id as text with the entry's
                /// Guid. A match is updated in place; otherwise a new app is created from that
                /// Guid, hooked for event changes, added, then updated. WebAppsUpdated fires once
                /// per added app, so a batch with three new entries raises it three times and a
                /// batch of only known apps raises it not at all.
                /// </summary>
                internal void Update(Models.DynamicAppData[] theAppData)
                {
                        foreach (var item in theAppData)
                        {
                                var webapp = Apps.Find(t => { return t.Id.ToString() == item.Guid; });

                                if (webapp != null)
                                {
                                        webapp.Update(item);
                                }
                                else
                                {
                                        var newItem = new DynamicApp(item.Guid);
                                        newItem.EventsUpdated += WebAppEventsUpdated;
                                        Apps.Add(newItem);
                                        newItem.Update(item);

                                        WebAppsUpdated.Invoke(this, Apps);
                                }
                        }
                }

                /// <summary>
                /// Signals that the event set changed; Projector.CoreEventsUpdated ignores the
                /// argument and reads Events again.
                /// </summary>
                private void WebAppEventsUpdated(object sender, EventArgs e)
                {
                        EventsUpdated?.Invoke(this, null);
                }

                /// <summary>
                /// Builds a new list on every read, in a fixed order: discovered event, log event,
                /// each app's events, start discovery event, then the button ON event. Adding to
                /// the returned list does not change this object.
                /// </summary>
                public List<Event> Events
                {
                        get
                        {
                                var Events = new List<Event>();
                           
                                Events.Add(Discovery.Properties.DiscoveredEvent);
                                Events.Add(m_LogService.Event);
                                Apps.ForEach(e => { Events.AddRange(e.Properties.Events); });
                                Events.Add(Discovery.Properties.StartDeviceDiscovery);
                                Events.Add(OnBtnEvent);
                                return Events;
                        }
                        
                }

                public List<Subscription> Subscriptions { get; }

            public Subscription SubscriptionFileUpdateA { get; set; }

        public EventExternal OnBtn { get; set; }

    public Event OnBtnEvent { get; set; }

    public Subscription OnBtnSub { get; set; }

    public EventExternal OffBtn { get; set; }

    public Event OffBtnEvent { get; set; }

    public Subscription OffBtnSub { get; set; }

    public void LogAppendLine(string theLogLine)
                {
                        m_LogService.AppendLine(theLogLine);
                }

                public string Log
                {
                        get
                        {
                                return m_LogService.Log;
                        }
                }

                /// <summary>
                /// Looks a device up by Guid first and falls back to Name, so an entry whose Guid
                /// differs but whose Name matches updates that device instead of adding a
                /// duplicate. With no match, a new CastClient is built from the settings.
                /// </summary>
                public void Update(List<Models.ChromecastView> theNewSettings)
                {
                        foreach (var Settings in theNewSettings)
                        {
                                var device = ChromecastDevices.Find(d => { return d.Guid == Settings.Guid; });

                                if(device == null)
                                {
                                        device = ChromecastDevices.Find(d => { return d.Name == Settings.Name; });
                                }

                                if(device != null)
                                {
                                        device.Update(Settings);
                                }
                                else
                                {
                                        ChromecastDevices.Add(new CastClient(Settings));
                                }
                        }
                }
        }
}
