using System.Threading.Tasks;
using Core.Common.Language;
using Core.Data.Helpers;
using Core.Data.Managers;
using Service.Core;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Login;
using Service.Garsatra.API.Methods;
using Service.Garsatra.API.User;
using Service.Garsatra.Properties;

namespace Service.Garsatra.Managers
{
    /// <summary>
    /// Keeps the signed-in account in the settings.
    /// </summary>
    public static class LoginManager
    {
        /// <summary>
        /// Takes the answer of a sign-in request: a LoginResponse with a token signs the account in
        /// (the token stored encrypted, with the user's name and mail); anything else is reported as a
        /// failed sign-in and leaves the settings as they were.
        /// </summary>
        public static void ProcessResponse(Response response)
        {
            var login = response as LoginResponse;
            if (string.IsNullOrEmpty(login?.Token))
            {
                NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_CheckAuthData,
                    (response as ErrorResponse)?.Message);
                return;
            }

            Settings.Default.Token = CryptoHelper.Encrypt(login.Token);
            Settings.Default.UserName = login.User?.Name;
            Settings.Default.Email = login.User?.Mail;
        }

        /// <summary>
        /// The plan of the signed-in account from the account server; null with no account signed in
        /// or when the server refused.
        /// </summary>
        public static async Task<PlanFigures> RequestPlan()
        {
            if (!GarsatraUploader.Instance.IsAbleToUpload)
            {
                return null;
            }
            return (await new PlanRequest().Post() as PlanResponse)?.Plan;
        }
    }
}
