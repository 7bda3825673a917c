/*
 * Interface exposing a Task that completes once an object's asynchronous setup has finished.
 */
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public interface IAsyncInitialization
    {
        Task Initialization { get; }
    }
}
