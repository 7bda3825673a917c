// Stand-in for Plugin.StoreReview (not the real library): RequestReview raises ReviewRequested for the Host.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public sealed class CrossStoreReview
    {
        public static CrossStoreReview Current { get; } = new CrossStoreReview();

        public static event Action ReviewRequested;

        public Task RequestReview(bool testMode)
        {
            ReviewRequested?.Invoke();
            return Task.CompletedTask;
        }
    }
}
