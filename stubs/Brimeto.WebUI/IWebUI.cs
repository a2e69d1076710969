// Stand-in for the Brimeto.WebUI sign-in web component (cannot be had): the web view that shows
// a page until the browser reaches the end URL.
using System;
using System.Threading.Tasks;

namespace Brimeto.WebUI {
	public interface IWebUI {
		Task ExecuteAsync( Uri startUrl, Uri endUrl );
	}
}
