using Newtonsoft.Json;
using Service.Core.Transport.Methods;

namespace Service.Garsatra.API.Methods
{
    /// <summary>
    /// The API's answer to a request it refused: an error status with {"code": ..., "message": ...}.
    /// </summary>
    public sealed class ErrorResponse : Response
    {
        /// <summary>
        /// The API's error code; the HTTP status when the answer gave none.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// The error an answer with the status and text tells of: its JSON when it is the API's
        /// error form, else the text, under the status as code.
        /// </summary>
        internal static ErrorResponse FromAnswer(int status, string text)
        {
            ErrorResponse error = null;
            try
            {
                error = JsonConvert.DeserializeObject<ErrorResponse>(text);
            }
            catch (JsonException)
            {
            }
            error = error ?? new ErrorResponse { Message = text };
            error.Code = error.Code == 0 ? status : error.Code;
            return error;
        }
    }
}
