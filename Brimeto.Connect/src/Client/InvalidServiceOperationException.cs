using System;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// An error that the Connect service answers with; <see cref="ErrorCode"/> names it, and <see cref="Exception.Data"/> carries its details (such as "complianceUrl").
    /// </summary>
    public class InvalidServiceOperationException : Exception
    {
        public InvalidServiceOperationException(string errorCode, string message)
            : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
