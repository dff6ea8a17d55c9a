/*
 * Turns device discovery messages into Chromecast entries. OnReceive reads the location and
 * friendly name pairs and matches them to known CastClient devices, first by IP address and then
 * by name. It then either adds a new device and raises the discovered event, or pairs an unpaired
 * one. UpdateProperties copies edited ids and descriptions into the model and tells listeners
 * whether events or subscriptions changed.
 */
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.Projector.Models;
using SharpCaster;
using SharpCaster.Models;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.Projector
{
    public class CastDiscovery : EventConsumerBase
    {
        public event EventHandler SubscriptionsChanged;
        public event EventHandler EventsChanged;

        [DataMember]
        public DiscoveryModel Properties { get; internal set; }

        private DeviceLocator m_DeviceLocator = new DeviceLocator();

        private bool m_Searching = false;

        /// <summary>
        /// Raises the discovered event; it is bound as the Object of DiscoveredEvent in both
        /// constructors.
        /// </summary>
        private FireHelper m_Fire = new FireHelper(); 

        /// <summary>
        /// Builds a fresh model with new random ids; the subscription starts with an empty Id, so
        /// it names no source until one is set.
        /// </summary>
        public CastDiscovery()
        {
            Properties = new DiscoveryModel();

            Properties.DiscoveredEvent = new Event
            {
                Description = "UI Event: New Chromecast Device Discovered.",
                Guid = System.Guid.NewGuid().ToString(),
                Id = System.Guid.NewGuid().ToString(),
                Object = m_Fire
            };

            Properties.DiscoverySubscription = new Subscription
            {
                Object = this,
                Guid = System.Guid.NewGuid().ToString(),
                Id = ""
            };

            Properties.StartDeviceDiscovery = new EventExternal
            {
                Id = System.Guid.NewGuid().ToString(),
                Guid = System.Guid.NewGuid().ToString(),
                Description = "Starts the Device Discovery routine by a user action."
            };
        }

        /// <summary>
        /// Restores a given model and rebinds its Object references to this instance and its
        /// FireHelper, replacing whatever the model held.
        /// </summary>
        public CastDiscovery(DiscoveryModel theModel)
        {
            Properties = theModel;
            Properties.DiscoverySubscription.Object = this;
            Properties.DiscoveredEvent.Object = m_Fire;
        }

        /// <summary>
        /// Only Id and Description are copied, and only for sections that are non-null in theModel;
        /// Guids stay as they are. StartDeviceDiscovery counts as an event change. Each change
        /// event fires at most once, after all copying, with null sender and args.
        /// </summary>
        public void UpdateProperties(DiscoveryModel theModel)
        {
            bool HasASubscriptionChanged = false;
            bool HasAnEventChanged = false;

            if (theModel.DiscoveredEvent != null)
            {
                if (Properties.DiscoveredEvent.Id != theModel.DiscoveredEvent.Id)
                {
                    HasAnEventChanged = true;
                    Properties.DiscoveredEvent.Id = theModel.DiscoveredEvent.Id;
                }
                if (Properties.DiscoveredEvent.Description != theModel.DiscoveredEvent.Description)
                {
                    HasAnEventChanged = true;
                    Properties.DiscoveredEvent.Description = theModel.DiscoveredEvent.Description;
                }
            }

            if (theModel.DiscoverySubscription != null)
            {
                if (Properties.DiscoverySubscription.Id != theModel.DiscoverySubscription.Id)
                {
                    HasASubscriptionChanged = true;
                    Properties.DiscoverySubscription.Id = theModel.DiscoverySubscription.Id;
                }
                if (Properties.DiscoverySubscription.Description != theModel.DiscoverySubscription.Description)
                {
                    HasASubscriptionChanged = true;
                    Properties.DiscoverySubscription.Description = theModel.DiscoverySubscription.Description;
                }
            }

            if (theModel.StartDeviceDiscovery != null)
            {
                if (Properties.StartDeviceDiscovery.Id != theModel.StartDeviceDiscovery.Id)
                {
                    HasAnEventChanged = true;
                    Properties.StartDeviceDiscovery.Id = theModel.StartDeviceDiscovery.Id;
                }
                if (Properties.StartDeviceDiscovery.Description != theModel.StartDeviceDiscovery.Description)
                {
                    HasAnEventChanged = true;
                    Properties.StartDeviceDiscovery.Description = theModel.StartDeviceDiscovery.Description;
                }
            }

            if(HasAnEventChanged && EventsChanged != null)
            {
                EventsChanged(null, null);
            }

            if (HasASubscriptionChanged && SubscriptionsChanged != null)
            {
                SubscriptionsChanged(null, null);
            }
        }
        
        public override void OnReceive(object sender, Group e)
        {
            Pair LocationSearch = e.Pairs.ToList().Find(P => P.Type == "location");

            if (LocationSearch != null)
            {
                // Drops the first seven characters, then keeps the text before the first colon: a
                // seven-character prefix followed by host:8008/desc leaves host. If no colon
                // remains, IndexOf returns -1 and Substring throws.
                var IpAddress = LocationSearch.Value.Substring(7);
                IpAddress = IpAddress.Substring(0, IpAddress.IndexOf(':'));

                // The IP match comes first, so a renamed device at a known address is treated as
                // already known and nothing happens.
                CastClient DeviceSearch = Core.Instance.ChromecastDevices.Find(d => d.IpAddress == IpAddress);

                if (DeviceSearch == null)
                {
                    Pair NameSearch = e.Pairs.ToList().Find(P => P.Type == "friendlyname");

                    // Falls back to the friendly name, which finds devices that have no address
                    // yet, since their IpAddress is empty.
                    DeviceSearch = Core.Instance.ChromecastDevices.Find(d => d.Name == NameSearch.Value);

                    if (DeviceSearch == null)
                    {
                        // New devices start with AutoConnect off and an empty App, so TryConnect
                        // does nothing until they are configured.
                        var ChromecastModel = new ChromecastView
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            Name = NameSearch.Value,
                            App = "",
                            AutoConnect = false,
                            DeviceUri = new Uri(LocationSearch.Value)
                        };

                        var ChromecastNew = new CastClient(ChromecastModel);

                        Core.Instance.ChromecastDevices.Add(ChromecastNew);

                        // Announces the device with its guid, name and AutoConnect as text, e.g.
                        // "False".
                        m_Fire.Fire(Properties.DiscoveredEvent.Id, ChromecastNew.Guid, ChromecastNew.Name, ChromecastNew.AutoConnect.ToString());
                    }
                    else
                    {
                        // A name match that is already paired is left untouched even if its
                        // address differs from this reply.
                        if (!DeviceSearch.Paired())
                        {
                            DeviceSearch.Pair(new Chromecast { FriendlyName = NameSearch.Value, DeviceUri = new Uri(LocationSearch.Value) });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Packs the event id and three typed pairs into a Group and raises Update with itself as
        /// sender.
        /// </summary>
        private class FireHelper : EventableBase
        {
            public override event EventHandler<Group> Update;

            public void Fire(string id, string guid, string name, string autoconnect)
            {
                Update?.Invoke(this, new Group{
                                                Id= id,
                                                Pairs = new Pair[]{
                                                                    new Pair(){Type = "guid", Value = guid},
                                                                    new Pair(){Type = "name", Value = name},
                                                                    new Pair(){Type = "autoconnect", Value = autoconnect}
                                                                 }
                                             }
                              );
            }
        }
    }
}
