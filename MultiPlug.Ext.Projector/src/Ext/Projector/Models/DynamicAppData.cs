using System.Collections.Generic;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.Projector.Models
{
        /// <summary>
        /// A dashboard: its source file, the template id its source is served under, and its events
        /// and subscriptions.
        /// </summary>
        public class DynamicAppData
        {
                public string Guid { get; set; }

                public string Name { get; set; }

                public List<EventExternal> Events { get; set; }

                public List<Subscription> Subscriptions { get; set; }

                public string Source { get; set; }

                public string SourceTemplateId { get; set; }

                public string LocalPath { get; set; }

                public string RemotePath { get; set; }
        }
}
