using System.Threading.Tasks;

namespace Service.Core.Interfaces
{
    /// <summary>
    /// A service whose connection settings can be tested.
    /// </summary>
    public interface ICheckableConnection
    {
        Task<bool> CheckConnection();
    }
}
