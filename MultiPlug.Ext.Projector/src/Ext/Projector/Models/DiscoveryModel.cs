using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.Projector.Models
{
        /// <summary>
        /// The hub's side of discovery: what it raises, what it receives and how a user starts it.
        /// </summary>
        public class DiscoveryModel
        {
                public Event DiscoveredEvent { get; set; }

                public Subscription DiscoverySubscription { get; set; }

                public EventExternal StartDeviceDiscovery { get; set; }
        }
}
