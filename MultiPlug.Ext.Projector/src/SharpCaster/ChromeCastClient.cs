using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using SharpCaster.Channels;
using SharpCaster.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SharpCaster
{
    /// <summary>
    /// Talks to one Chromecast over the Cast protocol: TLS to port 8009, and CastMessages, each
    /// after its 4-byte big-endian length, whose JSON payloads go through the registered channels.
    /// </summary>
    public class ChromeCastClient
    {
        public const string SenderId = "sender-0";
        public const string ReceiverId = "receiver-0";

        private static readonly JsonSerializerSettings m_JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        private SslStream m_Stream;
        private bool m_Connected;
        private int m_RequestId;

        public event EventHandler ConnectedChanged;

        public ChromeCastClient()
        {
            ConnectionChannel = new ChromecastChannel(this, "urn:x-cast:com.google.cast.tp.connection");
            HeartbeatChannel = new ChromecastChannel(this, "urn:x-cast:com.google.cast.tp.heartbeat");
            ReceiverChannel = new ChromecastChannel(this, "urn:x-cast:com.google.cast.receiver");
            MediaChannel = new MediaChannel(this);
            Channels = new List<IChromecastChannel> { ConnectionChannel, HeartbeatChannel, ReceiverChannel, MediaChannel, new YouTubeChannel(this) };
        }

        public ChromecastChannel ConnectionChannel { get; private set; }

        public ChromecastChannel HeartbeatChannel { get; private set; }

        public ChromecastChannel ReceiverChannel { get; private set; }

        public MediaChannel MediaChannel { get; private set; }

        public List<IChromecastChannel> Channels { get; private set; }

        /// <summary>
        /// The page loaded into the receiver app as soon as the device reports the app running.
        /// </summary>
        public string AppUrl { get; set; }

        /// <summary>
        /// The running receiver app's session and transport, as the device last reported them.
        /// </summary>
        public string SessionId { get; private set; }

        public string TransportId { get; private set; }

        /// <summary>
        /// Raises ConnectedChanged whenever the value changes.
        /// </summary>
        public bool Connected
        {
            get
            {
                return m_Connected;
            }
            set
            {
                if (m_Connected != value)
                {
                    m_Connected = value;
                    ConnectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Opens TLS to the address's host on port 8009, accepting the device's self-signed
        /// certificate, connects to the platform receiver and asks for its status. When the device
        /// cannot be reached it returns with Connected false.
        /// </summary>
        public async Task ConnectChromecast(Uri theDeviceUri)
        {
            try
            {
                var Tcp = new TcpClient();
                await Tcp.ConnectAsync(theDeviceUri.Host, 8009);
                var Stream = new SslStream(Tcp.GetStream(), false, (sender, certificate, chain, errors) => true);
                await Stream.AuthenticateAsClientAsync(theDeviceUri.Host);
                m_Stream = Stream;
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Read(m_Stream));
            await ConnectionChannel.Write(new { type = "CONNECT" });
            await ReceiverChannel.Write(new { type = "GET_STATUS", requestId = NextRequestId() });
            Connected = true;
        }

        internal int NextRequestId()
        {
            return Interlocked.Increment(ref m_RequestId);
        }

        /// <summary>
        /// Sends one message from the sender; nothing is sent before a connection or to no one.
        /// </summary>
        internal Task Send(string theNamespace, string theDestination, object thePayload)
        {
            var Stream = m_Stream;
            if (Stream != null && theDestination != null)
            {
                var Body = new MemoryStream();
                Body.Write(new byte[4], 0, 4);
                Serializer.Serialize(Body, new CastMessage
                {
                    SourceId = SenderId,
                    DestinationId = theDestination,
                    Namespace = theNamespace,
                    PayloadUtf8 = JsonConvert.SerializeObject(thePayload, m_JsonSettings)
                });
                var Bytes = Body.ToArray();
                BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Bytes.Length - 4)).CopyTo(Bytes, 0);
                try
                {
                    lock (Stream)
                    {
                        Stream.Write(Bytes, 0, Bytes.Length);
                    }
                }
                catch (IOException)
                {
                    // The reader sees the broken connection and marks the client disconnected.
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads messages until the device closes the stream, then marks the client disconnected
        /// unless a newer connection has replaced this one.
        /// </summary>
        private void Read(Stream theStream)
        {
            try
            {
                while (true)
                {
                    var Length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadExactly(theStream, 4), 0));
                    Receive(Serializer.Deserialize<CastMessage>(new MemoryStream(ReadExactly(theStream, Length))));
                }
            }
            catch (Exception)
            {
            }
            if (theStream == m_Stream)
            {
                Connected = false;
            }
        }

        private static byte[] ReadExactly(Stream theStream, int theCount)
        {
            var Buffer = new byte[theCount];
            for (int Offset = 0, Read; Offset < theCount; Offset += Read)
            {
                Read = theStream.Read(Buffer, Offset, theCount - Offset);
                if (Read == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return Buffer;
        }

        /// <summary>
        /// Answers the device's PING, and on a status that reports a newly running app connects to
        /// it and loads AppUrl.
        /// </summary>
        private void Receive(CastMessage theMessage)
        {
            var Payload = JObject.Parse(theMessage.PayloadUtf8);
            switch ((string)Payload["type"])
            {
                case "PING":
                    HeartbeatChannel.Write(new { type = "PONG" }, theMessage.SourceId);
                    break;

                case "RECEIVER_STATUS":
                    var App = Payload["status"]?["applications"]?.FirstOrDefault();
                    var Transport = (string)App?["transportId"];
                    var Launched = Transport != null && Transport != TransportId;
                    SessionId = (string)App?["sessionId"];
                    TransportId = Transport;
                    if (Launched)
                    {
                        ConnectionChannel.Write(new { type = "CONNECT" }, Transport);
                        if (!string.IsNullOrEmpty(AppUrl))
                        {
                            MediaChannel.LoadMedia(AppUrl, "text/html", null, "NONE", 0, null, null, null, true, 0);
                        }
                    }
                    break;
            }
        }
    }
}
