/*
 * Asynchronously clears stored log entries or returns them as a non-generic IEnumerable.
 */
using System.Collections;
using System.Threading.Tasks;

namespace Intersoft.Crosslight
{
    public interface ILogRepository
    {
        Task Clear();

        Task<IEnumerable> GetAllAsync();
    }
}
