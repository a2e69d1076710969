// gateway: signs in to a gateway (such as the stand-in under stubs/TFGatewayServer) through part
// 008's wrapper, creates a folder path and a project in it, lists the projects of the root path,
// then creates a task in the project assigned to the signed-in user and lists the project's tasks.
using System;
using System.Linq;
using Brimeto.TFGateway.API;
using Brimeto.TFGateway.API.Wrapper;

namespace Example {
	static class GatewayExample {
		public static int Run( string[] args ) {
			Uri gatewayUri;
			if( args.Length < 4 || !Uri.TryCreate( args[1], UriKind.Absolute, out gatewayUri ) || !gatewayUri.Scheme.StartsWith( "http" ) ) {
				Console.Error.WriteLine( "usage: example gateway GATEWAY_URL EMAIL PASSWORD   (such as http://127.0.0.1:5000)" );
				return 2;
			}
			var gateway = new TFGatewayApiWrapper( gatewayUri );
			try {
				var login = gateway.PostLogin( args[2], args[3] ).GetAwaiter().GetResult();
				var user = gateway.GetCurrentUser().GetAwaiter().GetResult().User;
				Console.WriteLine( "signed in: " + login.Authenticated + ", user " + user.Id + " <" + user.Email + ">" );

				// The first root path of the first location, made when there is none yet.
				var location = gateway.ListLocationPaths().GetAwaiter().GetResult().First();
				var root = gateway.ListRootPaths( location.Id ).GetAwaiter().GetResult().FirstOrDefault()
					?? gateway.CreatePath( location.Id, "Example root" ).GetAwaiter().GetResult();
				Console.WriteLine( "root path: " + root.Id + " " + root.Name + " (in " + location.Name + ")" );

				var stamp = DateTime.Now.ToString( "HH:mm:ss" );
				var folder = gateway.CreatePath( root.Id, "Folder " + stamp ).GetAwaiter().GetResult();
				Console.WriteLine( "folder path: " + folder.Id + " " + folder.Name );
				var project = gateway.CreateProject( folder.Id, "Project " + stamp, "made by the example" ).GetAwaiter().GetResult();
				Console.WriteLine( "project: " + project.Id + " " + project.Name );

				Console.WriteLine( "projects of " + root.Name + ":" );
				foreach( var p in gateway.ListProjects( root.Id ).GetAwaiter().GetResult() ) {
					var path = gateway.GetPath( p.Id ).GetAwaiter().GetResult();
					Console.WriteLine( "  " + p.Id + " " + p.Name + " in " + path.Parent.Name + " (" + p.Status + ")" );
				}

				var assignee = new TaskAssignee { UserId = user.Id, Email = user.Email };
				var task = gateway.CreateTask( project.Id, new Task { Name = "Task " + stamp, Description = "made by the example", Assignees = new[] { assignee } } ).GetAwaiter().GetResult();
				Console.WriteLine( "task: " + task.Id + " " + task.Name + ", assigned to " + string.Join( ", ", task.Assignees.Select( a => a.Email ) ) );
				Console.WriteLine( "tasks of " + project.Name + ":" );
				foreach( var t in gateway.ListTasks( project.Id ).GetAwaiter().GetResult().Items )
					Console.WriteLine( "  " + t.Id + " " + t.Name + " (" + t.Status + ")" );
				gateway.PostLogout().GetAwaiter().GetResult();
				return 0;
			} catch( TFGatewayApiException e ) {
				Console.Error.WriteLine( e.Message );
				return 1;
			}
		}
	}
}
