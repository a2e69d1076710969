// Stand-in for the gateway service (cannot be had): real-time and post-processing configurations
// of a root path, and the post-processing configuration of a project, kept in memory. A
// configuration that is asked for with defaultIfNotFound and is not there answers with the default
// settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brimeto.TFGateway.API;

namespace TFGatewayServer {
	public partial class GatewayServer {
		class PostprocessingRecord {
			public PostprocessingConfiguration Configuration;
			public string ProjectId;
		}

		readonly List<RealtimeConfiguration> realtimeConfigurations = new List<RealtimeConfiguration>();
		readonly List<PostprocessingRecord> postprocessingConfigurations = new List<PostprocessingRecord>();

		bool RouteConfigurations( Call call, out object result ) {
			result = null;
			if( call.Is( "GET", "rootpaths/*/realtimeconfigurations" ) ) {
				var root = FindRoot( call.Args[0] );
				return Answer( out result, realtimeConfigurations.Where( c => RootOf( c.Id ) == root.Id ).ToList() );
			}
			if( call.Is( "GET", "realtimeconfigurations/*" ) )
				return Answer( out result, FindRealtime( call.Args[0] ) );
			if( call.Is( "POST", "rootpaths/*/realtimeconfigurations" ) ) {
				var configuration = call.Read<RealtimeConfiguration>();
				configuration.Id = FindRoot( call.Args[0] ).Id + "|" + NewId( "c" );
				configuration.ModifiedTimestamp = DateTime.UtcNow;
				realtimeConfigurations.Add( configuration );
				return Answer( out result, configuration );
			}
			if( call.Is( "PUT", "realtimeconfigurations/*" ) ) {
				var stored = FindRealtime( call.Args[0] );
				var configuration = call.Read<RealtimeConfiguration>();
				configuration.Id = stored.Id;
				configuration.ModifiedTimestamp = DateTime.UtcNow;
				realtimeConfigurations[realtimeConfigurations.IndexOf( stored )] = configuration;
				return Answer( out result, configuration );
			}
			if( call.Is( "DELETE", "realtimeconfigurations/*" ) ) {
				realtimeConfigurations.Remove( FindRealtime( call.Args[0] ) );
				return true;
			}

			if( call.Is( "GET", "rootpaths/*/postprocessingconfigurations" ) ) {
				var root = FindRoot( call.Args[0] );
				return Answer( out result, postprocessingConfigurations.Where( c => RootOf( c.Configuration.Id ) == root.Id ).Select( c => c.Configuration ).ToList() );
			}
			if( call.Is( "GET", "postprocessingconfigurations/*" ) ) {
				var record = postprocessingConfigurations.FirstOrDefault( c => c.Configuration.Id == call.Args[0] );
				if( record == null && call.Flag( "defaultifnotfound" ) )
					return Answer( out result, new PostprocessingConfiguration() );
				return Answer( out result, FindPostprocessing( call.Args[0] ).Configuration );
			}
			if( call.Is( "POST", "rootpaths/*/postprocessingconfigurations" ) )
				return Answer( out result, AddPostprocessing( call, FindRoot( call.Args[0] ).Id, null ) );
			if( call.Is( "POST", "projects/*/postprocessingconfiguration" ) ) {
				var project = FindProject( call.Args[0] );
				postprocessingConfigurations.RemoveAll( c => c.ProjectId == project.Id );
				return Answer( out result, AddPostprocessing( call, RootOf( project.Id ), project.Id ) );
			}
			if( call.Is( "PUT", "postprocessingconfigurations/*" ) ) {
				var record = FindPostprocessing( call.Args[0] );
				var configuration = call.Read<PostprocessingConfiguration>();
				configuration.Id = record.Configuration.Id;
				configuration.ModifiedTimestamp = DateTime.UtcNow;
				record.Configuration = configuration;
				return Answer( out result, configuration );
			}
			if( call.Is( "DELETE", "postprocessingconfigurations/*" ) ) {
				postprocessingConfigurations.Remove( FindPostprocessing( call.Args[0] ) );
				return true;
			}
			return false;
		}

		PostprocessingConfiguration AddPostprocessing( Call call, string rootPathId, string projectId ) {
			var configuration = call.Read<PostprocessingConfiguration>();
			configuration.Id = rootPathId + "|" + NewId( "c" );
			configuration.ModifiedTimestamp = DateTime.UtcNow;
			postprocessingConfigurations.Add( new PostprocessingRecord { Configuration = configuration, ProjectId = projectId } );
			return configuration;
		}

		PostprocessingConfiguration ProjectPostprocessingConfiguration( string projectId ) {
			var record = postprocessingConfigurations.FirstOrDefault( c => c.ProjectId == projectId );
			return record == null ? null : record.Configuration;
		}

		PathNode FindRoot( string id ) {
			var root = FindPath( id );
			if( root.Type != "root" )
				throw NotFound( "root path", id );
			return root;
		}

		RealtimeConfiguration FindRealtime( string id ) {
			return Find( realtimeConfigurations, c => c.Id, "real-time configuration", id );
		}

		PostprocessingRecord FindPostprocessing( string id ) {
			return Find( postprocessingConfigurations, c => c.Configuration.Id, "post-processing configuration", id );
		}
	}
}
