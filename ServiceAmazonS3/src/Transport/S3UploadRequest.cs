/*
 * Uploads one file to S3 as a PUT to the bucket address joined with the path in the bucket.
 * UploadFile keeps the upload settings in a field that the request hooks read later:
 * FillExtraRequestInformation takes the length and type from it, and ProcessRequestStream lets it
 * write the body while its progress events are passed on through Percent. The response is read
 * afterwards, and any status other than 200 OK becomes an exception.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Core.Data.Managers;
using Service.Core.Transport;
using System.IO;
using Service.Core.Transport.Exceptions;

namespace Service.AmazonS3.Transport
{
    internal class S3UploadRequest : GenericAmazonRequest
    {
        private const string Address = "{0}{1}";

        public event ProgressManager.SetProgressDelegate Percent;

        private AmazonUploadRequestSettings _uploadSettings;


        internal HttpSettingsWrapper HttpSettings = new HttpSettingsWrapper();

        protected void OnPercent(Guid key, double value)
        {
            var handler = Percent;
            if (handler != null) handler(key, value);
        }

        public async Task UploadFile(AmazonUploadRequestSettings theUploadSettings)
        {
            try
            {
                // Set before the request runs because the overrides below read this field during
                // PerformRequest.
                _uploadSettings = theUploadSettings;
                SetupRequest(string.Format(Address, theUploadSettings.BucketAddress, theUploadSettings.PathInBucket), theUploadSettings, true, theUploadSettings.PayloadHash,
                    HttpSettings.Value);

                await PerformRequest();
            }
            catch (TransportException)
            {
                throw;
            }
            catch(WebException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // TransportException and WebException pass up unchanged; any other exception is
                // wrapped in a TransportException with its message added.
                throw new TransportException("Can't upload file to bucket due to " + ex.Message, ex);
            }
        }

        protected override int Timeout
        {
            get { return 2000; }
        }

        protected override string Method
        {
            get { return "PUT"; }
        }

        protected override bool DoesWriteRequest
        {
            get { return true; }
        }

        protected override void FillExtraRequestInformation(ref HttpWebRequest request)
        {
            request.ContentLength = _uploadSettings.ContentLength;
            request.ContentType = _uploadSettings.ContentType;
        }
        
        protected override void ProcessRequestStream(Stream requestStream)
        {
            // Subscribed only while the body is written; the finally unsubscribes even if
            // WriteData throws, so the settings object stops forwarding progress to this request
            // afterwards.
            _uploadSettings.UploadedPercent += uploadSettings_UploadedPercent;

            try
            {
                _uploadSettings.WriteData(requestStream);
            }
            finally
            {
                _uploadSettings.UploadedPercent -= uploadSettings_UploadedPercent;
            }
        }

        private void uploadSettings_UploadedPercent(Guid key, double percent)
        {
            OnPercent(key, percent);
        }

        protected override void ProcessResponse(WebResponse response)
        {
            string messageData = string.Empty;

            // If the body can't be read, messageData stays empty and the checks below still run.
            try
            {
                using (var dataStream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(dataStream))
                    {
                        messageData = reader.ReadToEnd();
                    }
                }
            }
            catch
            {
            }

            var httpWebResponse = response as HttpWebResponse;
            if (httpWebResponse==null)
            {
                // A response that isn't HTTP carries no status code to check.
                throw new TransportException("Cant upload file due to " + messageData);
            }

            // Only 200 OK counts as success; e.g. a 403 raises an HttpException with the status
            // and the server's reply text.
            if (httpWebResponse.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpException(string.Format("Status code = {0}. Server answer = {1}", httpWebResponse.StatusCode,
                    messageData));
            }
        }

    }
}
