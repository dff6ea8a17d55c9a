/*
 * Drives ChromeCastClient against a device process that DeviceStandIn starts on its own loopback
 * address, and checks each protocol step by the line that device prints. It also checks that
 * connecting to an address where nothing listens leaves the client disconnected.
 */
using System;
using System.Threading.Tasks;
using SharpCaster;
using SharpCaster.Channels;
using SharpCaster.Controllers;
using Xunit;

namespace Tests
{
    public class CastClientTests
    {
        [Fact]
        public async Task CastsTheAppUrlThenAnotherPageAndStops()
        {
            using (var Device = new DeviceStandIn("127.0.0.2"))
            {
                var Client = new ChromeCastClient { AppUrl = "http://127.0.0.1:8080/first" };
                await Client.ConnectChromecast(new Uri("http://127.0.0.2:8008/ssdp/device-desc.xml"));
                Assert.True(Client.Connected);
                // Expect removes each line it matches, so this PONG cannot satisfy a later wait.
                Device.Expect("PONG");
                var Controller = new BaseMediaController(Client, "39CD2B41");

                await Controller.LaunchApplication();
                Device.Expect("LAUNCH 39CD2B41");
                Device.Expect("LOAD http://127.0.0.1:8080/first text/html");

                // Loads a second page through the media channel directly, not through the
                // controller, while the app launched above is still running.
                await Client.MediaChannel.LoadMedia("http://127.0.0.1:8080/second", "text/html", null, "NONE", 0, null, null, null, true, 0);
                Device.Expect("LOAD http://127.0.0.1:8080/second text/html");

                await Controller.StopApplication();
                Device.Expect("STOP");
                Assert.Equal(YouTubeChannel.Urn, Client.Channels.GetYouTubeChannel().Namespace);
            }
        }

        [Fact]
        public async Task ConnectingWhereNothingListensLeavesTheClientDisconnected()
        {
            var Client = new ChromeCastClient();
            await Client.ConnectChromecast(new Uri("http://127.0.0.3:8008/ssdp/device-desc.xml"));
            Assert.False(Client.Connected);
        }
    }
}
