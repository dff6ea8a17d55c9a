using ProtoBuf;
using System;

namespace SharpCaster.Models
{
    /// <summary>
    /// A Chromecast found on the network.
    /// </summary>
    public class Chromecast
    {
        public string FriendlyName { get; set; }

        public Uri DeviceUri { get; set; }
    }

    /// <summary>
    /// The protocol's message (proto2, CASTV2_1_0); the payload is JSON text.
    /// </summary>
    [ProtoContract]
    public class CastMessage
    {
        [ProtoMember(1, IsRequired = true)]
        public int ProtocolVersion { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public string SourceId { get; set; }

        [ProtoMember(3, IsRequired = true)]
        public string DestinationId { get; set; }

        [ProtoMember(4, IsRequired = true)]
        public string Namespace { get; set; }

        [ProtoMember(5, IsRequired = true)]
        public int PayloadType { get; set; }

        [ProtoMember(6)]
        public string PayloadUtf8 { get; set; }
    }
}
