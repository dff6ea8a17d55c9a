/*
 * Carries arrays of subscriptions and events together in one MultiPlugBase object.
 */
using MultiPlug.Base;
using MultiPlug.Base.Exchange;

namespace TorveBex.MultiPlug.Extension.Models
{
    public class ViewSubscribeResponse : MultiPlugBase
    {
        public Subscription[] Subscriptions { get; set; }

        public Event[] Events { get; set; }
    }
}
