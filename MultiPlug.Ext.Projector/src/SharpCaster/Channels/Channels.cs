/*
 * Each channel pairs a ChromeCastClient with one Cast namespace and sends JSON payloads through
 * the client's Send. MediaChannel builds LOAD requests addressed to the running app's transport.
 * YouTubeChannel only supplies its namespace.
 */
using System.Threading.Tasks;

namespace SharpCaster.Channels
{
    public interface IChromecastChannel
    {
        string Namespace { get; }
    }

    /// <summary>
    /// One namespace of a client's connection: writes JSON payloads in it.
    /// </summary>
    public class ChromecastChannel : IChromecastChannel
    {
        public ChromecastChannel(ChromeCastClient theClient, string theNamespace)
        {
            Client = theClient;
            Namespace = theNamespace;
        }

        protected ChromeCastClient Client { get; private set; }

        public string Namespace { get; private set; }

        /// <summary>
        /// The default destination is the platform receiver. Send drops the message before a
        /// connection exists or when the destination is null.
        /// </summary>
        public Task Write(object thePayload, string theDestination = ChromeCastClient.ReceiverId)
        {
            return Client.Send(Namespace, theDestination, thePayload);
        }
    }

    /// <summary>
    /// Loads media into the running receiver app.
    /// </summary>
    public class MediaChannel : ChromecastChannel
    {
        public MediaChannel(ChromeCastClient theClient) : base(theClient, "urn:x-cast:com.google.cast.media")
        {
        }

        public Task LoadMedia(string theUrl, string theContentType, object theMetadata, string theStreamType, double theDuration,
            object theCustomData, object theTracks, int[] theActiveTrackIds, bool theAutoPlay, double theCurrentTime)
        {
            // This is addressed to Client.TransportId, so it is dropped until a RECEIVER_STATUS
            // has reported a running app. Null arguments are left out of the JSON, because the
            // client serialises with NullValueHandling.Ignore. For example, Receive's call passes
            // null metadata, tracks, customData and activeTrackIds, so none of these appear.
            return Write(new
            {
                type = "LOAD",
                requestId = Client.NextRequestId(),
                media = new { contentId = theUrl, contentType = theContentType, streamType = theStreamType, duration = theDuration, metadata = theMetadata, tracks = theTracks },
                autoplay = theAutoPlay,
                currentTime = theCurrentTime,
                customData = theCustomData,
                activeTrackIds = theActiveTrackIds
            }, Client.TransportId);
        }
    }

    public class YouTubeChannel : ChromecastChannel
    {
        public const string Urn = "urn:x-cast:com.google.youtube.mdx";

        public YouTubeChannel(ChromeCastClient theClient) : base(theClient, Urn)
        {
        }
    }
}
