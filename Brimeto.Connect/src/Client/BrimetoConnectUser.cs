namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The user that the Connect service returns on a login.
    /// </summary>
    public class BrimetoConnectUser
    {
        public string Id { get; set; }

        public string Email { get; set; }
    }
}
