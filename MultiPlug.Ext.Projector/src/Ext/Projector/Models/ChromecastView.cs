using System;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.Projector.Models
{
        /// <summary>
        /// One device's settings. DeviceUri is not saved: after a restart discovery pairs the device
        /// again by name, which connects it when AutoConnect is on.
        /// </summary>
        public class ChromecastView
        {
                public string Guid { get; set; }

                public string Name { get; set; }

                /// <summary>
                /// The address of the page cast to the device.
                /// </summary>
                public string App { get; set; }

                public bool AutoConnect { get; set; }

                [IgnoreDataMember]
                public Uri DeviceUri { get; set; }
        }
}
