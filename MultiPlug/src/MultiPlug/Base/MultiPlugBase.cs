using System;
using System.Runtime.Serialization;

namespace MultiPlug.Base
{
    /// <summary>
    /// Base of the objects that cross to the host. As a data contract it has only the members
    /// marked [DataMember] saved, in this class and in every class derived from it.
    /// </summary>
    [DataContract]
    public abstract class MultiPlugBase : MarshalByRefObject
    {
        /// <summary>
        /// Objects held by this one that cross to the host with it.
        /// </summary>
        public MarshalByRefObject[] NestedMarshalByRefObjects { get; set; }
    }
}
