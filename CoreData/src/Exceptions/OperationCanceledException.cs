using System;

namespace Core.Data.Exceptions
{
    /// <summary>
    /// The user canceled the running operation.
    /// </summary>
    public class OperationCanceledException : Exception
    {
    }
}
