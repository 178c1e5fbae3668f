/*
 * Fetches the account's bucket names from S3 with the stored access key, decrypted secret and
 * region, and stores them in the persisted settings, making the first name the selected bucket.
 * Any exception along the way is shown as a notification and written to the log instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data.Commands;
using Core.Data.Helpers;
using Core.Data.Logger;
using Core.Data.Managers;
using Service.AmazonS3.Properties;
using Service.AmazonS3.Transport;
using Service.Core.Transport;

namespace Service.AmazonS3.Commands
{
    public class LoadS3BucketsCommand : MainCommand
    {
        protected override async void ImplementCommand()
        {
            try
            {
                var request = new S3ListBucketsRequest();
                List<string> buckets = await request.ListBuckets(
                    new AmazonRequestSettings(Settings.Default.AccessKeyId,
                        CryptoHelper.Decrypt(Settings.Default.SecretAccessKey, "ImplementCommand"),
                        "/", Settings.Default.Region));
                // A null or empty result leaves the stored list and selected bucket as they were,
                // and no notification is shown.
                if (buckets!=null && buckets.Count > 0)
                {
                    FillBucketsValues(buckets);
                    NotificationManager.ShowSimpleText(Resources.Notify_ListS3BucketsUpdateed);
                }
            }
            catch(Exception ex)
            {
                NotificationManager.ShowSimpleText(ex.Message);
                LogManager.WriteExceptionToLog(ex);
            }
        }

        private void FillBucketsValues(List<string> buckets)
        {
            // Cleared first so names from an earlier load don't remain.
            Settings.Default.BucketList.Clear();
            
            foreach (string name in buckets)
            {
                Settings.Default.BucketList.Add(name);
            }
            // Selects the first name, e.g. ["logs", "media"] gives "logs".
            Settings.Default.BucketName=Settings.Default.BucketList.FirstOrDefault();
        }
    }
}
