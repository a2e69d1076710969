// Stand-in for the Brimeto.WebUI sign-in web component (cannot be had): the options that the
// caller hands to WebUIFactory.Create. The stand-in reads none of them.
namespace Brimeto.WebUI {
	public class WebUIConfiguration {
	}
}
