using System.Collections.Generic;

namespace GameClient.Online.Services
{
    /// <summary>
    /// Start and stop of an online service. Init reads its arguments from the parameter
    /// dictionary ("callback", "coroutineStarter", ...) and calls the callback when the service
    /// is ready.
    /// </summary>
    public interface IServiceLifeCycle
    {
        void Init(IDictionary<string, object> paramDict);
        void Deinit();
    }
}
