namespace Fusion
{
    /// <summary>
    /// Describes a result of authorization request.
    /// </summary>
    public enum AuthorizationResult
    {
        /// <summary>
        /// Authorization was success.
        /// </summary>
        Success,
        /// <summary>
        /// Authorization timeout occurred.
        /// </summary>
        Timeout,
        /// <summary>
        /// Access denied.
        /// </summary>
        AccessDenied,
        /// <summary>
        /// Access expired.
        /// </summary>
        AccessExpired
    }
}
