/*
 * IEndpoint joins an event list and a subscription list, each paired with an event that carries
 * the updated list, and adds Load taking KeyValuesJson configuration.
 */
using System;
using System.Collections.Generic;
using MultiPlug.Base.Exchange;

namespace TorveBex.MultiPlug.Extension.Comms
{
    public interface IEndpoint : IEndpointEvents, ISubscriptions
    {
        void Load(KeyValuesJson[] config);
    }

    public interface IEndpointEvents
    {
        List<Event> Events { get; }

        event EventHandler<List<Event>> EventsUpdated;
    }

    public interface ISubscriptions
    {
        List<Subscription> Subscriptions { get; }

        event EventHandler<List<Subscription>> SubscriptionsUpdated;
    }
}
