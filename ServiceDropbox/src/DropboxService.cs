/*
 * Handles Dropbox sign-in, sign-out and folder browsing through static state and the user
 * Settings. SetupClient must run first to store the decrypted client id and redirect URI. Auth
 * then opens the browser with a fresh random state, and Login accepts the redirect only if its
 * state matches, storing the returned token in Settings. Logout clears the token and the chosen
 * directory. ListDirectory lists the folder named in the Directory setting and returns its
 * subfolder names, moving the setting up to the parent folder when the stored folder no longer
 * exists.
 */
using Core.Data.Helpers;
using Core.Data.Logger;
using Core.Data.Managers;
using Dropbox.Api;
using Dropbox.Api.Files;
using Service.Dropbox.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Service.Dropbox
{
    public static class DropboxService
    {
        /// <summary>
        /// Decrypted client id; it stays null until SetupClient runs, and Auth refuses to go on
        /// while it is null.
        /// </summary>
        private static string _clientId;
        private static string _redirectUri;
        /// <summary>
        /// State of the pending authorization: Auth sets it and Login consumes it, so only the
        /// latest Auth's response is accepted, and only once.
        /// </summary>
        private static string _state;

        /// <summary>
        /// Изначальная настройка клиента Dropbox.
        /// </summary>
        public static void SetupClient(string apiKey, string redirectUri = null)
        {
            // apiKey arrives encrypted and is decrypted here; redirectUri may stay null.
            _clientId = CryptoHelper.Decrypt(apiKey);
            _redirectUri = redirectUri;
        }

        /// <summary>
        /// Вход в аккаунт Dropbox.<br/>
        /// <a href="https://www.dropbox.com/developers/documentation/http/documentation#auth">Документация API</a>.
        /// </summary>
        public static void Login(string urlScheme)
        {
            // With the token flow, the access token and state come back in the URI fragment, which
            // ParseTokenFragment reads.
            var result = DropboxOAuth2Helper.ParseTokenFragment(new Uri(urlScheme));

            var expectedState = _state;
            // Cleared before the comparison, so replaying the same URI, or retrying after a
            // mismatch, fails because the expected state is then null.
            _state = null;

            if (expectedState == null || !string.Equals(result.State, expectedState, StringComparison.Ordinal))
            {
                throw new ArgumentException("The authorization response does not match the pending request.", nameof(urlScheme));
            }

            Settings.Default.AccessToken = result.AccessToken;

            NotificationManager.ShowSimpleText(Resources.Notify_SuccessfulLogin);
        }

        /// <summary>
        /// Выход из аккаунта Dropbox.
        /// </summary>
        public static void Logout()
        {
            // An empty token makes the uploader's IsAbleToUpload false, and an empty directory
            // points later listings and uploads at the account root.
            Settings.Default.AccessToken = string.Empty;
            Settings.Default.Directory = string.Empty;
        }

        /// <summary>
        /// Метод открывающий браузер с запросом авторизации.<br />
        /// <a href="https://www.dropbox.com/developers/documentation/http/documentation#auth">Документация API</a>.
        /// </summary>
        public static void Auth()
        {
            try
            {
                if (_clientId == null)
                {
                    throw new ArgumentNullException($"{nameof(_clientId)}");
                }

                // The "N" format gives 32 hex digits with no dashes.
                var state = Guid.NewGuid().ToString("N");
                _state = state;
                // The token response type makes the browser redirect carry the access token
                // directly, and Login then parses it.
                var authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token,
                    _clientId, _redirectUri, state);

                // Any failure, including a missing client id, is only logged by the catch, and no
                // browser opens.
                Process.Start(authorizeUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(ex);
            }
        }

        public static async Task<IEnumerable<string>> ListDirectory()
        {
            try
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
                {
                    var config = new DropboxClientConfig(AssemblyHelper.GetAppName, 1)
                    {
                        HttpClient = httpClient
                    };

                    using (var dbClient = new DropboxClient(Settings.Default.AccessToken, config))
                    {
                        // An empty Directory setting lists the root.
                        var result = await dbClient.Files.ListFolderAsync(Settings.Default.Directory);

                        // Keeps only folder entries and returns their names in ascending order.
                        return result.Entries.Where(r => r.AsFolder != null).Select(r => r.Name).OrderBy(r => r);
                    }
                }
            }
            catch (ApiException<ListFolderError> ex)
            {
                // A not-found path means the saved folder is gone, so the setting moves up one
                // level and the listing retries; for example, a missing "/a/b" becomes "/a", and a
                // missing "/a" becomes "".
                if (ex.ErrorResponse.AsPath?.Value == LookupError.NotFound.Instance)
                {
                    // Получение данных с несуществующего корневого каталога
                    Settings.Default.Directory = Settings.Default.Directory.GetParentFolder();

                    return await ListDirectory();
                }

                // Other listing errors are logged and return null, so callers must handle null as
                // well as an empty list.
                LogManager.WriteExceptionToLog(ex);

                return null;
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(ex);

                return null;
            }
        }

        /// <summary>
        /// Получить родительский каталог
        /// </summary>
        private static string GetParentFolder(this string folderPath)
        {
            // For example, "/a/b" becomes "/a" and "/a" becomes "", while a string without "/" is
            // returned unchanged.
            var index = folderPath.LastIndexOf(@"/", StringComparison.Ordinal);

            if (index >= 0)
            {
                folderPath = folderPath.Substring(0, index);
            }

            return folderPath;
        }
    }
}
