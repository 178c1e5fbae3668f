using System.Threading.Tasks;

namespace Core.Data
{
    /// <summary>
    /// An object whose set-up goes on after its constructor returns; Initialization completes when it
    /// is done.
    /// </summary>
    public interface IAsyncInitialization
    {
        Task Initialization { get; }
    }
}
