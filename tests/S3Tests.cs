/*
 * Tests the S3 bucket commands and S3Uploader against the account supplied by the shared
 * MotoAccount fixture. Each test creates its own bucket through UseNewBucket, which also points
 * the global Settings.Default at that bucket. The uploader and LoadS3BucketsCommand read their
 * configuration from those settings, so each test changes them between calls to steer the next
 * check or upload. The tests cover filling the bucket list, CheckConnection saving the bucket
 * address, an upload with path and progress, and the ways a connection or upload fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Core.Data.Managers;
using Service.AmazonS3;
using Service.AmazonS3.Commands;
using Service.AmazonS3.Properties;
using Service.Core;
using Xunit;

namespace Tests
{
    public class S3Tests : IClassFixture<MotoAccount>
    {
        private readonly MotoAccount _account;

        public S3Tests(MotoAccount account)
        {
            _account = account;
        }

        private async Task<string> UseNewBucket(string region, string secretKey = null)
        {
            // "b" plus twelve lowercase hex digits gives a 13-character name that starts with a
            // letter and differs in every test, so no two tests share a bucket.
            var bucket = "b" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await _account.CreateBucket(bucket, region);
            Settings.Default.AccessKeyId = _account.AccessKeyId;
            // The bucket is always created with the account's real key, but the stored key can be
            // a different one; it is stored encrypted because that is how the uploader reads it.
            Settings.Default.SecretAccessKey = CryptoHelper.Encrypt(secretKey ?? _account.SecretKey);
            Settings.Default.BucketName = bucket;
            Settings.Default.Region = region;
            // Clearing the address makes CheckConnection work it out again rather than reuse one
            // from an earlier test.
            Settings.Default.BucketAddress = "";
            Settings.Default.Path = "/";
            return bucket;
        }

        [Fact]
        public async Task LoadBucketsFillsTheListAndSelectsTheFirst()
        {
            var first = await UseNewBucket("us-east-1");
            var second = await UseNewBucket("eu-west-1");
            // The second bucket left the region at eu-west-1, so it is set back. The list is
            // cleared so that only the command can fill it.
            Settings.Default.Region = "us-east-1";
            Settings.Default.BucketList.Clear();
            var shown = new TaskCompletionSource<string>();
            // The command finishes asynchronously and reports by notification. TrySetResult keeps
            // only the first title.
            NotificationManager.SimpleTextHandler = (title, message, timeout, onClick) => shown.TrySetResult(title);
            try
            {
                new LoadS3BucketsCommand().Execute();
                // If no notification arrives within 30 seconds, the test fails instead of hanging.
                Assert.Same(shown.Task, await Task.WhenAny(shown.Task, Task.Delay(30000)));
            }
            finally
            {
                NotificationManager.SimpleTextHandler = null;
            }

            Assert.Equal(Resources.Notify_ListS3BucketsUpdateed, await shown.Task);
            // Both buckets are listed even though they were created in different regions.
            Assert.Contains(first, Settings.Default.BucketList);
            Assert.Contains(second, Settings.Default.BucketList);
            Assert.Equal(Settings.Default.BucketList[0], Settings.Default.BucketName);
        }

        [Fact]
        public async Task BucketTestSavesTheAddressOfAnExistingBucketOnly()
        {
            var bucket = await UseNewBucket("eu-west-1");

            Assert.True(await S3Uploader.Instance.CheckConnection());
            // A successful check stores the virtual-hosted address that includes the bucket's
            // region.
            Assert.Equal($"https://{bucket}.s3.eu-west-1.amazonaws.com", Settings.Default.BucketAddress);

            Settings.Default.BucketName = bucket + "-missing";
            Assert.False(await S3Uploader.Instance.CheckConnection());
            // A failed check for a missing bucket keeps the address saved by the earlier check.
            Assert.Equal($"https://{bucket}.s3.eu-west-1.amazonaws.com", Settings.Default.BucketAddress);
        }

        [Fact]
        public async Task UploadPutsTheBytesInTheBucketAndReturnsTheLink()
        {
            var bucket = await UseNewBucket("us-east-1");
            Settings.Default.Path = "/shots/";
            Settings.Default.BaseUrl = $"https://{bucket}.s3.amazonaws.com/";
            // The space in "shot 1.png" becomes an underscore in both the object key and the
            // returned link.
            var file = TestFiles.Create("shot 1.png", 300000);
            var args = new UploadParameters(file);
            double? progress = null;
            // Only this upload's progress key is recorded, and its last value must be 100.
            ProgressManager.ShowProgress = (key, value) => { if (key == args.UploadProgressKey) progress = value; };
            try
            {
                // The upload goes to BucketAddress (the last test makes an upload fail by pointing
                // that at a missing bucket), so CheckConnection runs first to fill it.
                Assert.True(await S3Uploader.Instance.CheckConnection());
                var result = Assert.IsType<UploadSuccessResult>(await S3Uploader.Instance.UploadFile(args));

                Assert.Equal($"https://{bucket}.s3.amazonaws.com/shots/shot_1.png", result.Url);
                Assert.Equal(100, progress);
                // The object is read back through the account's own signed GET to compare it byte
                // for byte with the local file.
                Assert.Equal(File.ReadAllBytes(file),
                    await _account.Send("GET", bucket + ".s3.us-east-1.amazonaws.com", "/shots/shot_1.png", "us-east-1"));
            }
            finally
            {
                ProgressManager.ShowProgress = null;
            }
        }

        [Fact]
        public async Task AWrongSecretKeyOrAMissingBucketFails()
        {
            await UseNewBucket("us-east-1", "wrong" + _account.SecretKey);
            // The bucket exists, but the stored key is not the account's, so the check fails.
            Assert.False(await S3Uploader.Instance.CheckConnection());

            Settings.Default.SecretAccessKey = CryptoHelper.Encrypt(_account.SecretKey);
            // With the real key the check passes and fills BucketAddress, so the upload below can
            // fail only because of the wrong key set just before it.
            Assert.True(await S3Uploader.Instance.CheckConnection());
            var file = TestFiles.Create("a.txt", 10);
            Settings.Default.SecretAccessKey = CryptoHelper.Encrypt("wrong" + _account.SecretKey);
            Assert.IsType<UploadFailResult>(await S3Uploader.Instance.UploadFile(new UploadParameters(file)));

            Settings.Default.SecretAccessKey = CryptoHelper.Encrypt(_account.SecretKey);
            // The key is right again, but the address names a bucket that does not exist.
            Settings.Default.BucketAddress = "https://missing-bucket.s3.us-east-1.amazonaws.com";
            Assert.IsType<UploadFailResult>(await S3Uploader.Instance.UploadFile(new UploadParameters(file)));
        }
    }
}
