// Stand-in for the gateway service (cannot be had): paths, projects, layers, templates and the
// calls it passes on to the Connect and Maps services, kept in memory. It serves one location,
// "local"; a path made in a location is a root path ("local|r1"), one made in a root path or a
// folder is a folder ("local|r1|f2"), and projects, layers and templates take ids inside their
// root path the same way. A template made with the name of one in its root path is that
// template's next version. A passed-on call is not sent anywhere: the answer tells what came in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brimeto.TFGateway.API;
using Newtonsoft.Json.Linq;
using GeometryType = Connect.Maps.WebAPI.DTOs.Template.GeoGeometryType;

namespace TFGatewayServer {
	public partial class GatewayServer {
		const string Location = "local";

		class PathNode {
			public string Id, Type, Name, ParentId;
		}

		class PathRequest {
			public string ParentPathId { get; set; }
			public string Name { get; set; }
			public string Description { get; set; }
			public string CoordinateSystemId { get; set; }
			public string TectonicPlate { get; set; }
			public ProjectBounds Bounds { get; set; }
		}

		class LayerRecord {
			public Layer Layer;
			public string TemplateId;
		}

		class TemplateRecord {
			public Template Template;
			public bool Published;
		}

		readonly List<PathNode> paths = new List<PathNode>();
		readonly List<Project> projects = new List<Project>();
		readonly List<LayerRecord> layers = new List<LayerRecord>();
		readonly List<TemplateRecord> templates = new List<TemplateRecord>();

		bool RouteCatalogue( Call call, out object result ) {
			result = null;
			if( call.Is( "GET", "paths/locations" ) )
				return Answer( out result, paths.Where( p => p.Type == "location" ).Select( ToPath ).ToList() );
			if( call.Is( "GET", "paths/roots" ) )
				return Answer( out result, paths.Where( p => p.Type == "root" && ( call.Query["location"] == null || p.ParentId == call.Query["location"] ) ).Select( ToPath ).ToList() );
			if( call.Is( "GET", "paths/*/folders" ) )
				return Answer( out result, ChildrenOf( call.Args[0] ).Where( p => p.Type == "folder" ).Select( ToPath ).ToList() );
			if( call.Is( "GET", "paths" ) ) {
				var parent = call.Query["parent"];
				var found = parent != null ? ChildrenOf( parent ) : paths.Where( p => p.Type == "root" || ( p.Type == "location" && call.Flag( "locations" ) ) );
				return Answer( out result, found.Select( ToPath ).ToList() );
			}
			if( call.Is( "GET", "paths/*" ) )
				return Answer( out result, ToPath( FindPath( call.Args[0] ) ) );
			if( call.Is( "POST", "paths" ) ) {
				var request = call.Read<PathRequest>();
				var parent = FindPath( request.ParentPathId );
				if( parent.Type == "project" )
					throw new GatewayError( HttpStatusCode.BadRequest, "A path cannot be made in a project" );
				var node = AddPath( parent, parent.Type == "location" ? "root" : "folder", request );
				return Answer( out result, ToPath( node ) );
			}

			if( call.Is( "GET", "projects" ) ) {
				var rootPathId = call.Query["rootpathid"];
				var found = projects.Where( p => ( rootPathId == null || RootOf( p.Id ) == rootPathId ) && ( p.Status == ProjectStatus.Active || call.Flag( "includearchived" ) ) );
				return Answer( out result, found.Select( p => ProjectView( p, call ) ).ToList() );
			}
			if( call.Is( "GET", "projects/*" ) )
				return Answer( out result, ProjectView( FindProject( call.Args[0] ), call ) );
			if( call.Is( "POST", "projects" ) ) {
				var request = call.Read<PathRequest>();
				var parent = FindPath( request.ParentPathId );
				if( parent.Type != "root" && parent.Type != "folder" )
					throw new GatewayError( HttpStatusCode.BadRequest, "A project is made in a root path or a folder" );
				var node = AddPath( parent, "project", request );
				var project = new Project { Id = node.Id, Name = request.Name, Description = request.Description, CoordinateSystemId = request.CoordinateSystemId, Bounds = request.Bounds, TectonicPlate = request.TectonicPlate, ModifiedTimestamp = DateTime.UtcNow };
				projects.Add( project );
				return Answer( out result, ProjectView( project, call ) );
			}
			if( call.Is( "PUT", "projects/*" ) ) {
				var project = FindProject( call.Args[0] );
				var sent = call.Read<Project>();
				project.Name = sent.Name;
				project.Description = sent.Description;
				project.CoordinateSystemId = sent.CoordinateSystemId;
				project.Bounds = sent.Bounds;
				project.TectonicPlate = sent.TectonicPlate;
				project.ConfidenceLevel = sent.ConfidenceLevel;
				project.AccuracyWorkflow = sent.AccuracyWorkflow;
				project.Status = sent.Status;
				project.ModifiedTimestamp = DateTime.UtcNow;
				FindPath( project.Id ).Name = sent.Name;
				return Answer( out result, ProjectView( project, call ) );
			}

			if( call.Is( "GET", "layers" ) ) {
				var rootPathId = call.Query["rootpathid"];
				var projectId = call.Query["projectid"];
				var found = layers.Where( l => ( rootPathId == null || RootOf( l.Layer.Id ) == rootPathId ) && ( projectId == null || l.Layer.IsUsedInProjectIds.Contains( projectId ) ) );
				return Answer( out result, found.Select( l => LayerView( l, call ) ).ToList() );
			}
			if( call.Is( "GET", "layers/*" ) )
				return Answer( out result, LayerView( FindLayer( call.Args[0] ), call ) );
			if( call.Is( "POST", "layers" ) ) {
				var body = call.Read<JObject>();
				var project = FindProject( (string)body["projectid"] );
				var template = FindTemplate( (string)body["templateid"] );
				var layer = new Layer { Id = RootOf( project.Id ) + "|" + NewId( "l" ), Name = (string)body["name"], GeometryColorHexRGB = (string)body["geometrycolorhexrgb"], IsUsedInProjectIds = new[] { project.Id }, IsLockedInProjectIds = new string[0] };
				var record = new LayerRecord { Layer = layer, TemplateId = template.Template.Id };
				layers.Add( record );
				return Answer( out result, LayerView( record, call ) );
			}

			if( call.Is( "GET", "templates" ) ) {
				var rootPathId = call.Query["rootpathid"];
				var projectId = call.Query["projectid"];
				var series = projectId == null ? null : layers.Where( l => l.Layer.IsUsedInProjectIds.Contains( projectId ) ).Select( l => FindTemplate( l.TemplateId ).Template.SeriesId ).ToList();
				var found = templates.Where( t => ( rootPathId == null || RootOf( t.Template.Id ) == rootPathId ) && ( series == null || series.Contains( t.Template.SeriesId ) ) )
					.GroupBy( t => t.Template.SeriesId )
					.Select( g => g.Where( t => t.Published || !call.Flag( "getlastpublishedtemplate" ) ).OrderBy( t => t.Template.Version ).LastOrDefault() )
					.Where( t => t != null );
				return Answer( out result, found.Select( t => TemplateView( t, call ) ).ToList() );
			}
			if( call.Is( "GET", "templates/*" ) )
				return Answer( out result, TemplateView( FindTemplate( call.Args[0] ), call ) );
			if( call.Is( "POST", "templates" ) ) {
				var body = call.Read<JObject>();
				var root = FindPath( (string)body["rootpathid"] );
				if( root.Type != "root" )
					throw new GatewayError( HttpStatusCode.BadRequest, "A template is made in a root path" );
				var model = body["templatemodel"] as JObject ?? new JObject();
				var name = (string)model.GetValue( "name", StringComparison.OrdinalIgnoreCase );
				var geometryType = model.GetValue( "geometrytype", StringComparison.OrdinalIgnoreCase );
				var previous = templates.Where( t => RootOf( t.Template.Id ) == root.Id && t.Template.Name == name ).OrderBy( t => t.Template.Version ).LastOrDefault();
				var template = new Template {
					Id = root.Id + "|" + NewId( "t" ),
					Name = name,
					SeriesId = previous != null ? previous.Template.SeriesId : Guid.NewGuid(),
					Version = previous != null ? previous.Template.Version + 1 : 1,
					GeometryType = geometryType != null && geometryType.Type != JTokenType.Null ? geometryType.ToObject<GeometryType>() : (GeometryType?)null,
					GeometryColorHexRGB = (string)model.GetValue( "geometrycolorhexrgb", StringComparison.OrdinalIgnoreCase ),
					IsPublishedInProjectIds = new string[0],
					IsLockedInProjectIds = new string[0],
					TemplateModel = model
				};
				var record = new TemplateRecord { Template = template };
				templates.Add( record );
				return Answer( out result, TemplateView( record, call ) );
			}
			if( call.Is( "POST", "templates/*/publish" ) ) {
				var record = FindTemplate( call.Args[0] );
				var projectId = call.Query["projectid"];
				if( projectId != null )
					record.Template.IsPublishedInProjectIds = record.Template.IsPublishedInProjectIds.Union( new[] { FindProject( projectId ).Id } ).ToArray();
				record.Published = true;
				return true;
			}

			if( call.Segments.Length >= 3 && call.Segments[0] == "proxy" && ( call.Segments[1] == "connect" || call.Segments[1] == "maps" ) ) {
				var location = FindPath( call.Segments[2] );
				if( location.Type != "location" )
					throw NotFound( "location", location.Id );
				var text = call.Text();
				var query = call.Request.RawUrl.Contains( "?" ) ? call.Request.RawUrl.Substring( call.Request.RawUrl.IndexOf( '?' ) ) : "";
				return Answer( out result, new JObject {
					["service"] = call.Segments[1],
					["location"] = location.Id,
					["method"] = call.Method,
					["apimethodandparameters"] = string.Join( "/", call.RawSegments.Skip( 3 ) ) + query,
					["item"] = text.Length > 0 ? JToken.Parse( text ) : null
				} );
			}
			return false;
		}

		// The root path of an id inside one: "local|r1|p3" gives "local|r1".
		static string RootOf( string id ) {
			string location, connectProjectId;
			ConnectCompositeId.OptionalConnectIdsFromConnectCompositeId( id, out location, out connectProjectId );
			return connectProjectId == null ? null : ConnectCompositeId.ConnectCompositeIdFromProjectId( location, connectProjectId );
		}

		PathNode AddPath( PathNode parent, string type, PathRequest request ) {
			var id = type == "root" ? ConnectCompositeId.ConnectCompositeIdFromProjectId( parent.Id, NewId( "r" ) ) : RootOf( parent.Id ) + "|" + NewId( type == "project" ? "p" : "f" );
			var node = new PathNode { Id = id, Type = type, Name = request.Name, ParentId = parent.Id };
			paths.Add( node );
			return node;
		}

		PathNode FindPath( string id ) {
			return Find( paths, p => p.Id, "path", id );
		}

		IEnumerable<PathNode> ChildrenOf( string id ) {
			var parent = FindPath( id );
			return paths.Where( p => p.ParentId == parent.Id );
		}

		Brimeto.TFGateway.API.Path ToPath( PathNode node ) {
			return new Brimeto.TFGateway.API.Path { Id = node.Id, Type = node.Type, Name = node.Name, Parent = node.ParentId == null ? null : ToPath( FindPath( node.ParentId ) ) };
		}

		Project FindProject( string id ) {
			return Find( projects, p => p.Id, "project", id );
		}

		LayerRecord FindLayer( string id ) {
			return Find( layers, l => l.Layer.Id, "layer", id );
		}

		TemplateRecord FindTemplate( string id ) {
			return Find( templates, t => t.Template.Id, "template", id );
		}

		// A project with its layers: only their id and name unless full layer details are asked.
		Project ProjectView( Project project, Call call ) {
			var view = Clone( project );
			view.Layers = layers.Where( l => l.Layer.IsUsedInProjectIds.Contains( project.Id ) )
				.Select( l => call.Flag( "includefulllayerdetails" ) ? LayerView( l, call ) : new Layer { Id = l.Layer.Id, Name = l.Layer.Name } ).ToArray();
			view.PostprocessingConfiguration = call.Flag( "includepostprocessingconfiguration" ) ? ProjectPostprocessingConfiguration( project.Id ) : null;
			return view;
		}

		// A layer with its template, or with the last published version of it when that is asked.
		Layer LayerView( LayerRecord record, Call call ) {
			var view = Clone( record.Layer );
			var template = FindTemplate( record.TemplateId );
			if( call.Flag( "getlastpublishedtemplate" ) )
				template = templates.Where( t => t.Published && t.Template.SeriesId == template.Template.SeriesId ).OrderBy( t => t.Template.Version ).LastOrDefault() ?? template;
			view.Template = TemplateView( template, call );
			return view;
		}

		// A template without its model unless full template details are asked.
		Template TemplateView( TemplateRecord record, Call call ) {
			var view = Clone( record.Template );
			if( !call.Flag( "includefulltemplatedetails" ) )
				view.TemplateModel = null;
			return view;
		}
	}
}
