/*
 * An exception that carries an integer upload error code, readable through ErrorCode.
 */
using System;
namespace Service.Garsatra.Transport
{
    public class GarsatraUploadException : Exception
    {
        public GarsatraUploadException(int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
