/*
 * Checks pieces of the MultiPlug web-view SDK on their own. It checks how GlobalView derives its
 * title, breadcrumb and active menu flags from a Location, that a handler's Authorize follows the
 * Authorise attribute, and that a new Response has status OK.
 */
using System.Linq;
using System.Net;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Models;
using TorveBex.MultiPlug.Extension.Version1.WebViews;
using Xunit;

namespace Tests
{
    public class SdkTests
    {
        [Theory]
        [InlineData(GlobalView.Location.App, "Sensors |  App | Multiplug", "/apps/Serial-Port", "active", "")]
        [InlineData(GlobalView.Location.Settings, "Sensors Settings | Multiplug", "/settings/Serial-Port", "", "active")]
        [InlineData(GlobalView.Location.Extensions, "Sensors Extensions | Multiplug", "/extensions/Serial-Port", "", "")]
        [InlineData(GlobalView.Location.Status, "Sensors", "/status/Serial-Port", "active", "")]
        [InlineData(GlobalView.Location.Evaluation, "Welcome to Multiplug Evaluation Edition", "/evaluation/Serial-Port", "active", "")]
        public void GlobalViewTitleBreadcrumbAndMenuFollowTheLocation(GlobalView.Location theLocation, string theTitle, string theUrl, string theAppsActive, string theSettingsActive)
        {
            var View = new GlobalView("Sensors", new string[0], theLocation, null, null, "user", "machine", "/");
            // Adding one crumb after the root gives two entries. For Settings the second URL is
            // /settings/Serial-Port, so the space in the name becomes a hyphen under a location
            // prefix.
            View.BreadcrumbdAdd("Serial Port", "Serial Port");

            Assert.Equal(theTitle, View.Title);
            Assert.Equal(new[] { "/", theUrl }, View.Breadcrumb.Select(b => b.Value));
            Assert.Equal(theAppsActive, View.AppsActive);
            Assert.Equal(theSettingsActive, View.SettingsActive);
            // ExtensionsActive is derived from the location in the test itself: active only for
            // Extensions, empty otherwise.
            Assert.Equal(theLocation == GlobalView.Location.Extensions ? "active" : "", View.ExtensionsActive);
        }

        class OpenHandler : GetHandler
        {
            public override string Route { get { return "open"; } }

            public override Response Get(ContextGet theContext) { return new Response(); }
        }

        /// <summary>
        /// ClosedHandler differs from OpenHandler only by this attribute, so any difference in
        /// Authorize between them comes from the attribute.
        /// </summary>
        [Authorise]
        class ClosedHandler : OpenHandler
        {
        }

        [Fact]
        public void AuthorizeIsTrueOnlyWithAuthoriseAttribute()
        {
            Assert.False(new OpenHandler().Authorize());
            Assert.True(new ClosedHandler().Authorize());
        }

        [Fact]
        public void NewResponseIsOk()
        {
            Assert.Equal(HttpStatusCode.OK, new Response().StatusCode);
        }
    }
}
