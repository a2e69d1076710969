// Stand-in for the Brimeto.WebUI sign-in web component (cannot be had): it opens no page; the
// web UI it makes writes the start URL it was asked to open to standard output and completes, as
// if the user had gone through the pages up to the end URL.
using System;
using System.Threading.Tasks;

namespace Brimeto.WebUI {
	public static class WebUIFactory {
		public static IWebUI Create( WebUIConfiguration configuration ) {
			return new ConsoleWebUI();
		}

		class ConsoleWebUI : IWebUI {
			public Task ExecuteAsync( Uri startUrl, Uri endUrl ) {
				Console.Out.WriteLine( "web UI (stand-in) opens " + startUrl.AbsoluteUri );
				return Task.CompletedTask;
			}
		}
	}
}
