namespace Fusion
{
    /// <summary>
    /// Describes a result of authentication request.
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// Authentication was success.
        /// </summary>
        Success,
        /// <summary>
        /// Authentication timeout occurred.
        /// </summary>
        Timeout,
        /// <summary>
        /// Invalid credential was provided.
        /// </summary>
        InvalidCredential,
        /// <summary>
        /// Expired credential was provided.
        /// </summary>
        ExpiredCredential
    }
}
