/*
 * Exercises the task, session, form and configuration calls of TFGatewayApiWrapper against the
 * gateway the shared GatewayFixture runs. Each test signs in, builds its own root path and project
 * with NewProject, makes all of its calls first and keeps the results in locals, then asserts on
 * them, so the order of the calls is the order of state changes being checked. The session test
 * feeds the gateway by writing files into the fixture's SessionsFolder: a data file with a JSON
 * file beside it naming the project and, optionally, the task or a postprocessable flag. Expected
 * failures go through the statically imported Fails helper, given the call and the HTTP status it
 * must end in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using static Brimeto.TFGateway.API.Wrapper.Tests.GatewayFixture;

namespace Brimeto.TFGateway.API.Wrapper.Tests
{
    using System.Threading.Tasks;

    // Tasks, GNSS sessions, forms and configurations, through the wrapper against the stand-in
    // gateway; the sessions are files in the stand-in's sessions folder.
    public class WorkTests : IClassFixture<GatewayFixture>
    {
        /// <summary>
        /// One fixture instance is injected by xUnit for the whole class through IClassFixture, so
        /// every test here talks to the same gateway and must keep its data apart by making new
        /// paths, projects and file names.
        /// </summary>
        private readonly GatewayFixture gateway;

        public WorkTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        /// <summary>
        /// Creates a path named "Root" under the first listed location and a project inside it; the
        /// listing assertions of each test count on this project holding only what that test put
        /// there.
        /// </summary>
        private static async Task<Project> NewProject(TFGatewayApiWrapper wrapper)
        {
            var root = await wrapper.CreatePath((await wrapper.ListLocationPaths())[0].Id, "Root");
            return await wrapper.CreateProject(root.Id, "Project");
        }

        /// <summary>
        /// Builds a form with a random 32-hex-digit id (Guid format "N") and point geometry [x, y];
        /// the collected time goes into LastChangeUtc, which is what the collectedAfterUtc and
        /// collectedBeforeUtc filters in the forms test are set against.
        /// </summary>
        private static Form PointForm(double x, double y, DateTime collected)
        {
            var form = new Form { Id = Guid.NewGuid().ToString("N"), Geometry = new Point { Coordinates = new[] { x, y } } };
            form.LastChangeUtc = collected;
            return form;
        }

        [Fact]
        public async Task Tasks_CreatedAssignedAndCompleted_AreListedByFilterAndPage()
        {
            var wrapper = await gateway.SignedIn();
            var me = (await wrapper.GetCurrentUser()).User;
            var project = await NewProject(wrapper);

            // Survey gets the signed-in user as assignee and one form; the returned task's form is
            // read below to check that creation filled in its TaskId.
            var survey = await wrapper.CreateTask(project.Id, new API.Task { Name = "Survey", Assignees = new[] { new TaskAssignee { UserId = me.Id } }, Forms = new List<Form> { PointForm(1, 2, DateTime.UtcNow) } }, true);
            var other = await wrapper.CreateTask(project.Id, new API.Task { Name = "Other" });
            // With pageSize 1 and two tasks, the first page holds Survey plus a token, and the
            // page fetched with that token holds Other and no token, in creation order.
            var first = await wrapper.ListTasks(project.Id, pageSize: 1);
            var second = await wrapper.ListTasks(project.Id, pageSize: 1, pageToken: first.PageToken);
            // Taken before Other gets an assignee, so only Survey is listed; moving the assignee
            // update above this call would put both tasks in the result.
            var assigned = await wrapper.ListTasks(project.Id, getOnlyAssignedTasks: true);
            // Assigns by Email instead of UserId, covering the other way of naming an assignee.
            await wrapper.UpdateTaskAssignees(other.Id, new[] { new TaskAssignee { Email = me.Email } });
            var completed = await wrapper.UpdateTaskStatus(survey.Id, API.TaskStatus.Completed);
            // Other is deleted before the asserts, which is why GetTask on it is expected to give
            // NotFound.
            await wrapper.DeleteTask(other.Id);

            Assert.Equal(survey.Id, survey.Forms.Single().TaskId);
            Assert.Equal(new[] { "Survey", "Other" }, first.Items.Concat(second.Items).Select(t => t.Name));
            Assert.Null(second.PageToken);
            Assert.Equal(new[] { survey.Id }, assigned.Items.Select(t => t.Id));
            Assert.Equal(API.TaskStatus.Completed, completed.Status);
            // Survey is completed and Other deleted, so no active task is left.
            Assert.Empty((await wrapper.ListTasks(project.Id, getOnlyActiveTasks: true)).Items);
            // Forms come back only when asked for; without the flag Forms is null rather than an
            // empty list.
            Assert.Single((await wrapper.GetTask(survey.Id, true)).Forms);
            Assert.Null((await wrapper.GetTask(survey.Id)).Forms);
            await Fails(() => wrapper.GetTask(other.Id), HttpStatusCode.NotFound);
            // A page token the gateway never handed out is refused with BadRequest.
            await Fails(() => wrapper.ListTasks(project.Id, pageToken: "2"), HttpStatusCode.BadRequest);
        }

        [Fact]
        public async Task Sessions_ListedOnceByDefault_MarkedBack_ReadAndDeleted()
        {
            var wrapper = await gateway.SignedIn();
            var project = await NewProject(wrapper);
            var task = await wrapper.CreateTask(project.Id, new API.Task { Name = "Base" });
            // A unique prefix keeps these files apart from any other sessions in the shared
            // folder; a session's id ends in its file name without extension, such as name + "a".
            var name = "S" + Guid.NewGuid().ToString("N");
            // Session a: 3 bytes, tied to the project and the task by its JSON file.
            File.WriteAllBytes(System.IO.Path.Combine(gateway.SessionsFolder, name + "a.T02"), new byte[] { 1, 2, 3 });
            File.WriteAllText(System.IO.Path.Combine(gateway.SessionsFolder, name + "a.json"), "{\"projectid\":\"" + project.Id + "\",\"taskid\":\"" + task.Id + "\"}");
            // Session b: 1 byte, tied only to the project and flagged postprocessable.
            File.WriteAllBytes(System.IO.Path.Combine(gateway.SessionsFolder, name + "b.T02"), new byte[] { 4 });
            File.WriteAllText(System.IO.Path.Combine(gateway.SessionsFolder, name + "b.json"), "{\"projectid\":\"" + project.Id + "\",\"postprocessable\":true}");

            // These three listings pass markAsDownloaded: false, so both sessions still count as
            // new for the default listings that follow.
            var inTask = await wrapper.ListSessionsForTask(task.Id, markAsDownloaded: false);
            // Only b is not tied to a task; with includeSmallSessionDetails false its Size comes
            // back null.
            var notInJob = await wrapper.ListSessionsForProject(project.Id, onlyNotInJob: true, markAsDownloaded: false, includeSmallSessionDetails: false);
            var postprocessable = await wrapper.ListSessionsForProject(project.Id, onlyPostprocessable: true, markAsDownloaded: false);
            // Default listings mark what they return as downloaded: after these two pages, again
            // is empty, while includeAlreadyDownloaded still finds both sessions.
            var first = await wrapper.ListSessionsForProject(project.Id, pageSize: 1);
            var second = await wrapper.ListSessionsForProject(project.Id, pageSize: 1, pageToken: first.PageToken);
            var again = await wrapper.ListSessionsForProject(project.Id);
            var a = inTask.Items.Single();
            // markAsNotDownloaded: true turns a back into a new session, so backAgain lists a
            // alone.
            await wrapper.MarkSessionsAsDownloaded(new[] { a.Id }, markAsNotDownloaded: true);
            var backAgain = await wrapper.ListSessionsForProject(project.Id, markAsDownloaded: false);
            var data = new MemoryStream();
            (await wrapper.GetSessionGnssData(a.Id)).CopyTo(data);

            // The id is the project's root path id, a "|", then the file name without extension.
            Assert.Equal(wrapper.RootPathFromId(project.Id) + "|" + name + "a", a.Id);
            Assert.Equal(new long?[] { 3 }, inTask.Items.Select(s => s.Size));
            Assert.Equal(new[] { name + "b" }, notInJob.Items.Select(s => s.Id.Split('|').Last()));
            Assert.Null(notInJob.Items[0].Size);
            Assert.Equal(notInJob.Items[0].Id, postprocessable.Items.Single().Id);
            Assert.Equal(2, first.Items.Concat(second.Items).Select(s => s.Id).Distinct().Count());
            Assert.Null(second.PageToken);
            Assert.Empty(again.Items);
            Assert.Equal(2, (await wrapper.ListSessionsForProject(project.Id, includeAlreadyDownloaded: true, markAsDownloaded: false)).Items.Count);
            Assert.Equal(new[] { a.Id }, backAgain.Items.Select(s => s.Id));
            // A start time one day ahead filters out every session, even with
            // includeAlreadyDownloaded.
            Assert.Empty((await wrapper.ListSessionsForProject(project.Id, includeAlreadyDownloaded: true, fromTimestampUtc: DateTime.UtcNow.AddDays(1))).Items);
            Assert.Equal(task.Id, (await wrapper.GetSessionDetail(a.Id)).TaskId);
            Assert.Equal(new byte[] { 1, 2, 3 }, data.ToArray());
            // Deleting a makes its detail lookup give NotFound.
            await wrapper.DeleteSession(a.Id);
            await Fails(() => wrapper.GetSessionDetail(a.Id), HttpStatusCode.NotFound);
            await Fails(() => wrapper.ListSessionsForProject(project.Id, includeAlreadyDownloaded: true, pageToken: "5"), HttpStatusCode.BadRequest);
        }

        [Fact]
        public async Task Forms_ImportedUpdatedAndFiltered_WithGeometryAndConstructions()
        {
            var wrapper = await gateway.SignedIn();
            var project = await NewProject(wrapper);
            // The layer id below is made from this root path id plus "|l1", the composite form the
            // gateway uses.
            var root = wrapper.RootPathFromId(project.Id);
            var point = PointForm(5.5, 52.5, new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            point.LayerId = root + "|l1";
            // The IsType check further down shows this factory gives a GNSSConstruction, and that
            // its output positions survive the round trip through the gateway.
            var gnss = Construction.Create(ConstructionType.Gnss);
            gnss.OutputPositions = new List<Wgs84Position> { new Wgs84Position { Latitude = 52.5 } };
            var line = new Form { Id = "line", Geometry = new Line { Coordinates = new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 1.0 } } }, Constructions = new List<Construction> { gnss } };
            line.LastChangeUtc = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);

            // ImportForms hands back a value that GetImportFormsStatus takes; the status reports
            // completion and the updated form ids in input order.
            var import = await wrapper.GetImportFormsStatus(await wrapper.ImportForms(project.Id, new[] { point, line }));
            var all = await wrapper.ListForms(root, project.Id, null, null);
            // Point is changed locally after import, then sent back together with an id the
            // gateway does not know; only the unknown id fails.
            point.PostprocessedStatus = "Done";
            point.IntegrationArcGisObjectId = 7;
            var update = await wrapper.GetUpdateFormsStatus(await wrapper.UpdateForms(project.Id, new[] { point, new Form { Id = "unknown" } }, setIntegrationId: true));
            // Point now has PostprocessedStatus "Done", and with updatePostprocessedForm: false
            // that update is refused.
            var refused = await wrapper.GetUpdateFormsStatus(await wrapper.UpdateForms(project.Id, new[] { point }, updatePostprocessedForm: false));
            // Importing point again at this stage is reported as failed; by then the downloaded
            // listing holds only line, and the same import with the extra false argument goes
            // through.
            var notDownloaded = await wrapper.GetImportFormsStatus(await wrapper.ImportForms(project.Id, new[] { point }));
            var page = await wrapper.ListForms(root, null, null, null, pageSize: 1);

            Assert.True(import.Completed);
            Assert.Equal(new[] { point.Id, "line" }, import.UpdatedFormIds);
            // Every form from this listing reports IsDownloaded and the project id it was imported
            // with.
            Assert.True(all.Items.All(f => f.IsDownloaded && f.ProjectId == project.Id));
            var readLine = (await wrapper.GetFormsById(root, new[] { "line" })).Single();
            Assert.IsType<Line>(readLine.Geometry);
            Assert.Equal(52.5, Assert.IsType<GNSSConstruction>(readLine.Constructions.Single()).OutputPositions[0].Latitude);
            Assert.Equal(new[] { point.Id }, update.UpdatedFormIds);
            Assert.Equal(new[] { "unknown" }, update.FailedFormIds);
            Assert.Equal(new[] { point.Id }, refused.FailedFormIds);
            Assert.Equal(new[] { point.Id }, notDownloaded.FailedFormIds);
            Assert.Equal(new[] { "line" }, (await wrapper.ListForms(root, null, null, null, downloaded: true)).Items.Select(f => f.Id));
            // Layer, postprocessed status "Done" and integrated: true together match only point.
            Assert.Equal(new[] { point.Id }, (await wrapper.ListForms(root, null, root + "|l1", null, "Done", integrated: true)).Items.Select(f => f.Id));
            // The cut-off time lies between point's collected time and line's, so after it only
            // line matches and before it only point.
            Assert.Equal(new[] { "line" }, (await wrapper.ListForms(root, null, null, null, collectedAfterUtc: new DateTime(2024, 3, 1))).Items.Select(f => f.Id));
            // The overlaps box "5,52,6,53" contains point's coordinates 5.5, 52.5.
            Assert.Equal(new[] { point.Id }, (await wrapper.ListForms(root, null, null, null, collectedBeforeUtc: new DateTime(2024, 3, 1), overlaps: "5,52,6,53")).Items.Select(f => f.Id));
            // The page of size 1 leaves exactly one more form for its token.
            Assert.Single((await wrapper.ListForms(root, null, null, null, pageToken: page.PageToken)).Items);
            Assert.Equal(new[] { point.Id }, (await wrapper.GetImportFormsStatus(await wrapper.ImportForms(project.Id, new[] { point }, false))).UpdatedFormIds);
            await Fails(() => wrapper.GetUpdateFormsStatus("none"), HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task Configurations_RealtimeAndPostprocessing_CreatedUpdatedDeleted()
        {
            var wrapper = await gateway.SignedIn();
            var project = await NewProject(wrapper);
            var root = wrapper.RootPathFromId(project.Id);

            // The realtime configuration is created, renamed in place, updated, read, listed and
            // deleted in that order; the asserts then check each stage.
            var realtime = await wrapper.CreateRealtimeConfiguration(root, new RealtimeConfiguration { Name = "Base", Server = "127.0.0.1:2101" });
            realtime.Name = "Base 2";
            await wrapper.UpdateRealtimeConfiguration(realtime);
            var realtimeRead = await wrapper.GetRealtimeConfiguration(realtime.Id);
            var realtimeListed = await wrapper.ListRealtimeConfigurations(root);
            await wrapper.DeleteRealtimeConfiguration(realtime.Id);
            // One postprocessing configuration hangs on the root path and one on the project, so
            // listing by root returns both, the root's first.
            var forRoot = await wrapper.CreatePostprocessingConfigurationForRootPath(root, new PostprocessingConfiguration { TimeZone = "CET" });
            var forProject = await wrapper.CreatePostprocessingConfigurationForProject(project.Id, new PostprocessingConfiguration { BaseStationDistance = 20 });
            forRoot.DoCloudPostprocessing = true;
            await wrapper.UpdatePostprocessingConfiguration(forRoot);
            var listed = await wrapper.ListPostprocessingConfigurations(root);
            await wrapper.DeletePostprocessingConfiguration(forRoot.Id);

            Assert.Equal(new[] { "Base 2", "127.0.0.1:2101" }, new[] { realtimeRead.Name, realtimeRead.Server });
            // ModifiedTimestamp is set by the gateway, since the request never fills it.
            Assert.NotEqual(default, realtimeRead.ModifiedTimestamp);
            Assert.Equal(realtime.Id, realtimeListed.Single().Id);
            Assert.Empty(await wrapper.ListRealtimeConfigurations(root));
            // Updating after the delete gives NotFound.
            await Fails(() => wrapper.UpdateRealtimeConfiguration(realtime), HttpStatusCode.NotFound);
            Assert.Equal(new[] { forRoot.Id, forProject.Id }, listed.Select(c => c.Id));
            Assert.True(listed[0].DoCloudPostprocessing);
            Assert.Equal(20, (await wrapper.GetProject(project.Id, includePostprocessingConfiguration: true)).PostprocessingConfiguration.BaseStationDistance);
            Assert.Null((await wrapper.GetProject(project.Id)).PostprocessingConfiguration);
            // For the deleted root configuration the true flag gives a default without an id,
            // TimeZone "UTC" and BaseStationDistance 80, while the plain call gives NotFound; for
            // the project's own configuration the flag still returns its 20.
            var byDefault = await wrapper.GetPostprocessingConfiguration(forRoot.Id, true);
            Assert.Equal(new object[] { null, "UTC", 80.0 }, new object[] { byDefault.Id, byDefault.TimeZone, byDefault.BaseStationDistance });
            await Fails(() => wrapper.GetPostprocessingConfiguration(forRoot.Id), HttpStatusCode.NotFound);
            await Fails(() => wrapper.UpdatePostprocessingConfiguration(forRoot), HttpStatusCode.NotFound);
            Assert.Equal(20, (await wrapper.GetPostprocessingConfiguration(forProject.Id, true)).BaseStationDistance);
        }

        [Fact]
        public async Task UpdateResourceCategory_TakesAResourceOfTheGateway()
        {
            var wrapper = await gateway.SignedIn();
            var project = await NewProject(wrapper);

            // The project id is accepted as a resource id; the unknown "local|r0|p0" gives
            // NotFound.
            await wrapper.UpdateResourceCategory(new UpdateResourceCategory { ResourceId = project.Id, Category = "Roads" });

            await Fails(() => wrapper.UpdateResourceCategory(new UpdateResourceCategory { ResourceId = "local|r0|p0", Category = "Roads" }), HttpStatusCode.NotFound);
        }
    }
}
