namespace MultiPlug.Ext.Projector.Models.Load
{
        /// <summary>
        /// The shape that Save writes through Core's [DataMember]s, read back by Load.
        /// </summary>
        public class Root
        {
                public Item<ChromecastView>[] ChromecastDevices { get; set; }

                public Item<DynamicAppData>[] Apps { get; set; }

                public Item<DiscoveryModel> Discovery { get; set; }
        }

        /// <summary>
        /// One saved CastClient, DynamicApp or CastDiscovery, of which only Properties is saved.
        /// </summary>
        public class Item<T>
        {
                public T Properties { get; set; }
        }
}
