/*
 * Builds the page layout model. The constructor stores the values passed in, picks the page title
 * from the location and starts the breadcrumb trail at Home. BreadcrumbdAdd then appends further
 * entries whose URLs are prefixed according to the same location. The location is fixed at
 * construction, so the title, the URL prefixes and the three Active properties stay consistent for
 * the object's life.
 */
using System;
using System.Collections.Generic;
using MultiPlug.Extension.Core.Views;

namespace MultiPlug.Extension.Models
{
    [Serializable]
    public class GlobalView
    {
        public enum Location
        {
            App,
            Settings,
            Status,
            Extensions,
            Evaluation
        }

        /// <summary>
        /// Read-only after construction; both BreadcrumbdAdd and the Active properties depend on
        /// it.
        /// </summary>
        readonly Location m_Location;

        private List<KeyValuePair<string, string>> m_Breadcrumb = new List<KeyValuePair<string, string>>();
        public GlobalView( string theItemName, IEnumerable<string> theExtentionNames, Location theLocation,
            List<KeyValuePair<string, ICollection<IViewCopy>>> theDashboardStatuses,
            List<KeyValuePair<string, string>> theDashboardSettings,
            string theUser, string theMachineName, string theBaseUrl)
        {
            ItemName = theItemName;

            Title = ItemName;

            Extensions = theExtentionNames;

            CurrentUser = theUser;

            MachineName = theMachineName;

            DashboardSettings = theDashboardSettings;

            DashboardStatuses = theDashboardStatuses;

            BaseUrl = theBaseUrl;

            m_Location = theLocation;

            // Every trail begins with Home pointing at the root, before any BreadcrumbdAdd call.
            m_Breadcrumb.Add(new KeyValuePair<string, string>("Home", "/"));

            // Example: ItemName "Pump" at Settings gives "Pump Settings | Multiplug". Status has
            // no case of its own, so it keeps the bare item name through the default branch.
            switch (theLocation)
            {
                case Location.App:

                    Title = ItemName + " |  App | Multiplug";

                    break;

                case Location.Settings:

                    Title = ItemName + " Settings | Multiplug";

                    break;
                case Location.Extensions:

                    Title = ItemName + " Extensions | Multiplug";

                    break;

                case Location.Evaluation:

                    Title = "Welcome to Multiplug Evaluation Edition";

                    break;

                default:

                    Title = ItemName;
                    break;
            }
        }

        // Passed in
        public IEnumerable<string> Extensions { get; private set; }

        public string Title { get; private set; }

        public string BaseUrl { get; set; }

        public string ViewId { get; set; }

        public string MachineName { get; private set; }

        /// <summary>
        /// Returns a read-only wrapper over the list, so entries can only be added through
        /// BreadcrumbdAdd.
        /// </summary>
        public IReadOnlyCollection<KeyValuePair<string, string>> Breadcrumb { get { return m_Breadcrumb.AsReadOnly(); } }

        public void BreadcrumbdAdd( string theName, string theUrl )
        {
            // theUrl must not be null. Only spaces are replaced, and then a location prefix is put
            // in front. Example: at App, ("My App", "My App") stores "/apps/My-App".
            theUrl = theUrl.Replace(" ", "-");

            switch (m_Location)
            {
                
                case Location.App:

                    theUrl = "/apps/" + theUrl;

                    break;

                case Location.Settings:

                    theUrl = "/settings/" + theUrl;

                    break;
                case Location.Extensions:

                    theUrl = "/extensions/" + theUrl;

                    break;

                case Location.Status:

                    theUrl = "/status/" + theUrl;

                    break;

                case Location.Evaluation:

                    theUrl = "/evaluation/" + theUrl;

                    break;
            }

            
            m_Breadcrumb.Add(new KeyValuePair<string, string>(theName, theUrl));

        }

        /// <summary>
        /// Yields "active" for App, Status and Evaluation and an empty string otherwise, so Apps is
        /// marked for all three of those locations.
        /// </summary>
        public string AppsActive { get { return m_Location == Location.App || m_Location == Location.Status || m_Location == Location.Evaluation ? "active" : ""; } }
        public string ExtensionsActive { get { return m_Location == Location.Extensions ? "active" : ""; } }
        public string SettingsActive { get { return m_Location == Location.Settings ? "active" : ""; } }

        public List<KeyValuePair<string, ICollection<IViewCopy>>> DashboardStatuses { get; private set; }
        public List<KeyValuePair<string, string>> DashboardSettings { get; private set; }
        public string CurrentUser { get; private set; }

        public string ItemName { get; private set; }

        public string ExtraHeadMarkup { get; set; }
    }
}
