/*
 * The extension's single settings view, with the fixed id Guid.Empty. Its controllers are created
 * once for each SettingsApp and reused for every request.
 */
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Views;
using System;
using System.Collections.Generic;

namespace MultiPlug.Ext.Projector.Views.Settings
{
        /// <summary>
        /// The extension's settings pages: home, discovery, dashboards and device delete.
        /// </summary>
        class SettingsApp : ViewBase
        {
                /// <summary>
                /// One shared instance of each controller, so the Context the host sets is
                /// overwritten by each call.
                /// </summary>
                private Controller[] m_Controllers = { new HomeController(), new DiscoveryController(), new DynamicController(), new DynamicDeleteController(), new DeviceDeleteController() };

                public override IEnumerable<Controller> Controllers { get { return m_Controllers; } }

                public override Guid Id { get { return Guid.Empty; } }

                public override bool isPartial { get { return false; } }

                public override string Name { get { return "Projector"; } }

                public override ViewType Type { get { return ViewType.Settings; } }
        }
}
