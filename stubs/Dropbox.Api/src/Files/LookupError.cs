// Stands in for Dropbox.Api's Files.LookupError: why a path could not be found.
namespace Dropbox.Api.Files
{
    public abstract class LookupError
    {
        private LookupError()
        {
        }

        /// <summary>
        /// Nothing is stored at the path.
        /// </summary>
        public sealed class NotFound : LookupError
        {
            public static readonly NotFound Instance = new NotFound();

            private NotFound()
            {
            }
        }
    }
}
