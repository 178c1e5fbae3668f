/*
 * Exercises the account client from end to end against the stub server: e-mail and OAuth sign-in,
 * the folder list, multipart upload with its progress and cancel, and the plan check. Every test
 * signs in through LoginManager.ProcessResponse and then reads the shared Settings.Default and
 * LicenseHelper state, so the constructor logs out first and each test starts signed out. The
 * stub's controls both set up accounts, consents and plans and read back what the server stored,
 * so results are checked on the server side as well as in the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Newtonsoft.Json.Linq;
using Service.Core;
using Service.Garsatra;
using Service.Garsatra.API.File.MultipartUpload;
using Service.Garsatra.API.Folder;
using Service.Garsatra.API.Login.Facebook;
using Service.Garsatra.API.Login.Garsatra;
using Service.Garsatra.API.Login.Google;
using Service.Garsatra.API.Methods;
using Service.Garsatra.Managers;
using Service.Garsatra.Properties;
using Service.Garsatra.Transport.MultipartUpload;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs against the stub server's stand-in for the account API; each test but the e-mail one
    /// adds an account of its own through the server's controls.
    /// </summary>
    public class AccountTests
    {
        public AccountTests()
        {
            StubServer.Use();
            GarsatraUploader.Logout();
        }

        /// <summary>
        /// Calls a control of the stub's account API; a failed call throws.
        /// </summary>
        private static JObject Control(string name, string query, string body = null)
        {
            // The query goes after a '?' exactly as given, with no escaping; a body, when there is
            // one, is passed as UTF-8 bytes, and the answer is parsed as a JSON object.
            return JObject.Parse(StubServer.Control(name + "?" + query, body == null ? null : Encoding.UTF8.GetBytes(body)));
        }

        private static async Task<string> SignInNewAccount()
        {
            // A fresh GUID in the address keeps each test's account apart from every other, so the
            // per-account file and upload counts read later belong only to this test.
            var mail = $"user-{Guid.NewGuid():N}@filehost.example";
            Control("account_add", $"mail={mail}&password=secret");
            LoginManager.ProcessResponse(await new GarsatraLoginRequest(mail, "secret").Post());
            // The stored e-mail is the sign that ProcessResponse accepted the login.
            Assert.Equal(mail, Settings.Default.Email);
            return mail;
        }

        [Fact]
        public async Task EmailSignInStoresTheTokenAndUserAndAWrongPasswordDoesNot()
        {
            // The refused attempt comes first, while the constructor has left the client signed
            // out, so the asserts show that a 401 ErrorResponse leaves no ability to upload and no
            // e-mail behind.
            var refused = await new GarsatraLoginRequest("demo@filehost.example", "wrong").Post();
            LoginManager.ProcessResponse(refused);
            Assert.Equal(401, Assert.IsType<ErrorResponse>(refused).Code);
            Assert.False(GarsatraUploader.Instance.IsAbleToUpload);
            Assert.Null(Settings.Default.Email);

            LoginManager.ProcessResponse(await new GarsatraLoginRequest("demo@filehost.example", "demo-password").Post());
            // The stored token must decrypt to something non-empty and must differ from its
            // decrypted form, which shows it is kept encrypted in the settings.
            var token = CryptoHelper.Decrypt(Settings.Default.Token);
            Assert.NotEmpty(token);
            Assert.NotEqual(token, Settings.Default.Token);
            Assert.Equal("Demo User", Settings.Default.UserName);
            Assert.Equal("demo@filehost.example", Settings.Default.Email);
            // The folder list succeeding here, and failing with 401 after logout in the folder
            // test, ties the list to the stored sign-in.
            Assert.IsType<FolderListResponse>(await new FolderListRequest().Post());
        }

        [Fact]
        public async Task BothOAuthFlowsGetTheirStateAndSignInWithTheCode()
        {
            var googleMail = $"google-{Guid.NewGuid():N}@filehost.example";
            // Google and Facebook each have their own GenerateState types, hence the full names.
            // The state from the client goes to the stub's consent control, which answers with a
            // code; the login request then sends that code back together with the same state.
            var googleState = ((Service.Garsatra.API.Login.Google.GenerateStateResponse)await new Service.Garsatra.API.Login.Google.GenerateStateRequest().Post()).State;
            var googleCode = (string)Control("oauth_consent", $"provider=google&state={googleState}&mail={googleMail}")["code"];
            LoginManager.ProcessResponse(await new GoogleLoginRequest(googleState, googleCode).Post());
            Assert.Equal(googleMail, Settings.Default.Email);

            // Logging out between the two flows makes the Facebook check prove its own sign-in
            // rather than one left over from Google.
            GarsatraUploader.Logout();
            var facebookMail = $"facebook-{Guid.NewGuid():N}@filehost.example";
            var facebookState = ((Service.Garsatra.API.Login.Facebook.GenerateStateResponse)await new Service.Garsatra.API.Login.Facebook.GenerateStateRequest().Post()).State;
            var facebookCode = (string)Control("oauth_consent", $"provider=facebook&state={facebookState}&mail={facebookMail}")["code"];
            LoginManager.ProcessResponse(await new FacebookLoginRequest(facebookState, facebookCode).Post());
            Assert.Equal(facebookMail, Settings.Default.Email);
        }

        [Fact]
        public async Task FolderListGivesTheAccountsFoldersWithUnsortedForTheOneWithoutTitle()
        {
            await SignInNewAccount();
            var folders = Assert.IsType<FolderListResponse>(await new FolderListRequest().Post()).Folders;
            // A new account holds two folders, listed in this order; ToString gives Screenshots
            // for the folder whose Title is Screenshots, which the upload test relies on, and
            // Unsorted for the other one.
            Assert.Equal(new[] { "Unsorted", "Screenshots" }, folders.Select(r => r.ToString()));
            Assert.All(folders, r => Assert.NotEmpty(r.Identity));

            GarsatraUploader.Logout();
            // After logout the same request is refused with 401, so the list depends on the
            // signed-in token.
            Assert.Equal(401, Assert.IsType<ErrorResponse>(await new FolderListRequest().Post()).Code);
        }

        [Fact]
        public async Task MultipartUploadSendsEveryPartIntoTheFolderGiven()
        {
            var mail = await SignInNewAccount();
            var folder = ((FolderListResponse)await new FolderListRequest().Post()).Folders.Single(r => r.Title == "Screenshots").Identity;
            // 11 * 1024 * 1024 + 123 gives 11,534,459 bytes, the exact length the server's stored
            // size is compared with below.
            var path = TestFiles.Create("parts.png", 11 * 1024 * 1024 + 123);
            // An unknown folder id gives a 404 ErrorResponse rather than an exception; a separate
            // facade and key keep its events out of the list below.
            Assert.Equal(404, Assert.IsType<ErrorResponse>(await new MultipartUploadFacade(Guid.NewGuid()).Upload(path, "no-such-folder")).Code);

            var key = Guid.NewGuid();
            var percents = new List<double>();
            var facade = new MultipartUploadFacade(key);
            // Events carrying another key are recorded as -1, which would break both the
            // ascending-order check and the positive-first check.
            facade.UploadPercent += (k, value) => percents.Add(k == key ? value : -1);
            var done = Assert.IsType<ConfirmResponse>(await facade.Upload(path, folder));

            // Progress must never go down, must start above zero and must end at 100 within six
            // decimal places.
            Assert.Equal(percents.OrderBy(r => r), percents);
            Assert.True(percents[0] > 0);
            Assert.Equal(100, percents.Last(), 6);
            var account = Control("account", "mail=" + mail);
            var file = Assert.Single(account["files"]);
            Assert.Equal(done.FileId, (string)file["id"]);
            Assert.Equal(folder, (string)file["folder_id"]);
            Assert.Equal(new FileInfo(path).Length, (long)file["size"]);
            Assert.Equal(CryptoHelper.CalculateMD5(path), (string)file["md5"]);
            // The account's uploads count is back to 0 once the file is stored.
            Assert.Equal(0, (int)account["uploads"]);
        }

        [Fact]
        public async Task CancelDuringAnUploadEndsInACancelResponseAndTheStandInDropsIt()
        {
            var mail = await SignInNewAccount();
            // Exactly 11 MiB, 11,534,336 bytes.
            var path = TestFiles.Create("cancel.png", 11 * 1024 * 1024);
            var facade = new MultipartUploadFacade(Guid.NewGuid());
            var last = 0.0;
            facade.UploadPercent += (k, value) =>
            {
                last = value;
                // Cancelling from inside the progress handler once past 20 percent ends the
                // upload; the exception raised by ThrowCancelException does not escape Upload,
                // which returns a CancelResponse instead.
                if (value > 20)
                    MultipartUploadFacade.ThrowCancelException();
            };

            // No folder is given here, so a null folder must be accepted.
            Assert.IsType<CancelResponse>(await facade.Upload(path, null));
            // The last value seen lies between 20 and 99, so progress stopped soon after the
            // cancel and well short of completion.
            Assert.InRange(last, 20, 99);
            var account = Control("account", "mail=" + mail);
            // After the cancel, no file is stored and the uploads count is 0.
            Assert.Empty(account["files"]);
            Assert.Equal(0, (int)account["uploads"]);
        }

        [Fact]
        public async Task PlanCheckGivesTheFreePlanUnlessTheTestSetsAnotherAndLogoutEndsIt()
        {
            var mail = await SignInNewAccount();
            // With no plan set through the stub, a fresh account reports the free plan.
            await LicenseHelper.CheckUserAsync();
            AssertFreePlan();

            // The JSON body overrides three plan fields for this account only; CheckUserAsync has
            // to be called again before LicenseHelper shows them.
            Control("account_plan", "mail=" + mail, "{\"isLimitsEnabled\": false, \"storageFtp\": true, \"maxFileSize\": 5}");
            await LicenseHelper.CheckUserAsync();
            Assert.False(LicenseHelper.IsLimitsEnabled);
            Assert.True(LicenseHelper.StorageFtp);
            Assert.Equal(5, LicenseHelper.MaxFileSize);

            // Logout clears the user name and e-mail, and the next check falls back to the free
            // plan, so no plan values are kept from the signed-in account.
            GarsatraUploader.Logout();
            Assert.False(GarsatraUploader.Instance.IsAbleToUpload);
            Assert.Null(Settings.Default.UserName);
            Assert.Null(Settings.Default.Email);
            await LicenseHelper.CheckUserAsync();
            AssertFreePlan();
        }

        /// <summary>
        /// The free plan as the tests expect it: limits on, no FTP or S3 storage, 10,485,760 bytes
        /// per file, five image extensions, 100 uploads a month with none used, and 1,073,741,824
        /// bytes of storage with none used.
        /// </summary>
        private static void AssertFreePlan()
        {
            Assert.False(LicenseHelper.IsBanned);
            Assert.True(LicenseHelper.IsLimitsEnabled);
            Assert.False(LicenseHelper.TemporaryDisabled);
            Assert.False(LicenseHelper.StorageFtp);
            Assert.False(LicenseHelper.StorageS3);
            Assert.True(LicenseHelper.StorageGarsatra);
            Assert.Equal(10 * 1024 * 1024, LicenseHelper.MaxFileSize);
            Assert.Equal("png jpg jpeg gif bmp", LicenseHelper.AllowedExtensions);
            Assert.Equal(100, LicenseHelper.MonthlyUpload);
            Assert.Equal(0, LicenseHelper.UploadsThisPeriod);
            Assert.Equal(0, LicenseHelper.CurrentStorageVolume);
            Assert.Equal(1024L * 1024 * 1024, LicenseHelper.MaxStorageVolume);
        }
    }
}
