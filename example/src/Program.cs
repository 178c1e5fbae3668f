/*
 * Reads an optional proxy option, signs in with the e-mail and password, hands the login response
 * to LoginManager and, if it was a LoginResponse, asks for the folder list and prints each folder.
 * The proxy values are written into the shared proxy settings before any request is made. The exit
 * code is 0 on success, 2 for wrong arguments, and 1 for an unreachable server, a refused sign-in
 * or a failed folder list.
 */
using System;
using System.Threading.Tasks;
using Core.Data.Managers;
using Service.Garsatra.API.Folder;
using Service.Garsatra.API.Login;
using Service.Garsatra.API.Login.Garsatra;
using Service.Garsatra.API.Methods;
using Service.Garsatra.Managers;
using Service.Core.Transport.Methods;
using ProxySettings = Service.Core.Properties.Settings;

namespace Example
{
    /// <summary>
    /// Signs in to the account with an e-mail and a password, then prints the account's folders.
    /// Usage: Example.exe [--proxy host:port] e-mail password
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            // Only the exact four-argument form with --proxy first counts as a proxy call; args is
            // then cut down to the e-mail and password, so the single length check below covers
            // both forms. For example, --proxy h:3128 sets host "h" and port 3128.
            if (args.Length == 4 && args[0] == "--proxy")
            {
                // What the program's proxy window sets.
                var proxy = args[1].Split(':');
                ProxySettings.Default.IsProxyEnabled = true;
                ProxySettings.Default.ProxyHost = proxy[0];
                ProxySettings.Default.ProxyPort = int.Parse(proxy[1]);
                args = new[] { args[2], args[3] };
            }
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: Example.exe [--proxy host:port] e-mail password");
                return 2;
            }

            // The program shows notifications in a window; here they go to the console.
            NotificationManager.SimpleTextHandler = (title, message, timeout, onClick) =>
                Console.WriteLine(string.IsNullOrEmpty(message) ? title : title + ": " + message);

            Response login;
            try
            {
                // Only a thrown exception, such as a network failure, lands in the catch; a
                // refused sign-in comes back as a response and is judged after LoginManager has
                // processed it.
                login = await new GarsatraLoginRequest(args[0], args[1]).Post();
            }
            catch (Exception ex)
            {
                Console.WriteLine("The account server can't be reached: " + ex.Message);
                return 1;
            }
            // The response is processed whatever its type, and only afterwards is a LoginResponse
            // taken to mean the account is signed in.
            LoginManager.ProcessResponse(login);
            if (!(login is LoginResponse))
            {
                Console.WriteLine("Sign-in failed.");
                return 1;
            }

            var answer = await new FolderListRequest().Post();
            if (!(answer is FolderListResponse folders))
            {
                // When the answer is not an ErrorResponse the null-conditional gives null, so the
                // line ends after the colon with no message.
                Console.WriteLine("The folder list failed: " + (answer as ErrorResponse)?.Message);
                return 1;
            }
            // User may be null, and then the name prints as empty.
            Console.WriteLine($"Signed in as {((LoginResponse)login).User?.Name}. Folders:");
            foreach (var folder in folders.Folders)
            {
                Console.WriteLine("  " + folder);
            }
            return 0;
        }
    }
}
