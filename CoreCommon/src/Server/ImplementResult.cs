/*
 * Reports an operation's outcome as success, incorrect or fail.
 */
namespace Core.Common.Server
{
    public enum ImplementResult
    {
        Success,
        Incorrect,
        Fail
    }
}
