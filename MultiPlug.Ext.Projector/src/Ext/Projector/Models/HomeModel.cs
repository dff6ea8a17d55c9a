namespace MultiPlug.Ext.Projector.Models
{
        /// <summary>
        /// The settings home page: the devices, the dashboards and the trace log.
        /// </summary>
        public class HomeModel
        {
                public ChromecastView[] Devices { get; set; }

                public DynamicAppData[] Dashboards { get; set; }

                public string Log { get; set; }
        }
}
