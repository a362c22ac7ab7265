using System;

namespace AlreNor.Services.DevTools.Request
{
    public enum ERROR_STATUS
    {
        UNKNOWN_ERROR,
        NETWORK_ERROR,
        BAD_REQUEST,
        NOT_FOUND
    }

    /// <summary>
    /// An error of the SDK or one answered by the cloud, with its status.
    /// </summary>
    public class AlreNorError : Exception
    {
        public AlreNorError(ERROR_STATUS status, string message) : base(message)
        {
            Status = status;
        }

        public ERROR_STATUS Status { get; private set; }
    }
}
