/*
 * Registers an assets view with no name and an empty Guid, whose only controller serves the
 * extension's embedded images.
 */
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Views;
using System;
using System.Collections.Generic;

namespace MultiPlug.Extension.Projector.Views.Assets
{
    class AssetsEndpoint : ViewBase
    {
        /// <summary>
        /// Returned directly by Controllers; ImageController is the single handler for requests
        /// routed here.
        /// </summary>
        private Controller[] m_Controllers = { new ImageController() };

        public override IEnumerable<Controller> Controllers
        {
            get
            {
                return m_Controllers;
            }
        }

        public AssetsEndpoint() { }

        public override Guid Id
        {
            get
            {
                // The empty Guid and empty Name leave Type Assets and isPartial false as what
                // describe this view.
                return Guid.Empty;
            }
        }

        public override bool isPartial
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return string.Empty;
            }
        }

        public override ViewType Type
        {
            get
            {
                return ViewType.Assets;
            }
        }
    }
    
}
