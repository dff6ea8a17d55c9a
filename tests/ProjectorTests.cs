/*
 * Exercises the Projector extension through the entry points the host uses. Controllers are found
 * by route and called by reflection, subscriptions are handed groups directly, and raised events
 * are caught through their Update handlers. Every test shares one static Projector and the Core
 * singleton. Devices, dashboards and attached handlers left by one test remain for the next, so
 * tests tell their devices apart by name and address. Cast behaviour is checked by the lines a
 * DeviceStandIn process prints on each test's own loopback address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Ext.Projector;
using MultiPlug.Ext.Projector.Models;
using MultiPlug.Extension.Core.Views;
using Newtonsoft.Json;
using TorveBex.MultiPlug.Extension.Version1.WebViews;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Core is a singleton, so every test that uses it is in this one class, and runs in turn.
    /// </summary>
    public class ProjectorTests
    {
        /// <summary>
        /// Shared by every test, so its Apps, Events and Subscriptions reflect whatever earlier
        /// tests added.
        /// </summary>
        static readonly Projector Extension = new Projector();

        /// <summary>
        /// First throws when the extension has no view of that type, which fails the test at once.
        /// </summary>
        static ViewBase View(ViewType theType)
        {
            return Extension.Apps.Value.First(v => v.Type == theType);
        }

        /// <summary>
        /// Calls a view's controller as the host does: found by its route, with its Context set; null
        /// when it has no such method.
        /// </summary>
        static Response Call(ViewBase theView, string theRoute, string theMethod, ContextPost theContext, params object[] theArgs)
        {
            // Controllers are matched on their Route attribute. If a controller without the
            // attribute comes before the match, GetCustomAttribute returns null and the .Route
            // access throws.
            var Controller = theView.Controllers.First(c => c.GetType().GetCustomAttribute<RouteAttribute>().Route == theRoute);
            Controller.Context = theContext;
            // GetMethod returns null for an unknown method name, and the null-conditional then
            // yields null instead of throwing. An exception inside the controller arrives wrapped
            // in TargetInvocationException.
            return (Response)Controller.GetType().GetMethod(theMethod)?.Invoke(Controller, theArgs);
        }

        /// <summary>
        /// A request whose query string and form both hold the pairs given as key, value, key, value...
        /// </summary>
        static ContextPost Page(params string[] thePairs)
        {
            // Pairs consecutive entries, so Page("id", "x") gives the single pair id=x. An odd
            // trailing entry is dropped by the integer division.
            var Pairs = Enumerable.Range(0, thePairs.Length / 2).Select(i => new KeyValuePair<string, string>(thePairs[2 * i], thePairs[2 * i + 1])).ToList();
            // The same list backs both QueryString and FormData, so a controller reading either
            // one sees the same pairs.
            return new ContextPost { QueryString = Pairs, FormData = Pairs, Referrer = new Uri("http://127.0.0.1:8080/settings/discovery/") };
        }

        static void Discover(string theAddress, string theName)
        {
            // Hands a discovery group straight to the first subscription whose object is a
            // CastDiscovery, with a null sender. Its pairs carry the device-description location
            // on port 8008 and the friendly name.
            Extension.Subscriptions.First(s => s.Object is CastDiscovery).Object.OnReceive(null, new Group
            {
                Id = "discovery",
                Pairs = new[] { new Pair { Type = "location", Value = "http://" + theAddress + ":8008/ssdp/device-desc.xml" }, new Pair { Type = "friendlyname", Value = theName } }
            });
        }

        static List<Group> Raised(Func<Event, bool> theEvent)
        {
            var Groups = new List<Group>();
            // Single throws unless exactly one event matches. The handler is never removed, so
            // later raises of the same event keep adding to this list.
            Extension.Events.Single(theEvent).Object.Update += (sender, e) => Groups.Add(e);
            return Groups;
        }

        static void PostDashboard(DynamicAppData theDashboard, string theSource)
        {
            Call(View(ViewType.Settings), "dashboard", "Post", Page("[d][guid]", theDashboard.Guid, "[d][name]", "Hall", "[d][localpath]", theDashboard.LocalPath,
                "[d][remotepath]", "http://", "[d][source]", theSource, "[d][subid][s1]", "sub-1", "[d][eventid][e1]", "event-1", "[d][eventdes][e1]", "Pressed"));
        }

        [Fact]
        public void DiscoveryResultAddsTheDeviceAndRaisesDiscovered()
        {
            // Matches by reference against the Discovery properties' own event object.
            var Groups = Raised(e => e == Core.Instance.Discovery.Properties.DiscoveredEvent);

            Discover("127.0.0.6", "Lounge");

            var Device = Core.Instance.ChromecastDevices.Single(d => d.Name == "Lounge");
            Assert.Equal("127.0.0.6", Device.IpAddress);
            // Pairs are flattened to type, value, type, value. A newly discovered device reports
            // autoconnect as False.
            Assert.Equal(new[] { "guid", Device.Guid, "name", "Lounge", "autoconnect", "False" }, Groups.Single().Pairs.SelectMany(p => new[] { p.Type, p.Value }));
        }

        [Fact]
        public void DiscoverySettingsPostChangesTheIdsAndRaisesTheUpdates()
        {
            bool EventsRaised = false, SubscriptionsRaised = false;
            // These handlers stay attached after the test, because the Projector is shared.
            Extension.EventsUpdated += (sender, e) => EventsRaised = true;
            Extension.SubscriptionsUpdated += (sender, e) => SubscriptionsRaised = true;
            var Settings = View(ViewType.Settings);

            // The settings arrive as the method's argument, and the context pairs are empty.
            var Answer = Call(Settings, "Discovery", "Post", Page(), new DiscoveryViewModel
            {
                DiscoverySubscription = "results",
                DeviceDiscoveredEventId = "found",
                DeviceDiscoveredEventDescription = "Found",
                StartDeviceDiscoveryEventId = "start",
                StartDeviceDiscoveryEventDescription = "Start"
            });

            Assert.True(EventsRaised && SubscriptionsRaised);
            // The answer redirects to the settings root, not back to the discovery referrer.
            Assert.Equal("http://127.0.0.1:8080/settings/", Answer.Location.ToString());
            var Shown = (DiscoveryViewModel)Call(Settings, "Discovery", "Get", Page()).Model;
            Assert.Equal(new[] { "results", "found", "Found", "start", "Start" }, new[] { Shown.DiscoverySubscription, Shown.DeviceDiscoveredEventId,
                Shown.DeviceDiscoveredEventDescription, Shown.StartDeviceDiscoveryEventId, Shown.StartDeviceDiscoveryEventDescription });
            // The new subscription id appears in the extension's Subscriptions, still bound to a
            // CastDiscovery object.
            Assert.Contains(Extension.Subscriptions, s => s.Id == "results" && s.Object is CastDiscovery);
        }

        [Fact]
        public void SettingsPostCastsThePageAndDeleteDisconnects()
        {
            using (var Device = new DeviceStandIn("127.0.0.4"))
            {
                // Discovery comes first, because the posts refer to the device by the Guid that
                // discovery gave it.
                Discover("127.0.0.4", "Kitchen");
                var Guid = Core.Instance.ChromecastDevices.Single(d => d.Name == "Kitchen").Guid;
                var Settings = View(ViewType.Settings);
                Action<string, bool> Post = (theApp, theAutoConnect) =>
                    Call(Settings, "", "Post", Page(), new ChromecastView { Guid = Guid, Name = "Kitchen", App = theApp, AutoConnect = theAutoConnect });

                // With AutoConnect true, the first post connects to receiver-0, launches the app
                // and loads the page.
                Post("http://127.0.0.1:8080/first", true);
                Device.Expect("CONNECT receiver-0");
                Device.Expect("LAUNCH 39CD2B41");
                Device.Expect("LOAD http://127.0.0.1:8080/first text/html");

                // Changing App while connected produces a LOAD of the new page.
                Post("http://127.0.0.1:8080/second", true);
                Device.Expect("LOAD http://127.0.0.1:8080/second text/html");

                // Turning AutoConnect off stops the app.
                Post("http://127.0.0.1:8080/second", false);
                Device.Expect("STOP");

                // Turning it on again connects and launches once more, with the last saved App.
                Post("http://127.0.0.1:8080/second", true);
                Device.Expect("CONNECT receiver-0");
                Device.Expect("LAUNCH 39CD2B41");
                Device.Expect("LOAD http://127.0.0.1:8080/second text/html");

                // The home model keeps the device's latest App and AutoConnect, and its log holds
                // the connection message.
                var Home = (HomeModel)Call(Settings, "", "Get", Page()).Model;
                Assert.Contains(Home.Devices, d => d.Guid == Guid && d.App == "http://127.0.0.1:8080/second" && d.AutoConnect);
                Assert.Contains("Connected to chromecast", Home.Log);

                // Deleting a connected device stops its app and removes the device from Core.
                Call(Settings, "device/delete", "Post", Page("id", Guid));
                Device.Expect("STOP");
                Assert.DoesNotContain(Core.Instance.ChromecastDevices, d => d.Guid == Guid);
            }
        }

        [Fact]
        public void DashboardIsSavedServedAndDeleted()
        {
            bool AppsRaised = false;
            Extension.AppsUpdated += (sender, e) => AppsRaised = true;
            var Settings = View(ViewType.Settings);
            // A Get without an id gives a dashboard model not yet saved, whose Guid and LocalPath
            // the posts below reuse.
            var New = (DynamicAppData)Call(Settings, "dashboard", "Get", Page()).Model;

            PostDashboard(New, "<h1>Hello</h1>");

            // The source is written to the model's LocalPath, and the eventid and eventdes row
            // becomes an extension event.
            Assert.Equal("<h1>Hello</h1>", File.ReadAllText(New.LocalPath));
            Assert.True(AppsRaised);
            Assert.Contains(Extension.Events, e => e.Id == "event-1" && e.Description == "Pressed");
            Assert.Equal("<h1>Hello</h1>", ((DynamicAppData)Call(Settings, "dashboard", "Get", Page("id", New.Guid)).Model).Source);
            // The saved dashboard becomes an app view whose Id string equals the Guid.
            var Dashboard = Extension.Apps.Value.Single(v => v.Id.ToString() == New.Guid);
            var Shown = Call(Dashboard, "", "Get", Page());
            // Template is a pair of the dashboard Guid and its source.
            Assert.Equal(new KeyValuePair<string, string>(New.Guid, "<h1>Hello</h1>"), Shown.Template);
            Assert.Equal("event-1", Shown.Events.Single().Id);
            Assert.Equal("sub-1", Shown.Subscriptions.Single().Id);

            PostDashboard(New, "<h1>Bye</h1>");
            Shown = Call(Dashboard, "", "Get", Page());
            // After a second save the template key no longer equals the Guid, while the value
            // carries the new source.
            Assert.NotEqual(New.Guid, Shown.Template.Key);
            Assert.Equal("<h1>Bye</h1>", Shown.Template.Value);

            var Elsewhere = Path.Combine(Path.GetTempPath(), New.Guid, "index.cshtml");
            // Reposts the same Guid with a LocalPath under the system temp folder, and that path
            // must stay unwritten.
            PostDashboard(new DynamicAppData { Guid = New.Guid, LocalPath = Elsewhere }, "<h1>Elsewhere</h1>");
            Assert.False(File.Exists(Elsewhere));

            // A null here means the delete controller has no Get method or its Get returns null.
            Assert.Null(Call(Settings, "dashboard/delete", "Get", Page("id", New.Guid)));
            Call(Settings, "dashboard/delete", "Post", Page("id", New.Guid));
            Assert.DoesNotContain(Core.Instance.Apps, a => a.Id.ToString() == New.Guid);
        }

        [Fact]
        public void SavedStateIsRestoredAndTheDeviceIsPairedAgainByName()
        {
            using (var Device = new DeviceStandIn("127.0.0.5"))
            {
                var Settings = View(ViewType.Settings);
                // Saves a device that was never discovered, under a new Guid, so it has no address
                // yet.
                Call(Settings, "", "Post", Page(), new ChromecastView { Guid = Guid.NewGuid().ToString(), Name = "Hall", App = "http://127.0.0.1:8080/hall", AutoConnect = true });
                var Dashboard = (DynamicAppData)Call(Settings, "dashboard", "Get", Page()).Model;
                PostDashboard(Dashboard, "<p>Hall</p>");
                // Sets the discovery subscription id to saved, which is changed below and must
                // come back through Load.
                Core.Instance.Discovery.UpdateProperties(new DiscoveryModel { DiscoverySubscription = new Subscription { Id = "saved" } });

                // Serialises Save's result into the JSON string that Load is given below.
                var Saved = JsonConvert.SerializeObject(Extension.Save());
                Core.Instance.ChromecastDevices.Clear();
                Core.Instance.Apps.Clear();
                // Clears devices and apps and changes the id, so every value asserted after Load
                // must come from the saved JSON.
                Core.Instance.Discovery.UpdateProperties(new DiscoveryModel { DiscoverySubscription = new Subscription { Id = "changed" } });
                // Load takes the JSON under the key Projector, and Initialise runs after it.
                Extension.Load(new[] { new KeyValuesJson { Key = "Projector", Values = Saved } });
                Extension.Initialise();

                var Hall = Core.Instance.ChromecastDevices.Single(d => d.Name == "Hall");
                // The restored device comes back unpaired but keeps AutoConnect.
                Assert.False(Hall.Paired());
                Assert.True(Hall.AutoConnect);
                Assert.Equal("<p>Hall</p>", File.ReadAllText(Core.Instance.Apps.Single(a => a.Id.ToString() == Dashboard.Guid).Properties.LocalPath));
                Assert.Equal("saved", Core.Instance.Discovery.Properties.DiscoverySubscription.Id);

                // Discovering the same name at an address pairs the restored device. Its stored
                // app is launched and loaded, and its IpAddress is set.
                Discover("127.0.0.5", "Hall");
                Device.Expect("LAUNCH 39CD2B41");
                Device.Expect("LOAD http://127.0.0.1:8080/hall text/html");
                Assert.Equal("127.0.0.5", Hall.IpAddress);

                // Stopping the extension stops the running app.
                Extension.Stop();
                Device.Expect("STOP");
            }
        }

        [Fact]
        public void AssetsServeThePngImagesAndNothingElse()
        {
            var Assets = View(ViewType.Assets);
            foreach (var Name in new[] { "dashboard.png", "projector.png" })
            {
                // The image name is passed as the method argument after the context, matching the
                // route's wildcard.
                var Image = Call(Assets, "images/*", "Get", Page(), Name);
                Assert.Equal("image/png", Image.MediaType);
                // Compares the leading bytes with the start of the PNG file signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Image.RawBytes.Take(4));
            }
            // A png name that is not one of the served images gives null.
            Assert.Null(Call(Assets, "images/*", "Get", Page(), "other.png"));
        }

        [Fact]
        public void TraceLogLineIsKeptAndRaised()
        {
            var Groups = Raised(e => e.Id == "Cast-TraceLog");

            // Appending a log line both keeps it in Core's log and raises it as a single log pair.
            Core.Instance.LogAppendLine("hello log");

            Assert.Contains("hello log", Core.Instance.Log);
            Assert.Contains(Groups, g => g.Id == "Cast-TraceLog" && g.Pairs.Single().Type == "log" && g.Pairs.Single().Value == "hello log");
        }

        [Fact]
        public void ButtonGroupIsRaisedAgainAsButtonOn()
        {
            var Groups = Raised(e => e.Description == "System Event: Button ON");
            var Pressed = new Group { Id = "button", Pairs = new[] { new Pair { Type = "state", Value = "on" } } };

            // The subscription with this id forwards what it receives to the Button ON event.
            // Assert.Same shows that the same Group object is passed on.
            Extension.Subscriptions.Single(s => s.Id == "7899999").Object.OnReceive(null, Pressed);

            Assert.Same(Pressed, Groups.Single());
        }

        [Fact]
        public void UnhandledExceptionGoesToTheTraceLog()
        {
            // Only the exception message needs to reach the log.
            Extension.OnUnhandledException(new UnhandledExceptionEventArgs(new InvalidOperationException("boom"), false));

            Assert.Contains("boom", Core.Instance.Log);
        }
    }
}
