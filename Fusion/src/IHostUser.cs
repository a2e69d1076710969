/*
 * Groups a user's authentication, authorization, profile, cookie and credential services as
 * read-only properties, each marked usable from any thread; Cookies and Credentials use the
 * System.Net types CookieContainer and ICredentials.
 */
using System.Net;

namespace Fusion {
    public interface IHostUser {
        [Threading( "This property can be used from any thread.")]
        IUserAuthentication Authentication { get; }
        [Threading( "This property can be used from any thread.")]
        IUserAuthorization  Authorization { get; }
        [Threading( "This property can be used from any thread.")]
        CookieContainer     Cookies { get; }
        [Threading( "This property can be used from any thread.")]
        ICredentials        Credentials { get; }
        [Threading( "This property can be used from any thread.")]
        IUserProfile        Profile { get; }
    }
}
