/*
 * Tests sign-in, folder listing and upload in the Dropbox service against a replacement library
 * that keeps its storage under a temporary root. The constructor points that library at a fresh
 * root through an environment variable and sets a new access token, and AccountFolder expects
 * exactly one folder under that root. Sign-in is driven by calling Auth to record an authorize
 * URI, pulling its state out, and passing Login a redirect address that carries a token and that
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Dropbox.Api;
using Service.Core;
using Service.Dropbox;
using Service.Dropbox.Entities;
using Service.Dropbox.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs against the Dropbox.Api replacement, which keeps each test's account in a fresh folder.
    /// </summary>
    public class DropboxTests
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dropbox-" + Guid.NewGuid().ToString("N"));

        public DropboxTests()
        {
            // Every test gets its own root, so the single folder AccountFolder expects belongs to
            // this test.
            Environment.SetEnvironmentVariable("DROPBOX_STUB_ROOT", _root);
            Settings.Default.AccessToken = "token-" + Guid.NewGuid().ToString("N");
            Settings.Default.Directory = "";
        }

        private string AccountFolder => Directory.GetDirectories(_root).Single();

        private static string AuthorizeState()
        {
            DropboxService.Auth();
            // Captures the state query parameter, up to the next '&', from the last authorize URI.
            return Regex.Match(DropboxOAuth2Helper.LastAuthorizeUri.Query, "[?&]state=([^&]+)").Groups[1].Value;
        }

        private static void Login(string token, string state)
        {
            // The token and state travel in the fragment after '#', the form a token redirect
            // uses.
            DropboxService.Login($"app://dropbox/auth#access_token={token}&token_type=bearer&state={state}&uid=7");
        }

        [Fact]
        public void SignInTakesTheTokenOnlyForTheStateOfTheLastRequest()
        {
            // The client id is passed encrypted, and the authorize URI checked below carries it
            // decrypted as client-id.
            DropboxService.SetupClient(CryptoHelper.Encrypt("client-id"), "app://dropbox/auth");
            Settings.Default.AccessToken = "";
            var stale = AuthorizeState();
            var state = AuthorizeState();

            Assert.StartsWith("https://www.dropbox.com/oauth2/authorize?response_type=token&client_id=client-id&redirect_uri=app",
                DropboxOAuth2Helper.LastAuthorizeUri.AbsoluteUri);
            Assert.NotEqual(stale, state);
            // Only the newest state is accepted: the earlier one throws and leaves the token
            // empty.
            Assert.Throws<ArgumentException>(() => Login("stale", stale));
            Assert.Equal("", Settings.Default.AccessToken);

            state = AuthorizeState();
            Login("tok", state);
            Assert.Equal("tok", Settings.Default.AccessToken);
            // A state works only once; replaying it throws and keeps the token already stored.
            Assert.Throws<ArgumentException>(() => Login("replayed", state));
            Assert.Equal("tok", Settings.Default.AccessToken);

            Settings.Default.Directory = "/Shots";
            // Logout clears both the token and the chosen directory.
            DropboxService.Logout();
            Assert.Equal("", Settings.Default.AccessToken);
            Assert.Equal("", Settings.Default.Directory);
        }

        [Fact]
        public async Task ListDirectoryGivesFolderNamesSortedAndClimbsFromAFolderThatIsGone()
        {
            Assert.Empty(await DropboxService.ListDirectory());
            Directory.CreateDirectory(Path.Combine(AccountFolder, "b"));
            Directory.CreateDirectory(Path.Combine(AccountFolder, "a", "x"));
            File.WriteAllText(Path.Combine(AccountFolder, "c.txt"), "");
            File.WriteAllText(Path.Combine(AccountFolder, "a", "f.txt"), "");

            // Only folders are listed, not files, and only at the top level, sorted by name.
            Assert.Equal(new[] { "a", "b" }, await DropboxService.ListDirectory());

            Settings.Default.Directory = "/a/gone/deeper";
            // From a directory that does not exist, the listing climbs to the nearest existing
            // parent, /a, lists that, and stores it as the new directory.
            Assert.Equal(new[] { "x" }, await DropboxService.ListDirectory());
            Assert.Equal("/a", Settings.Default.Directory);

            Settings.Default.AccessToken = "";
            // Without a token the result is null rather than an empty list, which sets "not signed
            // in" apart from an empty folder.
            Assert.Null(await DropboxService.ListDirectory());
        }

        [Fact]
        public async Task UploadStoresTheFileRenamedOnAClashAndGivesTheLinkOfEachType()
        {
            Settings.Default.Directory = "/Shots";
            // The name holds a space and two characters outside ASCII, and the stored name is
            // shot_one.png: the space becomes an underscore and those characters are dropped.
            var file = TestFiles.Create("shot \U0001F44D\U0001F3FDone.png", 300);
            // Sets the link type the uploader asks for before each upload; the same file goes up
            // every time, so each call clashes with the name stored before it.
            Task<UploadResult> Upload(LinkType type)
            {
                DropboxUploader.GetLinkType = () => type;
                return DropboxUploader.Instance.UploadFile(new UploadParameters(file));
            }
            string Preview(string name) => "https://www.dropbox.com/preview" + Uri.EscapeDataString("/Shots/" + name);
            string Link(string host, string name) => "^https://" + Regex.Escape(host) + "/s/[0-9a-z]+/" + Regex.Escape(Uri.EscapeDataString(name));

            var page = Assert.IsType<UploadSuccessResult>(await Upload(LinkType.PublicUrlPage));
            Assert.Equal(Preview("shot_one.png"), page.Url);
            Assert.Matches(Link("www.dropbox.com", "shot_one.png") + @"\?dl=0$", page.UrlShare);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(AccountFolder, "Shots", "shot_one.png")));

            var direct = Assert.IsType<UploadSuccessResult>(await Upload(LinkType.PublicUrlDirect));
            // A clash adds " (1)", " (2)" and so on before the extension.
            Assert.Equal(Preview("shot_one (1).png"), direct.Url);
            Assert.Matches(Link("dl.dropboxusercontent.com", "shot_one (1).png") + "$", direct.UrlShare);

            var privatePage = Assert.IsType<UploadSuccessResult>(await Upload(LinkType.PrivateUrlPage));
            Assert.Equal(Preview("shot_one (2).png"), privatePage.Url);
            // A private page link is the preview URL itself.
            Assert.Equal(privatePage.Url, privatePage.UrlShare);

            // A private direct link fails, yet the file is still stored under the next free name.
            Assert.IsType<UploadFailResult>(await Upload(LinkType.PrivateUrlDirect));
            Assert.True(File.Exists(Path.Combine(AccountFolder, "Shots", "shot_one (3).png")));
        }
    }
}
