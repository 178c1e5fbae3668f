// Stands in for Dropbox.Api's Sharing.CreateSharedLinkWithSettingsError: why a link was not made.
namespace Dropbox.Api.Sharing
{
    public abstract class CreateSharedLinkWithSettingsError
    {
        private CreateSharedLinkWithSettingsError()
        {
        }

        /// <summary>
        /// The path already has a shared link; list the path's links to get it.
        /// </summary>
        public sealed class SharedLinkAlreadyExists : CreateSharedLinkWithSettingsError
        {
            public static readonly SharedLinkAlreadyExists Instance = new SharedLinkAlreadyExists();

            private SharedLinkAlreadyExists()
            {
            }
        }
    }
}
