using System;
using System.Runtime.Serialization;

namespace MultiPlug.Base.Exchange
{
    /// <summary>
    /// Wraps a value handed to the host.
    /// </summary>
    public class MultiPlugType<T> : MultiPlugBase
    {
        public T Value { get; set; }
    }

    /// <summary>
    /// An event published to the hub; Object is what raises it and is never saved.
    /// </summary>
    public class Event
    {
        public string Id { get; set; }

        public string Guid { get; set; }

        public string Description { get; set; }

        [IgnoreDataMember]
        public EventableBase Object { get; set; }
    }

    /// <summary>
    /// An event raised from outside, by a user, so it has no Object of its own.
    /// </summary>
    public class EventExternal : Event
    {
    }

    /// <summary>
    /// A subscription to the events whose Id equals its Id; Object receives them and is never saved.
    /// </summary>
    public class Subscription
    {
        public string Id { get; set; }

        public string Guid { get; set; }

        public string Description { get; set; }

        [IgnoreDataMember]
        public EventConsumerBase Object { get; set; }
    }

    /// <summary>
    /// What one raised event carries.
    /// </summary>
    public class Group
    {
        public string Id { get; set; }

        public Pair[] Pairs { get; set; }
    }

    public class Pair
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Raises the groups of an Event.
    /// </summary>
    public abstract class EventableBase : MultiPlugBase
    {
        public abstract event EventHandler<Group> Update;
    }

    /// <summary>
    /// Receives the groups of the Events a Subscription is wired to.
    /// </summary>
    public abstract class EventConsumerBase : MultiPlugBase
    {
        public abstract void OnReceive(object sender, Group e);
    }

    /// <summary>
    /// One stored configuration entry: a Key and the JSON text of its values.
    /// </summary>
    public class KeyValuesJson : MultiPlugBase
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Values { get; set; }
    }
}
