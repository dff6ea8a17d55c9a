namespace MultiPlug.Ext.Projector.Models
{
        /// <summary>
        /// The Discovery settings form; the host binds the posted fields to it by name.
        /// </summary>
        public class DiscoveryViewModel
        {
                public string DiscoverySubscription { get; set; }

                public string StartDeviceDiscoveryEventId { get; set; }

                public string StartDeviceDiscoveryEventDescription { get; set; }

                public string DeviceDiscoveredEventId { get; set; }

                public string DeviceDiscoveredEventDescription { get; set; }
        }
}
