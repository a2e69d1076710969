using System.Net;

namespace Fusion.Testing
{
   /// <summary>
   /// User services of the testing host: each one is whatever the test sets, null until then,
   /// except a fresh cookie container.
   /// </summary>
   public class HostUser : IHostUser
   {
      public HostUser()
      {
         Cookies = new CookieContainer();
      }

      public IUserAuthentication Authentication { get; set; }
      public IUserAuthorization Authorization { get; set; }
      public CookieContainer Cookies { get; set; }
      public ICredentials Credentials { get; set; }
      public IUserProfile Profile { get; set; }
   }
}
