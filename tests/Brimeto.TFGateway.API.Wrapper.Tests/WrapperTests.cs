/*
 * Exercises sign-in and single sign-on, the path tree, projects, layers and templates, version
 * reporting, composite id helpers, proxy calls and error reporting of TFGatewayApiWrapper against
 * the gateway the shared GatewayFixture runs. Most tests start from a signed-in wrapper the
 * fixture gives and create their own paths; the sign-in tests build a bare wrapper on the
 * fixture's BaseAddress with a new email instead. Failures go through the statically imported
 * Fails helper, whose result exposes the gateway's ApiErrorResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using Newtonsoft.Json.Linq;
using Xunit;
using static Brimeto.TFGateway.API.Wrapper.Tests.GatewayFixture;

namespace Brimeto.TFGateway.API.Wrapper.Tests
{
    using System.Threading.Tasks;

    // Sign-in, paths, projects, layers, templates, versions, ids and proxies, through the wrapper
    // against the stand-in gateway.
    public class WrapperTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture gateway;

        public WrapperTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public async Task PostLogin_SignsInCallsAsTheUser_UntilLogout()
        {
            // A bare wrapper holds no session, so its first call is refused with Unauthorized.
            var wrapper = new TFGatewayApiWrapper(gateway.BaseAddress);
            var email = gateway.NewEmail();

            await Fails(() => wrapper.GetCurrentUser(), HttpStatusCode.Unauthorized);
            var login = await wrapper.PostLogin(email, "secret");
            var current = await wrapper.GetCurrentUser();
            var user = await wrapper.GetUser(current.User.Id);
            // After logout the same wrapper is refused again until it signs in once more.
            await wrapper.PostLogout();
            await Fails(() => wrapper.GetCurrentUser(), HttpStatusCode.Unauthorized);
            // The second sign-in goes through the SecureString overload with the same password.
            var password = new SecureString();
            foreach (var c in "secret") password.AppendChar(c);
            await wrapper.PostLogin(email, password);

            Assert.True(login.Authenticated);
            Assert.Equal(email, user.Email);
            Assert.Equal(current.User.Id, (await wrapper.GetCurrentUser()).User.Id);
            // A wrong password gives Unauthorized whose error description is
            // LoginResponse.LoginFail.
            var wrong = await Fails(() => wrapper.PostLogin(email, "wrong"), HttpStatusCode.Unauthorized);
            Assert.Equal(LoginResponse.LoginFail, wrong.ApiErrorResponse.Description);
        }

        [Fact]
        public async Task SingleSignOn_CodeFromTheSignInPage_LogsInAndRefreshes()
        {
            var email = gateway.NewEmail();
            // The email is signed in once with a throwaway wrapper; the wrapper under test starts
            // signed out.
            await new TFGatewayApiWrapper(gateway.BaseAddress).PostLogin(email, "secret");
            var wrapper = new TFGatewayApiWrapper(gateway.BaseAddress);
            // Redirects are not followed, so the Location header of each sign-in or sign-out
            // answer can be read directly.
            var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

            var signInPage = await wrapper.GetRedirectToSSOLoginUri("http://127.0.0.1/back");
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["password"] = "secret" });
            var back = (await browser.PostAsync(signInPage, form)).Headers.Location.AbsoluteUri;
            // Takes everything after "code=" and unescapes it; for example ".../back?code=a%2Bb"
            // gives the code "a+b".
            var code = Uri.UnescapeDataString(back.Substring(back.IndexOf("code=") + 5));
            var entitlements = await wrapper.PostLoginWithCode(code, "http://127.0.0.1/back");
            var email1 = (await wrapper.GetCurrentUser()).User.Email;
            var refreshed = await wrapper.PostLoginRefresh(entitlements.RefreshToken);
            var email2 = (await wrapper.GetCurrentUser()).User.Email;
            var signOutPage = await wrapper.GetRedirectToSSOLogoutUri("http://127.0.0.1/out");

            Assert.StartsWith("http://127.0.0.1/back?code=", back);
            Assert.True(entitlements.Authorized);
            Assert.Equal(email, email1);
            // A refresh yields a different access token but the same signed-in user.
            Assert.NotEqual(entitlements.AccessToken, refreshed.AccessToken);
            Assert.Equal(email, email2);
            Assert.Equal("http://127.0.0.1/out", (await browser.GetAsync(signOutPage)).Headers.Location.AbsoluteUri);
            // After the refresh and sign-out, both the already used code and the earlier refresh
            // token are refused.
            await Fails(() => wrapper.PostLoginWithCode(code, "http://127.0.0.1/back"), HttpStatusCode.Unauthorized);
            await Fails(() => wrapper.PostLoginRefresh(entitlements.RefreshToken), HttpStatusCode.Unauthorized);
        }

        [Fact]
        public async Task Paths_RootAndFolderMadeInTheLocation_AreListedWithTheirParents()
        {
            var wrapper = await gateway.SignedIn();

            // Single asserts that the signed-in user sees exactly one location.
            var location = (await wrapper.ListLocationPaths()).Single();
            var root = await wrapper.CreatePath(location.Id, "Survey");
            var folder = await wrapper.CreatePath(root.Id, "North");
            var project = await wrapper.CreateProject(folder.Id, "Roads");

            Assert.Equal("location", location.Type);
            Assert.Contains(root.Id, (await wrapper.ListRootPaths(location.Id)).Select(p => p.Id));
            Assert.Contains(root.Id, (await wrapper.ListPaths()).Select(p => p.Id));
            Assert.Contains(location.Id, (await wrapper.ListPaths(locations: true)).Select(p => p.Id));
            Assert.Equal(new[] { folder.Id }, (await wrapper.ListFolderPaths(root.Id)).Select(p => p.Id));
            // The folder's only child is the project, reported with type "project".
            Assert.Equal(new[] { "project" }, (await wrapper.ListPaths(folder.Id)).Select(p => p.Type));
            var path = await wrapper.GetPath(project.Id);
            // GetPath returns the project with its chain of Parent paths filled up to the
            // location.
            Assert.Equal(new[] { "Roads", "North", "Survey", location.Name }, new[] { path, path.Parent, path.Parent.Parent, path.Parent.Parent.Parent }.Select(p => p.Name));
            // For a project inside a folder, RootPathFromId still gives the root path id, not the
            // folder's.
            Assert.Equal(root.Id, wrapper.RootPathFromId(project.Id));
        }

        [Fact]
        public async Task Projects_CreatedAndUpdated_ArchivedListedOnlyWhenAsked()
        {
            var wrapper = await gateway.SignedIn();
            var root = await wrapper.CreatePath((await wrapper.ListLocationPaths())[0].Id, "Estate");

            var kept = await wrapper.CreateProject(root.Id, "Kept", "kept one", coordinateSystemId: "cs1", bounds: new ProjectBounds { LatitudeNorth = 52.5, LongitudeWest = 4.25 });
            var old = await wrapper.CreateProject(root.Id, "Old");
            old.Name = "Old, archived";
            old.Status = (ProjectStatus)1; // ProjectStatus names only Active; any other status is archived
            var updated = await wrapper.UpdateProject(old);

            var got = await wrapper.GetProject(kept.Id);
            Assert.Equal(new object[] { "Kept", "kept one", "cs1", 52.5, 4.25 }, new object[] { got.Name, got.Description, got.CoordinateSystemId, got.Bounds.LatitudeNorth, got.Bounds.LongitudeWest });
            Assert.Equal("Old, archived", updated.Name);
            // Without includeArchived the archived Old project is left out; with it both are
            // listed in creation order.
            Assert.Equal(new[] { kept.Id }, (await wrapper.ListProjects(root.Id)).Select(p => p.Id));
            Assert.Equal(new[] { kept.Id, old.Id }, (await wrapper.ListProjects(root.Id, includeArchived: true)).Select(p => p.Id));
        }

        [Fact]
        public async Task LayersAndTemplates_LayerShowsItsTemplate_OrTheLastPublishedVersion()
        {
            var wrapper = await gateway.SignedIn();
            var root = await wrapper.CreatePath((await wrapper.ListLocationPaths())[0].Id, "Parks");
            var project = await wrapper.CreateProject(root.Id, "Trees");
            // The asserts show geometryType 1 read back as GeoGeometryType.Point.
            var model = new JObject { ["name"] = "Tree", ["geometryType"] = 1 };

            // Two templates from one model share a SeriesId with versions 1 and 2; only the first
            // is published in the project, while the layer uses the second.
            var first = await wrapper.CreateTemplate(root.Id, model);
            await wrapper.PublishTemplate(first.Id, project.Id);
            var second = await wrapper.CreateTemplate(root.Id, model);
            var layer = await wrapper.Createlayer(project.Id, "Trees", second.Id, "#00FF00");

            Assert.Equal(new[] { 1, 2 }, new[] { first.Version, second.Version });
            Assert.Equal(first.SeriesId, second.SeriesId);
            Assert.Equal(Connect.Maps.WebAPI.DTOs.Template.GeoGeometryType.Point, first.GeometryType);
            // Without the flag the layer's template has no TemplateModel; with true it carries the
            // second template's model, and getLastPublishedTemplate swaps in the first.
            Assert.Null((await wrapper.GetLayer(layer.Id)).Template.TemplateModel);
            Assert.Equal(second.Id, (await wrapper.GetLayer(layer.Id, true)).Template.Id);
            Assert.Equal("Tree", (string)(await wrapper.GetLayer(layer.Id, true)).Template.TemplateModel["name"]);
            Assert.Equal(first.Id, (await wrapper.GetLayer(layer.Id, getLastPublishedTemplate: true)).Template.Id);
            Assert.Equal(new[] { project.Id }, (await wrapper.GetTemplate(first.Id)).IsPublishedInProjectIds);
            // Listing by root shows only the newest version of the series; listing by project with
            // getLastPublishedTemplate shows the published one.
            Assert.Equal(new[] { second.Id }, (await wrapper.ListTemplates(root.Id)).Select(t => t.Id));
            Assert.Equal(new[] { first.Id }, (await wrapper.ListTemplates(projectId: project.Id, getLastPublishedTemplate: true)).Select(t => t.Id));
            Assert.Equal(new[] { layer.Id }, (await wrapper.ListLayers(root.Id)).Select(l => l.Id));
            // A freshly created project has no layers.
            Assert.Empty(await wrapper.ListLayers(projectId: (await wrapper.CreateProject(root.Id, "Other")).Id));
            Assert.Equal("#00FF00", (await wrapper.GetProject(project.Id, includeFullLayerDetails: true)).Layers.Single().GeometryColorHexRGB);
        }

        [Fact]
        public async Task Versions_ServiceAndWrapperTellTheApiVersionTheyWereBuiltWith()
        {
            var wrapper = await gateway.SignedIn();

            var service = await wrapper.GetServiceVersions();
            var own = wrapper.GetWrapperVersions();

            // The gateway reports the API version of the assembly holding Project, and the wrapper
            // reports the same API version next to its own assembly version.
            Assert.Equal(typeof(Project).Assembly.GetName().Version.ToString(), service.ApiVersion);
            Assert.Equal(service.ApiVersion, own.ApiVersion);
            Assert.Equal(typeof(TFGatewayApiWrapper).Assembly.GetName().Version.ToString(), own.ImplementationVersion);
            Assert.NotNull(service.ImplementationVersion);
        }

        [Fact]
        public void Ids_CompositeIdsSplitIntoLocationConnectIdAndProject_BareIdsDoNot()
        {
            var wrapper = new TFGatewayApiWrapper(gateway.BaseAddress);

            // For "eu|p1|L7" the result is [location, last part, project] = ["eu", "L7", "p1"]; a
            // two-part id repeats the project in the last slot, and a bare id gives null.
            Assert.Equal(new[] { "eu", "L7", "p1" }, wrapper.ConnectIdsFromId("eu|p1|L7", out string location, out string connectProjectId));
            Assert.Equal(new[] { "eu", "p1" }, new[] { location, connectProjectId });
            Assert.Equal(new[] { "eu", "p1", "p1" }, wrapper.ConnectIdsFromId("eu|p1", out location, out connectProjectId));
            Assert.Null(wrapper.ConnectIdsFromId("L7", out location, out connectProjectId));
            Assert.Equal("eu", wrapper.LocationFromId("eu|p1|L7"));
            Assert.Equal("eu|p1", wrapper.RootPathFromId("eu|p1|L7"));
            // A bare id has no root path and throws ArgumentException.
            Assert.Throws<ArgumentException>(() => wrapper.RootPathFromId("L7"));
            // The placeholders are filled from that same array, {1} with "L7 a" and {2} with "p1",
            // and the space is escaped to %20.
            Assert.Equal("projects/p1/layers/L7%20a", wrapper.InsertConnectIdsIntoApiMethod("eu|p1|L7 a", "projects/{2}/layers/{1}"));
            // Entries with null values are dropped, values are escaped and the string starts with
            // "?"; an empty dictionary gives an empty string.
            Assert.Equal("?q=a%20b&n=1", wrapper.BuildQueryString(new Dictionary<string, string> { ["q"] = "a b", ["none"] = null, ["n"] = "1" }));
            Assert.Equal("", wrapper.BuildQueryString(new Dictionary<string, string>()));
        }

        [Fact]
        public async Task Proxies_SendTheCallForALocationThroughTheGateway()
        {
            var wrapper = await gateway.SignedIn();
            var location = (await wrapper.ListLocationPaths())[0].Id;

            // The gateway answers each proxy call with a JSON echo of service, location, method,
            // path and any item sent, which the asserts read back.
            var connect = await wrapper.ConnectProxy<JObject>(location, HttpMethod.Get, "projects/p1/files?recursive=true");
            var connectWithItem = await wrapper.ConnectProxy<Path, JObject>(location, HttpMethod.Put, "folders/f1", new Path { Name = "F" });
            var maps = await wrapper.MapsProxy<JObject>(location, HttpMethod.Delete, "layers/L7");
            var mapsWithItem = await wrapper.MapsProxy<JObject, JObject>(location, HttpMethod.Post, "features", new JObject { ["n"] = 1 });

            Assert.Equal(new[] { "connect", location, "GET", "projects/p1/files?recursive=true" }, new[] { connect["service"], connect["location"], connect["method"], connect["apimethodandparameters"] }.Select(t => (string)t));
            Assert.Equal("F", (string)connectWithItem["item"]["name"]);
            Assert.Equal(new[] { "maps", "DELETE", "layers/L7" }, new[] { maps["service"], maps["method"], maps["apimethodandparameters"] }.Select(t => (string)t));
            Assert.Equal(1, (int)mapsWithItem["item"]["n"]);
            // An unknown location gives NotFound.
            await Fails(() => wrapper.MapsProxy<JObject>("nowhere", HttpMethod.Get, "layers"), HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task Faults_UnknownIdsAndCallsBeforeLogin_GiveTheGatewaysError()
        {
            var wrapper = await gateway.SignedIn();
            var stranger = new TFGatewayApiWrapper(gateway.BaseAddress);

            // The error for an unknown id names that id in its description and carries a non-empty
            // TrackingId.
            var unknown = await Fails(() => wrapper.GetProject("local|r0|p0"), HttpStatusCode.NotFound);
            await Fails(() => wrapper.CreatePath("local|r0", "x"), HttpStatusCode.NotFound);
            await Fails(() => wrapper.GetLayer("local|r0|l0"), HttpStatusCode.NotFound);
            // Calls from a wrapper that never signed in are refused with Unauthorized.
            await Fails(() => stranger.ListProjects(), HttpStatusCode.Unauthorized);
            await Fails(() => stranger.GetUser("u1"), HttpStatusCode.Unauthorized);

            Assert.Contains("local|r0|p0", unknown.ApiErrorResponse.Description);
            Assert.NotEqual(Guid.Empty, unknown.ApiErrorResponse.TrackingId);
        }
    }
}
