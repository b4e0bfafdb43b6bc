using SYNCROOM;

namespace CommonAPI.Services;

internal static class Services
{
    /// <summary>
    /// The no-error code of a service notification.
    /// </summary>
    internal const ServiceError.ErrorCode Success = ServiceError.ErrorCode.None;
}
