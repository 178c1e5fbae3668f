using Core.Data.Logger;
using Dropbox.Api;
using Dropbox.Api.Sharing;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Service.Dropbox
{
    internal static class DropboxClientExtension
    {
        /// <summary>
        /// Метод, получения общей ссылки на файл. Если ссылка не создана, она формируется.
        /// </summary>
        /// <param name="client">Клиент API.</param>
        /// <param name="pathDisplay">Путь к файлу.</param>
        /// <returns>Публичная ссылка на файл.</returns>
        internal static async Task<string> GetSharedLink(this DropboxClient client, string pathDisplay)
        {
            try
            {
                return (await client.Sharing.CreateSharedLinkWithSettingsAsync(pathDisplay)).Url;
            }
            catch (ApiException<CreateSharedLinkWithSettingsError> ex)
            {
                // When a link already exists, creating one fails, so the first existing link for
                // the path is returned instead.
                if (ex.ErrorResponse == CreateSharedLinkWithSettingsError.SharedLinkAlreadyExists.Instance)
                {
                    // https://www.dropbox.com/developers/documentation/http/documentation#sharing-list_shared_links
                    return (await client.Sharing.ListSharedLinksAsync(pathDisplay)).Links.FirstOrDefault()?.Url;
                }

                // Any other sharing error is logged and yields null rather than throwing, so
                // upload still succeeds with a null public link.
                LogManager.WriteExceptionToLog(ex, "failed on create shared link");
            }

            return null;
        }
    }
}
