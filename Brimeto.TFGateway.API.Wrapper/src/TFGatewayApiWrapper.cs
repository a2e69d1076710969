/*
 * HTTP client of the gateway. It is created with the gateway's base address; every call sends and
 * reads JSON with lowercase names (LowercaseContractResolver), the access token of the last login
 * goes with each later call as a bearer token, and an answer other than success throws a
 * TFGatewayApiException with the ApiErrorResponse the gateway sent. Ids are the composite ids of
 * ConnectCompositeId and travel escaped in the path. Brimeto.TFGateway.API has a Task and a
 * TaskStatus of its own, so System.Threading.Tasks.Task is written in full where it is meant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimeto.TFGateway.API.Wrapper
{
    /// <summary>
    /// Each instance keeps its own HttpClient and its own token, so two wrappers logged in as
    /// different users do not affect each other; within one instance, a login or logout that
    /// completes changes the token sent by every call that starts after it. Every public call below
    /// only builds a relative path, an optional query and an optional body, then hands them to Send
    /// or SendRaw.
    /// </summary>
    public class TFGatewayApiWrapper : ITFGatewayApiWrapper
    {
        /// <summary>
        /// Static and shared by all instances; the same settings serialize request bodies and read
        /// both successful answers and error answers, so property names are mapped the same way in
        /// both directions.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new LowercaseContractResolver()
        };

        /// <summary>
        /// Created once per instance in the constructor; every relative path in the calls below is
        /// resolved against its BaseAddress.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// Null until a login succeeds. Only PostLogin, PostLoginWithCode and PostLoginRefresh set
        /// it, and only when the answer says authenticated or authorized; PostLogout clears it;
        /// SendRaw reads it for each request.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// The base address is the gateway's root, such as http://127.0.0.1:5000/; the calls are
        /// relative to it.
        /// </summary>
        public TFGatewayApiWrapper(Uri baseAddress)
        {
            var root = baseAddress.AbsoluteUri.EndsWith("/") ? baseAddress : new Uri(baseAddress.AbsoluteUri + "/");
            httpClient = new HttpClient { BaseAddress = root };
        }

        public async Task<LoginResponse> PostLogin(string email, string password, string product = null)
        {
            // A non-success status throws from Send before the token is touched, so a rejected
            // login keeps whatever token an earlier login left.
            var response = await Send<LoginResponse>(HttpMethod.Post, "login", new { Email = email, Password = password, Product = product }).ConfigureAwait(false);
            // An answer that arrives but is not Authenticated also leaves the earlier token in
            // place, so later calls still go out with the previous session's token.
            if (response != null && response.Authenticated) accessToken = response.AccessToken;
            return response;
        }

        public Task<LoginResponse> PostLogin(string email, SecureString password, string product = null)
        {
            // NetworkCredential turns the SecureString into a plain string so that this overload
            // shares the string overload's request and token handling.
            return PostLogin(email, new NetworkCredential(string.Empty, password).Password, product);
        }

        public Task<string> GetRedirectToSSOLoginUri(string redirectFromSSOLoginUri)
        {
            // Send deserializes the answer as T, so the gateway must return a JSON string literal
            // here; an empty answer gives null. A null redirect leaves the query out entirely,
            // giving just "login/sso".
            return Send<string>(HttpMethod.Get, "login/sso" + Query("redirecturi", redirectFromSSOLoginUri));
        }

        public async Task<Entitlements> PostLoginWithCode(string authorizationCode, string redirectFromSSOLoginUri, string product = null)
        {
            var entitlements = await Send<Entitlements>(HttpMethod.Post, "login/code", new { Code = authorizationCode, RedirectUri = redirectFromSSOLoginUri, Product = product }).ConfigureAwait(false);
            // Same rule as PostLogin, keyed on Authorized instead of Authenticated.
            if (entitlements != null && entitlements.Authorized) accessToken = entitlements.AccessToken;
            return entitlements;
        }

        public async Task<Entitlements> PostLoginRefresh(string refreshToken, string product = null)
        {
            var entitlements = await Send<Entitlements>(HttpMethod.Post, "login/refresh", new { RefreshToken = refreshToken, Product = product }).ConfigureAwait(false);
            // A refresh that is answered but not authorized keeps the previous access token.
            if (entitlements != null && entitlements.Authorized) accessToken = entitlements.AccessToken;
            return entitlements;
        }

        public async System.Threading.Tasks.Task PostLogout()
        {
            // The answer body, if any, is parsed as a JToken and discarded.
            await Send<JToken>(HttpMethod.Post, "logout").ConfigureAwait(false);
            // Cleared only after the logout call succeeds; if Send throws, the old token remains
            // and is still sent on later calls.
            accessToken = null;
        }

        public Task<string> GetRedirectToSSOLogoutUri(string redirectFromSSOLogoutUri)
        {
            return Send<string>(HttpMethod.Get, "logout/sso" + Query("redirecturi", redirectFromSSOLogoutUri));
        }

        public Task<UserResponse> GetCurrentUser()
        {
            return Send<UserResponse>(HttpMethod.Get, "users/current");
        }

        public Task<User> GetUser(string id)
        {
            // Escape turns a composite id such as "eu|p1" into "eu%7Cp1", so the '|' cannot be
            // taken as part of the path; a null id throws ArgumentNullException from
            // Uri.EscapeDataString before any request is sent.
            return Send<User>(HttpMethod.Get, "users/" + Escape(id));
        }

        public Task<List<Path>> ListLocationPaths()
        {
            return Send<List<Path>>(HttpMethod.Get, "paths/locations");
        }

        public Task<List<Path>> ListRootPaths(string locationPathId = null)
        {
            // With no location the path is just "paths/roots"; with "eu" it is
            // "paths/roots?location=eu".
            return Send<List<Path>>(HttpMethod.Get, "paths/roots" + Query("location", locationPathId));
        }

        public Task<List<Path>> ListFolderPaths(string parentPathId)
        {
            return Send<List<Path>>(HttpMethod.Get, "paths/" + Escape(parentPathId) + "/folders");
        }

        public Task<List<Path>> ListPaths(string parentPathId = null, bool locations = false)
        {
            // Flag drops a false value, so ListPaths() sends "paths" and ListPaths(null, true)
            // sends "paths?locations=true".
            return Send<List<Path>>(HttpMethod.Get, "paths" + Query("parent", parentPathId, "locations", Flag(locations)));
        }

        public Task<Path> GetPath(string id)
        {
            return Send<Path>(HttpMethod.Get, "paths/" + Escape(id));
        }

        public Task<Path> CreatePath(string parentPathId, string name, string description = "", string tagLabel = null)
        {
            // The empty default description is not null, so it is still sent in the body; only
            // null is treated as absent.
            return Send<Path>(HttpMethod.Post, "paths", new { ParentPathId = parentPathId, Name = name, Description = description, TagLabel = tagLabel });
        }

        public Task<List<Project>> ListProjects(string rootPathId = null, bool includeArchived = false)
        {
            return Send<List<Project>>(HttpMethod.Get, "projects" + Query("rootpathid", rootPathId, "includearchived", Flag(includeArchived)));
        }

        public Task<Project> GetProject(string projectId, bool includeFullLayerDetails = false, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false, bool includePostprocessingConfiguration = false)
        {
            // With all four flags false no query is added, giving "projects/{escaped id}" alone;
            // each flag that is true adds "name=true".
            return Send<Project>(HttpMethod.Get, "projects/" + Escape(projectId) + Query("includefulllayerdetails", Flag(includeFullLayerDetails), "includefulltemplatedetails", Flag(includeFullTemplateDetails), "getlastpublishedtemplate", Flag(getLastPublishedTemplate), "includepostprocessingconfiguration", Flag(includePostprocessingConfiguration)));
        }

        public Task<Project> CreateProject(string parentPathId, string name, string description = "", string tagLabel = null, string coordinateSystemId = null, ProjectBounds bounds = null, string tectonicPlate = null)
        {
            return Send<Project>(HttpMethod.Post, "projects", new { ParentPathId = parentPathId, Name = name, Description = description, TagLabel = tagLabel, CoordinateSystemId = coordinateSystemId, Bounds = bounds, TectonicPlate = tectonicPlate });
        }

        public Task<Project> UpdateProject(Project project)
        {
            // The path comes from project.Id and the whole project goes as the body; a null
            // project or a null Id throws before the request.
            return Send<Project>(HttpMethod.Put, "projects/" + Escape(project.Id), project);
        }

        public Task<List<Layer>> ListLayers(string rootPathId = null, string projectId = null, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false)
        {
            return Send<List<Layer>>(HttpMethod.Get, "layers" + Query("rootpathid", rootPathId, "projectid", projectId, "includefulltemplatedetails", Flag(includeFullTemplateDetails), "getlastpublishedtemplate", Flag(getLastPublishedTemplate)));
        }

        public Task<Layer> GetLayer(string layerId, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false)
        {
            return Send<Layer>(HttpMethod.Get, "layers/" + Escape(layerId) + Query("includefulltemplatedetails", Flag(includeFullTemplateDetails), "getlastpublishedtemplate", Flag(getLastPublishedTemplate)));
        }

        public Task<Layer> Createlayer(string projectId, string layerName, string templateId, string colorHexRGB)
        {
            return Send<Layer>(HttpMethod.Post, "layers", new { ProjectId = projectId, Name = layerName, TemplateId = templateId, GeometryColorHexRGB = colorHexRGB });
        }

        public Task<List<Template>> ListTemplates(string rootPathId = null, string projectId = null, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false)
        {
            return Send<List<Template>>(HttpMethod.Get, "templates" + Query("rootpathid", rootPathId, "projectid", projectId, "includefulltemplatedetails", Flag(includeFullTemplateDetails), "getlastpublishedtemplate", Flag(getLastPublishedTemplate)));
        }

        public Task<Template> GetTemplate(string templateId, bool includeFullTemplateDetails = false)
        {
            return Send<Template>(HttpMethod.Get, "templates/" + Escape(templateId) + Query("includefulltemplatedetails", Flag(includeFullTemplateDetails)));
        }

        public Task<Template> CreateTemplate(string rootPathId, JObject templateModel)
        {
            return Send<Template>(HttpMethod.Post, "templates", new { RootPathId = rootPathId, TemplateModel = templateModel });
        }

        public System.Threading.Tasks.Task PublishTemplate(string id, string projectId = null)
        {
            // No body is passed, so this POST goes out with no content and no content type.
            return Send<JToken>(HttpMethod.Post, "templates/" + Escape(id) + "/publish" + Query("projectid", projectId));
        }

        public Task<Tasks> ListTasks(string projectId, bool includeForms = false, bool getOnlyActiveTasks = false, bool getOnlyAssignedTasks = false, uint? pageSize = null, string pageToken = null)
        {
            // pageSize and pageToken are left out when null; the token is escaped as a query
            // value.
            return Send<Tasks>(HttpMethod.Get, "projects/" + Escape(projectId) + "/tasks" + Query("includeforms", Flag(includeForms), "activeonly", Flag(getOnlyActiveTasks), "assignedonly", Flag(getOnlyAssignedTasks), "pagesize", pageSize?.ToString(), "pagetoken", pageToken));
        }

        public Task<Task> GetTask(string taskId, bool includeForms = false)
        {
            return Send<Task>(HttpMethod.Get, "tasks/" + Escape(taskId) + Query("includeforms", Flag(includeForms)));
        }

        public Task<Task> CreateTask(string projectId, Task task, bool includeFormDetails = false)
        {
            return Send<Task>(HttpMethod.Post, "projects/" + Escape(projectId) + "/tasks" + Query("includeformdetails", Flag(includeFormDetails)), task);
        }

        public Task<Task> UpdateTaskAssignees(string id, TaskAssignee[] assignees)
        {
            // The assignees array is serialized as a JSON array at the top level of the body.
            return Send<Task>(HttpMethod.Put, "tasks/" + Escape(id) + "/assignees", assignees);
        }

        public Task<Task> UpdateTaskStatus(string id, TaskStatus status)
        {
            // The status is wrapped in an object so that the body is {"status": ...} under the
            // lowercase naming rather than a bare value.
            return Send<Task>(HttpMethod.Put, "tasks/" + Escape(id) + "/status", new { Status = status });
        }

        public System.Threading.Tasks.Task DeleteTask(string id)
        {
            // DELETE carries no body; any answer body is parsed and then discarded, and only a
            // failing status is reported, as a TFGatewayApiException.
            return Send<JToken>(HttpMethod.Delete, "tasks/" + Escape(id));
        }

        public Task<Versions> GetServiceVersions()
        {
            return Send<Versions>(HttpMethod.Get, "versions");
        }

        /// <summary>
        /// The versions of the API types this wrapper was built with and of the wrapper itself.
        /// </summary>
        public Versions GetWrapperVersions()
        {
            // No request is made; both values come from assembly metadata, so this works before
            // any login.
            return new Versions
            {
                ApiVersion = typeof(Project).Assembly.GetName().Version.ToString(),
                ImplementationVersion = typeof(TFGatewayApiWrapper).Assembly.GetName().Version.ToString()
            };
        }

        public Task<Sessions> ListSessionsForProject(string projectId, bool onlyNotInJob = false, bool markAsDownloaded = true, bool includeAlreadyDownloaded = false, bool onlyPostprocessable = false, DateTime? fromTimestampUtc = null, bool includeSmallSessionDetails = true, int pageSize = 50, string pageToken = null)
        {
            // markAsDownloaded and includeSmallSessionDetails default to true, so they go through
            // Bool and a false value is sent explicitly as "false"; with Flag, false would simply
            // vanish from the query. pageSize is always sent, "pagesize=50" by default.
            return Send<Sessions>(HttpMethod.Get, "projects/" + Escape(projectId) + "/sessions" + Query("onlynotinjob", Flag(onlyNotInJob), "markasdownloaded", Bool(markAsDownloaded), "includealreadydownloaded", Flag(includeAlreadyDownloaded), "onlypostprocessable", Flag(onlyPostprocessable), "fromtimestamputc", Time(fromTimestampUtc), "includesmallsessiondetails", Bool(includeSmallSessionDetails), "pagesize", pageSize.ToString(), "pagetoken", pageToken));
        }

        public Task<Sessions> ListSessionsForTask(string taskId, bool markAsDownloaded = true, bool includeAlreadyDownloaded = false, bool onlyPostprocessable = false, DateTime? fromTimestampUtc = null, bool includeSmallSessionDetails = true, int pageSize = 50, string pageToken = null)
        {
            // Same query rules as ListSessionsForProject, without the onlynotinjob filter.
            return Send<Sessions>(HttpMethod.Get, "tasks/" + Escape(taskId) + "/sessions" + Query("markasdownloaded", Bool(markAsDownloaded), "includealreadydownloaded", Flag(includeAlreadyDownloaded), "onlypostprocessable", Flag(onlyPostprocessable), "fromtimestamputc", Time(fromTimestampUtc), "includesmallsessiondetails", Bool(includeSmallSessionDetails), "pagesize", pageSize.ToString(), "pagetoken", pageToken));
        }

        public System.Threading.Tasks.Task MarkSessionsAsDownloaded(string[] compositeDexSessionIds, bool markAsNotDownloaded = false)
        {
            // The ids go in the body, not the path, so they are not escaped here.
            return Send<JToken>(HttpMethod.Post, "sessions/downloaded", new { Ids = compositeDexSessionIds, MarkAsNotDownloaded = markAsNotDownloaded });
        }

        public Task<Session> GetSessionDetail(string sessionId)
        {
            return Send<Session>(HttpMethod.Get, "sessions/" + Escape(sessionId));
        }

        public System.Threading.Tasks.Task DeleteSession(string sessionId)
        {
            return Send<JToken>(HttpMethod.Delete, "sessions/" + Escape(sessionId));
        }

        public async Task<System.IO.Stream> GetSessionGnssData(string sessionId)
        {
            // SendRaw is used instead of Send so that the body is read as raw bytes rather than
            // parsed as JSON.
            using (var response = await SendRaw(HttpMethod.Get, "sessions/" + Escape(sessionId) + "/data", null).ConfigureAwait(false))
            {
                // The whole body is copied into a MemoryStream before the response is disposed, so
                // the returned stream stays readable afterwards and starts at position 0.
                return new System.IO.MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            }
        }

        public Task<Forms> ListForms(string rootPathId, string projectId, string layerId, string taskId, string postprocessedStatus = null, bool? downloaded = null, bool? integrated = null, DateTime? collectedAfterUtc = null, DateTime? collectedBeforeUtc = null, string overlaps = null, uint? pageSize = null, string pageToken = null)
        {
            // The nullable bools use three states: null leaves the parameter out, while true or
            // false is sent as "true" or "false". The two times go through Time, and a null one is
            // left out.
            return Send<Forms>(HttpMethod.Get, "forms" + Query("rootpathid", rootPathId, "projectid", projectId, "layerid", layerId, "taskid", taskId, "postprocessedstatus", postprocessedStatus, "downloaded", downloaded.HasValue ? Bool(downloaded.Value) : null, "integrated", integrated.HasValue ? Bool(integrated.Value) : null, "collectedafterutc", Time(collectedAfterUtc), "collectedbeforeutc", Time(collectedBeforeUtc), "overlaps", overlaps, "pagesize", pageSize?.ToString(), "pagetoken", pageToken));
        }

        public Task<List<Form>> GetFormsById(string rootPathId, string[] ids)
        {
            // A POST is used for a lookup so that the ids travel in the body rather than in a long
            // query.
            return Send<List<Form>>(HttpMethod.Post, "forms/byid", new { RootPathId = rootPathId, Ids = ids });
        }

        public Task<string> UpdateForms(string projectId, Form[] forms, bool updatePostprocessedForm = true, bool setIntegrationId = false, bool setDownloaded = false)
        {
            // updatePostprocessedForm defaults to true and is sent through Bool; the other two
            // flags are sent only when true. The answer is parsed as a JSON string.
            return Send<string>(HttpMethod.Put, "projects/" + Escape(projectId) + "/forms" + Query("updatepostprocessedform", Bool(updatePostprocessedForm), "setintegrationid", Flag(setIntegrationId), "setdownloaded", Flag(setDownloaded)), forms);
        }

        public Task<UpdateFormsStatus> GetUpdateFormsStatus(string updateFormsTransactionId)
        {
            return Send<UpdateFormsStatus>(HttpMethod.Get, "forms/updates/" + Escape(updateFormsTransactionId));
        }

        public Task<string> ImportForms(string projectId, Form[] forms, bool failIfUpdatedFormsNotDownloaded = true)
        {
            // failIfUpdatedFormsNotDownloaded defaults to true and is therefore always sent
            // explicitly.
            return Send<string>(HttpMethod.Post, "projects/" + Escape(projectId) + "/forms/import" + Query("failifupdatedformsnotdownloaded", Bool(failIfUpdatedFormsNotDownloaded)), forms);
        }

        public Task<UpdateFormsStatus> GetImportFormsStatus(string importFormsTransactionId)
        {
            return Send<UpdateFormsStatus>(HttpMethod.Get, "forms/imports/" + Escape(importFormsTransactionId));
        }

        public Task<List<RealtimeConfiguration>> ListRealtimeConfigurations(string rootPathId)
        {
            return Send<List<RealtimeConfiguration>>(HttpMethod.Get, "rootpaths/" + Escape(rootPathId) + "/realtimeconfigurations");
        }

        public Task<RealtimeConfiguration> GetRealtimeConfiguration(string id)
        {
            return Send<RealtimeConfiguration>(HttpMethod.Get, "realtimeconfigurations/" + Escape(id));
        }

        public Task<RealtimeConfiguration> CreateRealtimeConfiguration(string rootPathId, RealtimeConfiguration realtimeConfiguration)
        {
            return Send<RealtimeConfiguration>(HttpMethod.Post, "rootpaths/" + Escape(rootPathId) + "/realtimeconfigurations", realtimeConfiguration);
        }

        public Task<RealtimeConfiguration> UpdateRealtimeConfiguration(RealtimeConfiguration realtimeConfiguration)
        {
            // As with UpdateProject, the path id is taken from the object that is sent as the
            // body.
            return Send<RealtimeConfiguration>(HttpMethod.Put, "realtimeconfigurations/" + Escape(realtimeConfiguration.Id), realtimeConfiguration);
        }

        public System.Threading.Tasks.Task DeleteRealtimeConfiguration(string id)
        {
            return Send<JToken>(HttpMethod.Delete, "realtimeconfigurations/" + Escape(id));
        }

        public Task<List<PostprocessingConfiguration>> ListPostprocessingConfigurations(string rootPathId)
        {
            return Send<List<PostprocessingConfiguration>>(HttpMethod.Get, "rootpaths/" + Escape(rootPathId) + "/postprocessingconfigurations");
        }

        public Task<PostprocessingConfiguration> GetPostprocessingConfiguration(string id, bool defaultIfNotFound = false)
        {
            // The flag is sent only when true, so by default the query is empty.
            return Send<PostprocessingConfiguration>(HttpMethod.Get, "postprocessingconfigurations/" + Escape(id) + Query("defaultifnotfound", Flag(defaultIfNotFound)));
        }

        public Task<PostprocessingConfiguration> CreatePostprocessingConfigurationForRootPath(string rootPathId, PostprocessingConfiguration postprocessingConfiguration)
        {
            return Send<PostprocessingConfiguration>(HttpMethod.Post, "rootpaths/" + Escape(rootPathId) + "/postprocessingconfigurations", postprocessingConfiguration);
        }

        public Task<PostprocessingConfiguration> CreatePostprocessingConfigurationForProject(string projectId, PostprocessingConfiguration postprocessingConfiguration)
        {
            return Send<PostprocessingConfiguration>(HttpMethod.Post, "projects/" + Escape(projectId) + "/postprocessingconfiguration", postprocessingConfiguration);
        }

        public Task<PostprocessingConfiguration> UpdatePostprocessingConfiguration(PostprocessingConfiguration postprocessingConfiguration)
        {
            return Send<PostprocessingConfiguration>(HttpMethod.Put, "postprocessingconfigurations/" + Escape(postprocessingConfiguration.Id), postprocessingConfiguration);
        }

        public System.Threading.Tasks.Task DeletePostprocessingConfiguration(string id)
        {
            return Send<JToken>(HttpMethod.Delete, "postprocessingconfigurations/" + Escape(id));
        }

        public System.Threading.Tasks.Task UpdateResourceCategory(UpdateResourceCategory updateResourceCategory)
        {
            // The path has no id; which resource is meant travels inside the body.
            return Send<JToken>(HttpMethod.Put, "resources/category", updateResourceCategory);
        }

        /// <summary>
        /// Returns [location, connect id, connect project id] for a composite id of two or three
        /// parts; for two parts ("eu|p1") the connect id is the project id itself. Any other id
        /// gives null, with both outs null.
        /// </summary>
        public string[] ConnectIdsFromId(string id, out string location, out string connectProjectId)
        {
            // location is the only out value checked below: it is null exactly when the id was not
            // recognized.
            var connectId = ConnectCompositeId.ConnectIdFromConnectCompositeId(id, out location, out connectProjectId);
            if (location == null) return null;
            // For "eu|p1" connectId comes back null, so the result is ["eu", "p1", "p1"].
            return new[] { location, connectId ?? connectProjectId, connectProjectId };
        }

        /// <summary>
        /// The first part of the id: a location path's id is the location alone.
        /// </summary>
        public string LocationFromId(string id)
        {
            // The project part is discarded; only the leading location is returned.
            ConnectCompositeId.OptionalConnectIdsFromConnectCompositeId(id, out string location, out string projectId);
            return location;
        }

        public string RootPathFromId(string id)
        {
            ConnectCompositeId.OptionalConnectIdsFromConnectCompositeId(id, out string location, out string projectId);
            // Both parts must be non-empty; otherwise an ArgumentException that names the id is
            // thrown and no id is built.
            if (string.IsNullOrEmpty(location) || string.IsNullOrEmpty(projectId))
                throw new ArgumentException("The root path cannot be told from the id '" + id + "'", nameof(id));
            // The id is rebuilt from the location and project id alone, so any further part of the
            // input is dropped from the root path id.
            return ConnectCompositeId.ConnectCompositeIdFromProjectId(location, projectId);
        }

        /// <summary>
        /// Formats the api method with the ids of ConnectIdsFromId: {0} the location, {1} the
        /// connect id and {2} the connect project id, each escaped for a URI; for example
        /// "projects/{2}/folders/{1}".
        /// </summary>
        public string InsertConnectIdsIntoApiMethod(string id, string apiMethodFormat)
        {
            var ids = ConnectIdsFromId(id, out string location, out string connectProjectId);
            if (ids == null) throw new ArgumentException("'" + id + "' is not a connect id", nameof(id));
            // Each id is escaped before formatting. For "eu|p1" the ids are ["eu", "p1", "p1"], so
            // "projects/{2}/folders/{1}" becomes "projects/p1/folders/p1"; a placeholder above {2}
            // throws FormatException.
            return string.Format(apiMethodFormat, ids.Select(Uri.EscapeDataString).ToArray<object>());
        }

        /// <summary>
        /// "?a=1&amp;b=x%20y" with each key and value escaped; parameters whose value is null are
        /// left out, and no parameter gives an empty string.
        /// </summary>
        public string BuildQueryString(Dictionary<string, string> parameters)
        {
            // Only null values are dropped; an empty string is kept, so {"a": ""} gives "?a=".
            // Pairs appear in the dictionary's enumeration order.
            var pairs = parameters.Where(p => p.Value != null).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).ToArray();
            return pairs.Length == 0 ? string.Empty : "?" + string.Join("&", pairs);
        }

        public Task<TResponse> ConnectProxy<TResponse>(string location, HttpMethod method, string apiMethodAndParameters)
        {
            // Only the location is escaped here; apiMethodAndParameters is appended as given, so
            // the caller must escape it, for example with InsertConnectIdsIntoApiMethod and
            // BuildQueryString. With "eu" and "projects/p1" the path is
            // "proxy/connect/eu/projects/p1".
            return Send<TResponse>(method, "proxy/connect/" + Escape(location) + "/" + apiMethodAndParameters);
        }

        public Task<TResponse> ConnectProxy<T, TResponse>(string location, HttpMethod method, string apiMethodAndParameters, T item)
        {
            // The item becomes the JSON body; a null item means no body at all, because SendRaw
            // skips null.
            return Send<TResponse>(method, "proxy/connect/" + Escape(location) + "/" + apiMethodAndParameters, item);
        }

        public Task<TResponse> MapsProxy<TResponse>(string location, HttpMethod method, string apiMethodAndParameters)
        {
            // Same path rule as ConnectProxy, under "proxy/maps/".
            return Send<TResponse>(method, "proxy/maps/" + Escape(location) + "/" + apiMethodAndParameters);
        }

        public Task<TResponse> MapsProxy<T, TResponse>(string location, HttpMethod method, string apiMethodAndParameters, T item)
        {
            return Send<TResponse>(method, "proxy/maps/" + Escape(location) + "/" + apiMethodAndParameters, item);
        }

        private static string Escape(string id)
        {
            // Used for every id and location placed in a path; unreserved characters pass through,
            // others such as '|' or '/' become percent escapes.
            return Uri.EscapeDataString(id);
        }

        /// <summary>
        /// A flag that is false by default is sent only when it is true.
        /// </summary>
        private static string Flag(bool value)
        {
            // Works with Query, which drops null values, so a false flag never reaches the URI.
            return value ? "true" : null;
        }

        private static string Bool(bool value)
        {
            // For parameters whose default is true, or that are nullable, so that false must still
            // be sent.
            return value ? "true" : "false";
        }

        /// <summary>
        /// A time given without a kind is taken as UTC, as the parameters' names say.
        /// </summary>
        private static string Time(DateTime? value)
        {
            if (value == null) return null;
            // A Local time is converted to UTC; an Unspecified time is relabelled as UTC without
            // shifting its clock value; a Utc time is kept as it is.
            var utc = value.Value.Kind == DateTimeKind.Local ? value.Value.ToUniversalTime() : DateTime.SpecifyKind(value.Value, DateTimeKind.Utc);
            // With a Utc kind the round-trip "o" format ends in "Z", so the gateway always
            // receives an explicit UTC time.
            return utc.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pairs of name and value, as BuildQueryString writes them.
        /// </summary>
        private string Query(params string[] namesAndValues)
        {
            var parameters = new Dictionary<string, string>();
            // A trailing name with no value is ignored, and a repeated name keeps its last value,
            // so Query("a", "1", "b") gives "?a=1".
            for (var i = 0; i + 1 < namesAndValues.Length; i += 2) parameters[namesAndValues[i]] = namesAndValues[i + 1];
            return BuildQueryString(parameters);
        }

        /// <summary>
        /// Sends the call with the body as JSON, if any, and the access token, if any; reads the
        /// answer as T, or default(T) when it has no content.
        /// </summary>
        private async Task<T> Send<T>(HttpMethod method, string relativeUri, object body = null)
        {
            // SendRaw has already thrown on failure, so this only ever sees a successful response,
            // which the using then disposes.
            using (var response = await SendRaw(method, relativeUri, body).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty body gives default(T), which is null for every reference type used
                // here; a JSON "null" body also gives null.
                return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text, JsonSettings);
            }
        }

        private async Task<HttpResponseMessage> SendRaw(HttpMethod method, string relativeUri, object body)
        {
            using (var request = new HttpRequestMessage(method, relativeUri))
            {
                // The header is set on each request, not on the HttpClient, so a token change
                // affects only requests built after it.
                if (accessToken != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                // The body is serialized with the shared settings as UTF-8 JSON; with no body the
                // request has no content.
                if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                // On success the response is returned undisposed, so ownership passes to the
                // caller, which Send and GetSessionGnssData both dispose.
                if (response.IsSuccessStatusCode) return response;

                using (response)
                {
                    // The failing response's body is read before the response is disposed, so its
                    // text can become the error.
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    ApiErrorResponse error = null;
                    try
                    {
                        // An empty body gives a null error; a body that is not JSON, such as an
                        // HTML error page, throws JsonException and is caught below.
                        error = JsonConvert.DeserializeObject<ApiErrorResponse>(text, JsonSettings);
                    }
                    catch (JsonException)
                    {
                        // An answer that is not an error response leaves the error null.
                    }
                    // The status is always kept; a null error only means the exception message has
                    // no description.
                    throw new TFGatewayApiException(response.StatusCode, error);
                }
            }
        }
    }
}
