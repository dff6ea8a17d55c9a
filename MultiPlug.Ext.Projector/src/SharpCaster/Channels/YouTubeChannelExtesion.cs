/*
 * Returns the channel whose Namespace equals YouTubeChannel.Urn; First throws when none exists,
 * and the cast throws if its type differs.
 */
using System.Collections.Generic;
using System.Linq;

namespace SharpCaster.Channels
{
    public static class YouTubeChannelExtesion
    {
        public static YouTubeChannel GetYouTubeChannel(this IEnumerable<IChromecastChannel> channels)
        {
            return (YouTubeChannel)channels.First(x => x.Namespace == YouTubeChannel.Urn);
        }
    }

}
