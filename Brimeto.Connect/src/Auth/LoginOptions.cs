using System;
using Brimeto.WebUI;

namespace Brimeto.Connect.Auth
{
    /// <summary>
    /// Specifies the behavior of <see cref="Brimeto.Connect.Client.LoginExtensions.LoginAsync(Brimeto.Connect.Client.IBrimetoConnectClient,string,LoginOptions,System.Threading.CancellationToken)"/> when user needs to finish an identity flow at Brimeto Connect portal.
    /// </summary>
    public class LoginOptions
    {
        #region [Constructor(s)]

        /// <summary>
        /// Creates a new instance of <see cref="LoginOptions"/> class with default configuration.
        /// </summary>
        public LoginOptions() { }

        /// <summary>
        /// Creates a new instance of <see cref="LoginOptions"/> class with the given urls and configuration.
        /// A configuration object can allow to add web ui extensions hence allow an app to open an url.
        /// </summary>
        /// <param name="profileCompletionUri">
        /// A url that is going to display in web ui component for a user to start an identity flow.
        /// </param>
        /// <param name="profileCompletedUri">
        /// A url that a predefined end url for an identity flow.
        /// </param>
        /// <param name="configuration">
        /// Options to configure web ui component that are displayed for user identity flows.
        /// </param>
        public LoginOptions(Uri profileCompletionUri, Uri profileCompletedUri, WebUIConfiguration configuration = null)
        {
            this.ProfileCompletionUri = profileCompletionUri;
            this.ProfileCompletedUri = profileCompletedUri;
            this.Configuration = configuration;
        }

        #endregion

        #region [Properties]

        /// <summary>
        /// Options to configure web ui component that are displayed for user identity flows.
        /// </summary>
        public WebUIConfiguration Configuration { get; set; }

        /// <summary>
        /// A url that is going to display in web ui component for a user to start an identity flow.
        /// </summary>
        public Uri ProfileCompletionUri { get; set; }

        /// <summary>
        /// A url that a predefined end url for an identity flow.
        /// </summary>
        public Uri ProfileCompletedUri { get; set; }

        /// <summary>
        /// A desired language for an identity flow web ui to be displayed.
        /// This value is not guaranteeing to be honored, it is just a hint to an identity flow.
        /// </summary>
        public string Language { get; set; }

        #endregion
    }
}
