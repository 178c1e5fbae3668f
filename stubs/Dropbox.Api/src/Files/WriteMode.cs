// Stands in for Dropbox.Api's Files.WriteMode: what an upload does when the name is taken.
namespace Dropbox.Api.Files
{
    public abstract class WriteMode
    {
        private WriteMode()
        {
        }

        /// <summary>
        /// Never overwrite: a taken name is a conflict (renamed when the upload asks to autorename).
        /// </summary>
        public sealed class Add : WriteMode
        {
            public static readonly Add Instance = new Add();

            private Add()
            {
            }
        }
    }
}
