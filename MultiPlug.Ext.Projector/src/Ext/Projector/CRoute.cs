/*
 * Consumes events and forwards each received Group to a shared CEventableRouteON, so whatever
 * arrives here is raised again as that helper's Update event.
 */
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.Projector.Models;

namespace MultiPlug.Ext.Projector
{
    public class CRoute : EventConsumerBase
    {
        private readonly CEventableRouteON m_EventHelper;

        public CRoute(CEventableRouteON theEventHelper)
        {
            m_EventHelper = theEventHelper;
        }

        public override void OnReceive(object sender, Group e)
        {
            m_EventHelper.FireEvent(sender, e);
        }
    }
}
