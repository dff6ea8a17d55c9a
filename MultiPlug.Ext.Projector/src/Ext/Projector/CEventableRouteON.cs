/*
 * Relays a Group to subscribers of Update through FireEvent, always passing null as sender and
 * doing nothing when no handler is attached.
 */
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.Projector.Models;

namespace MultiPlug.Ext.Projector
{
    public class CEventableRouteON : EventableBase
    {
        public override event System.EventHandler<Group> Update;

        public void FireEvent(object sender, Group e)
        {
            if (Update != null)
            {
                Update(null, e);
            }
        }
    }
}
