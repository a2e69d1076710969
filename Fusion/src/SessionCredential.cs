/*
 * The user name and password that a user typed into the credential dialog for this session.
 */
using System.Security;

namespace Fusion {
public sealed class SessionCredential {

    public SessionCredential(string userName, SecureString password) {
        UserName = userName;
        Password = password;
    }

    public string UserName { get; private set; }

    public SecureString Password { get; private set; }
}

}
