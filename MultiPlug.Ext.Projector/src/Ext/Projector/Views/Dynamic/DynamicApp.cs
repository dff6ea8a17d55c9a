/*
 * Turns one saved dashboard into an app view. The constructor fixes the view's id from the guid
 * and gives Properties empty lists. Update copies edited settings onto that same Properties
 * object. The controller reads Properties and the dashboard's file at each request, so any update
 * shows on the next Get.
 */
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Ext.Projector.Models;
using MultiPlug.Extension.Core.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.Projector.Views.Dynamic
{
        /// <summary>
        /// A dashboard as an app view; its one controller serves the dashboard page.
        /// </summary>
        public class DynamicApp : ViewBase
        {
                /// <summary>
                /// Raised only by Update, and only when the described events differ.
                /// </summary>
                public event EventHandler EventsUpdated;

                private readonly Guid m_Id;

                private readonly Controller[] m_Controllers;

                /// <summary>
                /// A new dashboard's source template id starts as its guid.
                /// </summary>
                public DynamicApp(string theGuid)
                {
                        // new Guid throws when theGuid is null or not in a guid format, so no view
                        // is built.
                        m_Id = new Guid(theGuid);
                        // The empty lists let Describe and the controller's ToArray work before
                        // the first Update.
                        Properties = new DynamicAppData { Guid = theGuid, Events = new List<EventExternal>(), Subscriptions = new List<Subscription>(), SourceTemplateId = theGuid };
                        // The controller keeps a reference back to this view, so it always reads
                        // the current Properties.
                        m_Controllers = new Controller[] { new DynamicAppController(this) };
                }

                [DataMember]
                public DynamicAppData Properties { get; private set; }

                public override Guid Id { get { return m_Id; } }

                public override ViewType Type { get { return ViewType.App; } }

                public override bool isPartial { get { return false; } }

                /// <summary>
                /// This stays null until an Update supplies a name.
                /// </summary>
                public override string Name { get { return Properties.Name; } }

                public override IEnumerable<Controller> Controllers { get { return m_Controllers; } }

                /// <summary>
                /// Takes the name, paths, events and subscriptions, and the source template id only when
                /// it is not empty. EventsUpdated is raised when the events change.
                /// </summary>
                public void Update(DynamicAppData theData)
                {
                        // This is computed before the assignments below replace Properties.Events.
                        // The comparison is by text, so the same events in a new order still count
                        // as a change. A null Events list in theData makes Select throw before
                        // anything is changed.
                        bool HaveEventsChanged = Describe(Properties.Events) != Describe(theData.Events);

                        Properties.Name = theData.Name;
                        Properties.LocalPath = theData.LocalPath;
                        Properties.RemotePath = theData.RemotePath;
                        // The given lists themselves are kept, not copies, so later changes to
                        // theData's lists also show up here.
                        Properties.Events = theData.Events;
                        Properties.Subscriptions = theData.Subscriptions;

                        // A null or empty id keeps the previous one. For example, a form without
                        // that field leaves the template id unchanged.
                        if (!string.IsNullOrEmpty(theData.SourceTemplateId))
                        {
                                Properties.SourceTemplateId = theData.SourceTemplateId;
                        }

                        if (HaveEventsChanged)
                        {
                                EventsUpdated?.Invoke(this, EventArgs.Empty);
                        }
                }

                private static string Describe(List<EventExternal> theEvents)
                {
                        // For example, two events give "g1 id1 d1\ng2 id2 d2", with one line per
                        // event in list order.
                        return string.Join("\n", theEvents.Select(e => e.Guid + " " + e.Id + " " + e.Description));
                }

                /// <summary>
                /// Serves the dashboard's source, read from its LocalPath, as the template under its
                /// SourceTemplateId, with its events and subscriptions.
                /// </summary>
                [Route("")]
                class DynamicAppController : Controller
                {
                        private readonly DynamicApp m_App;

                        public DynamicAppController(DynamicApp theApp)
                        {
                                m_App = theApp;
                        }

                        public Response Get()
                        {
                                var Data = m_App.Properties;

                                // The file is read on every request, so edits to it show at once.
                                // A missing or unreadable LocalPath makes File.ReadAllText throw.
                                return new Response
                                {
                                        Template = new KeyValuePair<string, string>(Data.SourceTemplateId, File.ReadAllText(Data.LocalPath)),
                                        Events = Data.Events.ToArray(),
                                        Subscriptions = Data.Subscriptions.ToArray()
                                };
                        }
                }
        }
}
