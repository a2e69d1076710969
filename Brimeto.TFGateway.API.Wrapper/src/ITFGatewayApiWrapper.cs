/*
 * Declares the contract for a client of a gateway service, covering four areas. The first is
 * sign-in by password or authorization code, plus token refresh and sign-out. The second is
 * reading and changing paths, projects, layers, templates, tasks, sessions, forms, configurations
 * and users. The third is id parsing and query-string helpers. The last is generic proxy calls
 * that take a location, an HTTP method and a method-and-parameters string. Calls that reach the
 * service return System.Threading.Tasks results. The id and query-string helpers and
 * GetWrapperVersions are synchronous.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimeto.TFGateway.API.Wrapper
{
    /// <summary>
    /// Defines the functionality of the <see cref="TFGatewayApiWrapper"/>
    /// </summary>
    public interface ITFGatewayApiWrapper
    {
        /// <summary>
        /// Password sign-in. The optional product is null when omitted and returns a LoginResponse
        /// rather than the Entitlements returned by the code and refresh flows.
        /// </summary>
        Task<LoginResponse> PostLogin(string email, string password, string product = null);

        /// <summary>
        /// Same call as the string overload, but the password is passed as a SecureString.
        /// </summary>
        Task<LoginResponse> PostLogin(string email, SecureString password, string product = null);

        Task<string> GetRedirectToSSOLoginUri(string redirectFromSSOLoginUri);

        /// <summary>
        /// Takes the authorization code together with the same redirect URI that was given to
        /// GetRedirectToSSOLoginUri, and returns Entitlements.
        /// </summary>
        Task<Entitlements> PostLoginWithCode(string authorizationCode, string redirectFromSSOLoginUri, string product = null);

        Task<Entitlements> PostLoginRefresh(string refreshToken, string product = null);

        /// <summary>
        /// The non-generic return is written fully qualified. A type named Task declared in this
        /// namespace would otherwise take precedence over the using directive. Task&lt;T&gt; is
        /// unaffected because its generic arity differs.
        /// </summary>
        System.Threading.Tasks.Task PostLogout();

        Task<string> GetRedirectToSSOLogoutUri(string redirectFromSSOLogoutUri);

        Task<UserResponse> GetCurrentUser();

        Task<List<Path>> ListLocationPaths();

        Task<List<Path>> ListRootPaths(string locationPathId = null);

        Task<List<Path>> ListFolderPaths(string parentPathId);

        /// <summary>
        /// Both arguments are optional. With no arguments, parentPathId is null and locations is
        /// false.
        /// </summary>
        Task<List<Path>> ListPaths(string parentPathId = null, bool locations = false);

        Task<Path> GetPath(string id);

        Task<Path> CreatePath(string parentPathId, string name, string description = "", string tagLabel = null);

        Task<List<Project>> ListProjects(string rootPathId = null, bool includeArchived = false);

        /// <summary>
        /// Every include and get flag defaults to false, so a bare call passes only the project id.
        /// </summary>
        Task<Project> GetProject(string projectId, bool includeFullLayerDetails = false, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false, bool includePostprocessingConfiguration = false);

        Task<Project> CreateProject(string parentPathId, string name, string description = "", string tagLabel = null, string coordinateSystemId = null, ProjectBounds bounds = null, string tectonicPlate = null);

        Task<Project> UpdateProject(Project project);

        Task<List<Layer>> ListLayers(string rootPathId = null, string projectId = null, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false);

        Task<Layer> GetLayer(string layerId, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false);

        Task<Layer> Createlayer(string projectId, string layerName, string templateId, string colorHexRGB);

        Task<List<Template>> ListTemplates(string rootPathId = null, string projectId = null, bool includeFullTemplateDetails = false, bool getLastPublishedTemplate = false);

        Task<Template> GetTemplate(string templateId, bool includeFullTemplateDetails = false);

        /// <summary>
        /// The template body is taken as a raw JObject rather than a typed model, so its shape is
        /// not checked by the compiler.
        /// </summary>
        Task<Template> CreateTemplate(string rootPathId, JObject templateModel);

        System.Threading.Tasks.Task PublishTemplate(string id, string projectId = null);

        /// <summary>
        /// Paged listing. Here pageSize is a nullable uint defaulting to null, while the session
        /// listings use an int defaulting to 50.
        /// </summary>
        Task<Tasks> ListTasks(string projectId, bool includeForms = false, bool getOnlyActiveTasks = false, bool getOnlyAssignedTasks = false, uint? pageSize = null, string pageToken = null);

        /// <summary>
        /// The generic return wraps the model type Task, not a nested asynchronous task.
        /// </summary>
        Task<Task> GetTask(string taskId, bool includeForms = false);

        Task<Task> CreateTask(string projectId, Task task, bool includeFormDetails = false);

        Task<Task> UpdateTaskAssignees(string id, TaskAssignee[] assignees);

        Task<Task> UpdateTaskStatus(string id, TaskStatus status);

        System.Threading.Tasks.Task DeleteTask(string id);

        Task<Versions> GetServiceVersions();

        /// <summary>
        /// Synchronous, unlike GetServiceVersions, so it returns Versions directly.
        /// </summary>
        Versions GetWrapperVersions();

        /// <summary>
        /// markAsDownloaded defaults to true, so a caller that omits it sends true. To leave that
        /// flag off, pass false explicitly. pageSize defaults to 50 and pageToken to null.
        /// </summary>
        Task<Sessions> ListSessionsForProject(string projectId, bool onlyNotInJob = false, bool markAsDownloaded = true, bool includeAlreadyDownloaded = false, bool onlyPostprocessable = false, System.DateTime? fromTimestampUtc = null, bool includeSmallSessionDetails = true, int pageSize = 50, string pageToken = null);

        Task<Sessions> ListSessionsForTask(string taskId, bool markAsDownloaded = true, bool includeAlreadyDownloaded = false, bool onlyPostprocessable = false, System.DateTime? fromTimestampUtc = null, bool includeSmallSessionDetails = true, int pageSize = 50, string pageToken = null);

        /// <summary>
        /// A single method serves both directions. markAsNotDownloaded false, the default, selects
        /// one and true selects the other.
        /// </summary>
        System.Threading.Tasks.Task MarkSessionsAsDownloaded(string[] compositeDexSessionIds, bool markAsNotDownloaded = false);

        Task<Session> GetSessionDetail(string sessionId);

        System.Threading.Tasks.Task DeleteSession(string sessionId);

        /// <summary>
        /// Get a session that contains GNSS Data
        /// </summary>
        /// <param name="sessionId">Session id</param>
        Task<System.IO.Stream> GetSessionGnssData(string sessionId);

        /// <summary>
        /// The four scope ids have no defaults and must be supplied, possibly as null. All later
        /// filters are optional and default to null.
        /// </summary>
        Task<Forms> ListForms(string rootPathId, string projectId, string layerId, string taskId, string postprocessedStatus = null, bool? downloaded = null, bool? integrated = null, System.DateTime? collectedAfterUtc = null, System.DateTime? collectedBeforeUtc = null, string overlaps = null, uint? pageSize = null, string pageToken = null);

        Task<List<Form>> GetFormsById(string rootPathId, string[] ids);

        /// <summary>
        /// Returns a string rather than the updated forms. GetUpdateFormsStatus takes a string
        /// transaction id of the same kind. ImportForms and GetImportFormsStatus follow the same
        /// shape.
        /// </summary>
        Task<string> UpdateForms(string projectId, Form[] forms, bool updatePostprocessedForm = true, bool setIntegrationId = false, bool setDownloaded = false);

        Task<UpdateFormsStatus> GetUpdateFormsStatus(string updateFormsTransactionId);

        Task<string> ImportForms(string projectId, Form[] forms, bool failIfUpdatedFormsNotDownloaded = true);

        Task<UpdateFormsStatus> GetImportFormsStatus(string importFormsTransactionId);

        Task<List<RealtimeConfiguration>> ListRealtimeConfigurations(string rootPathId);

        Task<RealtimeConfiguration> GetRealtimeConfiguration(string id);

        Task<RealtimeConfiguration> CreateRealtimeConfiguration(string rootPathId, RealtimeConfiguration realtimeConfiguration);

        Task<RealtimeConfiguration> UpdateRealtimeConfiguration(RealtimeConfiguration realtimeConfiguration);

        System.Threading.Tasks.Task DeleteRealtimeConfiguration(string id);

        Task<List<PostprocessingConfiguration>> ListPostprocessingConfigurations(string rootPathId);

        /// <summary>
        /// defaultIfNotFound defaults to false. Passing true asks for a default configuration
        /// instead of a not-found result.
        /// </summary>
        Task<PostprocessingConfiguration> GetPostprocessingConfiguration(string id, bool defaultIfNotFound = false);

        Task<PostprocessingConfiguration> CreatePostprocessingConfigurationForRootPath(string rootPathId, PostprocessingConfiguration postprocessingConfiguration);

        Task<PostprocessingConfiguration> CreatePostprocessingConfigurationForProject(string projectId, PostprocessingConfiguration postprocessingConfiguration);

        Task<PostprocessingConfiguration> UpdatePostprocessingConfiguration(PostprocessingConfiguration postprocessingConfiguration);

        System.Threading.Tasks.Task DeletePostprocessingConfiguration(string id);

        System.Threading.Tasks.Task UpdateResourceCategory(UpdateResourceCategory updateResourceCategory);

        Task<User> GetUser(string id);

        /// <summary>
        /// If the id is a connect id, returns an array with 3 elements:
        /// [0]=the location, [1]=the connect id (of location child, if located in a project)
        /// and [2]=the connect project id (of location parent).
        /// </summary>
        string[] ConnectIdsFromId(string id, out string location, out string connectProjectId);

        /// <summary>
        /// Parse the location from the id
        /// </summary>
        string LocationFromId(string id);

        /// <summary>
        /// Returns the root path from an Id, throws an exception if it cant be determined
        /// </summary>
        string RootPathFromId(string id);

        /// <summary>
        /// Takes an id and an API method format string and returns a string. It is the counterpart
        /// to ConnectIdsFromId for building proxy paths.
        /// </summary>
        string InsertConnectIdsIntoApiMethod(string id, string apiMethodFormat);

        /// <summary>
        /// Parses an object to a query string
        /// </summary>
        string BuildQueryString(Dictionary<string, string> parameters);

        /// <summary>
        /// Proxy call without a request body. The response is typed by TResponse, and the path and
        /// query are passed already combined in apiMethodAndParameters.
        /// </summary>
        Task<TResponse> ConnectProxy<TResponse>(string location, HttpMethod method, string apiMethodAndParameters);

        /// <summary>
        /// Overload that also sends an item of type T alongside the method and path.
        /// </summary>
        Task<TResponse> ConnectProxy<T, TResponse>(string location, HttpMethod method, string apiMethodAndParameters, T item);

        Task<TResponse> MapsProxy<TResponse>(string location, HttpMethod method, string apiMethodAndParameters);

        /// <summary>
        /// Same pair of shapes as ConnectProxy, with and without an item of type T, for the maps
        /// proxy.
        /// </summary>
        Task<TResponse> MapsProxy<T, TResponse>(string location, HttpMethod method, string apiMethodAndParameters, T item);
    }
}
