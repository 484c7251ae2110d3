// Stand-in for Unity.Services.Core: UnityServices, its initialization state and options. Initializing answers on the next frame.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized
    }

    public class InitializationOptions
    {
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; } = ServicesInitializationState.Uninitialized;

        public static Task InitializeAsync(InitializationOptions options = null)
        {
            return ServiceCalls.Run(() =>
            {
                State = ServicesInitializationState.Initialized;
            });
        }
    }
}
