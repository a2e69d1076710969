// Stand-in for the gateway service (cannot be had): tasks and forms of a project, kept in memory. A
// resource's category is taken and not kept.
// A form is kept with the metadata that ties it to its project (location, root path, project),
// and to its task when it has one, so its composite ids read back. Updating and importing forms is
// done at once: the transaction id it answers with tells what was stored and what was refused.
// An update is a change the office has not downloaded yet, unless it says so; an import comes from
// the office, so what it stores counts as downloaded. Lists come in pages: the page token is the
// number of items before the page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Brimeto.TFGateway.API;
using Newtonsoft.Json.Linq;

namespace TFGatewayServer {
	public partial class GatewayServer {
		class TaskRecord {
			public Brimeto.TFGateway.API.Task Task;
			public string ProjectId;
		}

		readonly List<TaskRecord> tasks = new List<TaskRecord>();
		readonly List<Form> forms = new List<Form>();
		readonly Dictionary<string, UpdateFormsStatus> updates = new Dictionary<string, UpdateFormsStatus>();
		readonly Dictionary<string, UpdateFormsStatus> imports = new Dictionary<string, UpdateFormsStatus>();

		bool RouteTasksAndForms( Call call, out object result ) {
			result = null;
			if( call.Is( "GET", "projects/*/tasks" ) ) {
				var project = FindProject( call.Args[0] );
				var found = tasks.Where( t => t.ProjectId == project.Id
					&& ( !call.Flag( "activeonly" ) || t.Task.Status == Brimeto.TFGateway.API.TaskStatus.Active )
					&& ( !call.Flag( "assignedonly" ) || ( t.Task.Assignees ?? new TaskAssignee[0] ).Any( a => a.UserId == call.User.Id || string.Equals( a.Email, call.User.Email, StringComparison.OrdinalIgnoreCase ) ) ) );
				string next;
				var page = Page( found.ToList(), call, 50, false, out next );
				return Answer( out result, new Tasks { Items = page.Select( t => TaskView( t, call.Flag( "includeforms" ) ) ).ToList(), PageToken = next } );
			}
			if( call.Is( "GET", "tasks/*" ) )
				return Answer( out result, TaskView( FindTask( call.Args[0] ), call.Flag( "includeforms" ) ) );
			if( call.Is( "POST", "projects/*/tasks" ) ) {
				var project = FindProject( call.Args[0] );
				var sent = call.Read<Brimeto.TFGateway.API.Task>();
				var record = new TaskRecord { ProjectId = project.Id, Task = sent };
				sent.Id = RootOf( project.Id ) + "|" + NewId( "k" );
				foreach( var form in sent.Forms ?? new List<Form>() ) {
					Keep( form, project.Id );
					form.SetMetadata( Form.Collection_TodoId, BareId( sent.Id ) );
					forms.Add( form );
				}
				sent.Forms = null;
				tasks.Add( record );
				return Answer( out result, TaskView( record, call.Flag( "includeformdetails" ) ) );
			}
			if( call.Is( "PUT", "tasks/*/assignees" ) ) {
				var record = FindTask( call.Args[0] );
				record.Task.Assignees = call.Read<TaskAssignee[]>();
				return Answer( out result, TaskView( record, false ) );
			}
			if( call.Is( "PUT", "tasks/*/status" ) ) {
				var record = FindTask( call.Args[0] );
				record.Task.Status = call.Read<JObject>()["status"].ToObject<Brimeto.TFGateway.API.TaskStatus>();
				return Answer( out result, TaskView( record, false ) );
			}
			if( call.Is( "DELETE", "tasks/*" ) ) {
				tasks.Remove( FindTask( call.Args[0] ) );
				return true;
			}

			if( call.Is( "GET", "forms" ) ) {
				var q = call.Query;
				var after = Time( q["collectedafterutc"] );
				var before = Time( q["collectedbeforeutc"] );
				var box = q["overlaps"] == null ? null : q["overlaps"].Split( ',' ).Select( v => double.Parse( v, CultureInfo.InvariantCulture ) ).ToArray();
				var found = forms.Where( f => ( q["rootpathid"] == null || f.RootPathId == q["rootpathid"] )
					&& ( q["projectid"] == null || f.ProjectId == q["projectid"] )
					&& ( q["layerid"] == null || f.LayerId == q["layerid"] )
					&& ( q["taskid"] == null || f.TaskId == q["taskid"] )
					&& ( q["postprocessedstatus"] == null || f.PostprocessedStatus == q["postprocessedstatus"] )
					&& ( q["downloaded"] == null || f.IsDownloaded == call.Flag( "downloaded" ) )
					&& ( q["integrated"] == null || f.IntegrationArcGisObjectId.HasValue == call.Flag( "integrated" ) )
					&& ( after == null || f.LastChangeUtc >= after )
					&& ( before == null || f.LastChangeUtc < before )
					&& ( box == null || Positions( f.Geometry ).Any( p => p[0] >= box[0] && p[1] >= box[1] && p[0] <= box[2] && p[1] <= box[3] ) ) );
				string next;
				var page = Page( found.ToList(), call, 50, false, out next );
				return Answer( out result, new Forms { Items = page, PageToken = next } );
			}
			if( call.Is( "POST", "forms/byid" ) ) {
				var body = call.Read<JObject>();
				var ids = body["ids"].ToObject<string[]>();
				return Answer( out result, forms.Where( f => f.RootPathId == (string)body["rootpathid"] && ids.Contains( f.Id ) ).ToList() );
			}
			if( call.Is( "PUT", "projects/*/forms" ) ) {
				var project = FindProject( call.Args[0] );
				var status = NewTransaction( updates );
				foreach( var form in call.Read<Form[]>() ) {
					var stored = StoredForm( form, project.Id );
					if( stored == null || ( !call.Flag( "updatepostprocessedform", true ) && stored.PostprocessedStatus != null ) ) {
						status.FailedFormIds = status.FailedFormIds.Append( form.Id ).ToArray();
						continue;
					}
					if( !call.Flag( "setintegrationid" ) )
						form.IntegrationArcGisObjectId = stored.IntegrationArcGisObjectId;
					form.RemoveTag( Form.Tag_IsDownloaded );
					if( call.Flag( "setdownloaded" ) )
						form.AddTag( Form.Tag_IsDownloaded );
					Keep( form, project.Id );
					forms[forms.IndexOf( stored )] = form;
					status.UpdatedFormIds = status.UpdatedFormIds.Append( form.Id ).ToArray();
				}
				return Answer( out result, status.TransactionId );
			}
			if( call.Is( "POST", "projects/*/forms/import" ) ) {
				var project = FindProject( call.Args[0] );
				var status = NewTransaction( imports );
				foreach( var form in call.Read<Form[]>() ) {
					var stored = form.Id == null ? null : StoredForm( form, project.Id );
					if( stored != null && !stored.IsDownloaded && call.Flag( "failifupdatedformsnotdownloaded", true ) ) {
						status.FailedFormIds = status.FailedFormIds.Append( form.Id ).ToArray();
						continue;
					}
					if( form.Id == null )
						form.Id = NewId( "m" );
					form.AddTag( Form.Tag_IsDownloaded );
					Keep( form, project.Id );
					if( stored != null )
						forms[forms.IndexOf( stored )] = form;
					else
						forms.Add( form );
					status.UpdatedFormIds = status.UpdatedFormIds.Append( form.Id ).ToArray();
				}
				return Answer( out result, status.TransactionId );
			}
			if( call.Is( "GET", "forms/updates/*" ) )
				return Answer( out result, Transaction( updates, call.Args[0] ) );
			if( call.Is( "GET", "forms/imports/*" ) )
				return Answer( out result, Transaction( imports, call.Args[0] ) );

			if( call.Is( "PUT", "resources/category" ) ) {
				var body = call.Read<UpdateResourceCategory>();
				if( !ResourceExists( body.ResourceId ?? "" ) )
					throw NotFound( "resource", body.ResourceId );
				return true;
			}
			return false;
		}

		// The items of the page that the page token and page size ask for, and the token of the next
		// page, null after the last. A listing that takes its items out of the list (sessions marked
		// as downloaded) leaves the next page at the same place.
		static List<T> Page<T>( List<T> items, Call call, int defaultSize, bool listedDropOut, out string next ) {
			int offset = 0, size = defaultSize;
			if( call.Query["pagetoken"] != null && ( !int.TryParse( call.Query["pagetoken"], out offset ) || offset < 0 ) )
				throw new GatewayError( HttpStatusCode.BadRequest, "The page token '" + call.Query["pagetoken"] + "' is not one of this list" );
			if( offset > items.Count )
				throw new GatewayError( HttpStatusCode.BadRequest, "The page token '" + offset + "' is past the end of the list" );
			if( call.Query["pagesize"] != null && ( !int.TryParse( call.Query["pagesize"], out size ) || size <= 0 ) )
				throw new GatewayError( HttpStatusCode.BadRequest, "The page size must be a positive number" );
			var page = items.Skip( offset ).Take( size ).ToList();
			next = offset + page.Count < items.Count ? ( listedDropOut ? offset : offset + page.Count ).ToString( CultureInfo.InvariantCulture ) : null;
			return page;
		}

		TaskRecord FindTask( string id ) {
			return Find( tasks, t => t.Task.Id, "task", id );
		}

		Brimeto.TFGateway.API.Task TaskView( TaskRecord record, bool withForms ) {
			var view = Clone( record.Task );
			view.Forms = withForms ? forms.Where( f => f.TaskId == record.Task.Id ).ToList() : null;
			return view;
		}

		// Ties a form to its project through its metadata, so that RootPathId and ProjectId read back.
		static void Keep( Form form, string projectId ) {
			string location, connectProjectId;
			var ids = ConnectCompositeId.ConnectIdsFromConnectCompositeId( projectId, out location, out connectProjectId );
			form.SetMetadata( Form.Common_Location, location );
			form.SetMetadata( Form.Common_ProjectId, connectProjectId );
			form.SetMetadata( Form.Collection_WorkspaceId, ids[0] );
		}

		static string BareId( string compositeId ) {
			string location, connectProjectId;
			return ConnectCompositeId.ConnectIdFromConnectCompositeId( compositeId, out location, out connectProjectId );
		}

		Form StoredForm( Form form, string projectId ) {
			return forms.FirstOrDefault( f => f.Id == form.Id && f.RootPathId == RootOf( projectId ) );
		}

		UpdateFormsStatus NewTransaction( Dictionary<string, UpdateFormsStatus> transactions ) {
			var status = new UpdateFormsStatus { TransactionId = Guid.NewGuid().ToString( "N" ), Completed = true, UpdatedFormIds = new string[0], FailedFormIds = new string[0] };
			transactions[status.TransactionId] = status;
			return status;
		}

		static UpdateFormsStatus Transaction( Dictionary<string, UpdateFormsStatus> transactions, string id ) {
			UpdateFormsStatus status;
			if( !transactions.TryGetValue( id, out status ) )
				throw NotFound( "transaction", id );
			return status;
		}

		static DateTime? Time( string value ) {
			return value == null ? (DateTime?)null : DateTime.Parse( value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal );
		}

		// The positions of a geometry, each [x, y, ...].
		static IEnumerable<double[]> Positions( Geometry geometry ) {
			if( geometry is Point && ( (Point)geometry ).Coordinates != null )
				return new[] { ( (Point)geometry ).Coordinates };
			if( geometry is Line && ( (Line)geometry ).Coordinates != null )
				return ( (Line)geometry ).Coordinates;
			if( geometry is Area && ( (Area)geometry ).Coordinates != null )
				return ( (Area)geometry ).Coordinates.SelectMany( ring => ring );
			return new double[0][];
		}

		bool ResourceExists( string id ) {
			return paths.Any( p => p.Id == id ) || layers.Any( l => l.Layer.Id == id ) || templates.Any( t => t.Template.Id == id ) || tasks.Any( t => t.Task.Id == id )
				|| sessions.Any( s => s.Session.Id == id ) || realtimeConfigurations.Any( c => c.Id == id ) || postprocessingConfigurations.Any( c => c.Configuration.Id == id );
		}
	}
}
